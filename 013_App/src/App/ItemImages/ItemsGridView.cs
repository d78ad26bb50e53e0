/*
 * Shows a sale screen's items as a grid of buttons, filtered by an items group picked from group
 * buttons or by a search term, and builds the grid in chunks as the user scrolls.
 * BuildGroupButtons creates the group buttons and clicks the all-items group, which does the first
 * load. Each group click reloads the items of that group, sorts them by name or code, drops
 * unavailable ones, and passes them to ShowItems, which rebuilds the grid. Scroll and size changes
 * queue idle callbacks that append more cells and resize rows. The item image list, the
 * availability flag and the sale channel are static, so every instance shares them.
 */
using GLib;
using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using AccessRestrictions;
using App.Resources;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Restaurant;
using Warehouse.Business.Restaurant.Combo;
using Warehouse.Component;
using Warehouse.AxisWidgets;
using Warehouse.Data;
using Warehouse.Data.Model;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation;

namespace App.ItemImages {
	public class ItemsGridView : IDisposable {
		/// <summary>
		/// Group id treated as "all items": selecting it loads the full list, and item filters keep
		/// only items whose GroupId is greater than it.
		/// </summary>
		const long AllItemsGroupId = 1;

		/// <summary>
		/// Disposes the static image list that FindItemImage and ReloadItemImages use.
		/// </summary>
		public void Dispose() {
			itemsImagesLazyList.Dispose();
		}

		/// <summary>
		/// Setting the channel picks imageBehavior from the matching profile, or from the default
		/// profile when none is loaded. Kiosk forces 0, which CreateItemButton draws as image plus
		/// name.
		/// </summary>
		public SaleChannel WbpType {
			get => wbpType;
			set {
				wbpType = value;
				switch( value ) {
					case SaleChannel.Restaurant:
						imageBehavior = ( ShellState.RestaurantProfile ?? RestaurantProfile.GetDefaultProfile() ).InfoToShowOnItemButton;
						break;
					case SaleChannel.Kiosk:
						imageBehavior = 0;
						break;
					default:
						imageBehavior = ( ShellState.RetailProfile ?? RetailProfile.LoadDefaultProfile() ).InfoToShowOnItemButton;
						break;
				}
			}
		}
		public Widget ItemsView => itemsScroll;
		/// <summary>
		/// When false and negative availability is allowed, CheckItemAvailability accepts
		/// everything. It also decides whether the first load asks for availability data.
		/// </summary>
		public bool CheckAvailability {
			set => checkAvailability = value;
		}
		/// <summary>
		/// Location used for availability queries and the shortage message. When positive, the
		/// first load reads items by this location.
		/// </summary>
		public long DiscountLocationId {
			get => discountLocationId;
			set => discountLocationId = value;
		}
		/// <summary>
		/// Filled on the first all-items load and restarted on later ones. Search and presentation
		/// quantity lookups read it too.
		/// </summary>
		public LazyListModel<Item> AllLoadedItems { get; set; }
		public List<ItemsGroup> AllLoadedItemsgroup { get; set; }
		public List<long> ItemsGroupsToHide {
			set => itemsGroupsToHide = value;
		}
		/// <summary>
		/// Items backing the grid. Only the first shownCount of them have widgets.
		/// </summary>
		private List<Item> shownItems = new();
		public List<AxisButton> groupButtons = new();

		/// <summary>
		/// aa is the number of columns and ab the number of visible rows. Column count is a divisor
		/// when placing cells, so it must be nonzero.
		/// </summary>
		public ItemsGridView(uint aa, uint ab) {
			gridWidth = aa;
			gridHeight = ab;
			itemsOnGroup = new();
			currentItemsGroup = null;

			itemsGrid = new Grid() { RowHomogeneous = true, ColumnHomogeneous = true, Valign = Align.Start };
			itemsGrid.RowSpacing = itemsGrid.ColumnSpacing = 3;
			itemsScroll = AxisLayout.VerticalScroll( itemsGrid );
			// Scrolling and page-size changes both lead to QueueFill, so more cells are added as
			// space appears.
			itemsScroll.Vadjustment.ValueChanged += OnScrollValueChanged;
			itemsScroll.Vadjustment.Changed += OnVadjustmentChanged;
		}
		/// <summary>
		/// Example: "  pizza " gives "P"; null or blank text gives an empty glyph.
		/// </summary>
		private static string GetButtonGlyph(string text) {
			text = (text ?? string.Empty).Trim();
			if (text.Length <= 0) return string.Empty;
			return text.Substring(0, 1).ToUpperInvariant();
		}


		/// <summary>
		/// The ItemsGroupsToHide list must be set first, because it is read without a null check.
		/// The all-items group is never hidden. Buttons are added to groupButtons, which is not
		/// cleared between calls.
		/// </summary>
		public List<AxisButton> BuildGroupButtons(int width, int heigth = 50) {
			ItemsGroup[] itemsGroup = ItemsGroup.GetAll();
			// Renames the all-items group with translated text; when no group has that id, First
			// throws and an error is logged instead.
			try { itemsGroup.First(g => g.Id == AllItemsGroupId).Name = Str.ToFirstUpperWord( Translator.GetString( StringTable.GetString267() ) ); }
			catch { ErrorHandling.LogError( StringTable.GetString268(), ErrorSeverity.Error ); }

			foreach (ItemsGroup g in itemsGroup) {
				if (itemsGroupsToHide.Contains(g.Id) && g.Id != AllItemsGroupId)
					continue;

				AxisButton b = new() {
					DrawBackground = true,
					OpaqueBackground = true,
					GroupStyle = AxisGroupStyle.Group
				};
				// Height is scaled for retina screens: 50 at scale 2 gives 100 pixels.
				b.SetSizeRequest(width, (int)(heigth * PresentationDomain.ScreenRetinaScale));
				b.Clicked += OnGroupButtonClicked;
				b.RightClicked += OnGroupButtonLongClicked;
				b.LongClicked += OnGroupButtonLongClicked;
				// Any press restores the background of the last selected top-level button.
				b.ButtonPressEvent += OnGroupButtonMouseOver;

				b.CustomData = g;
				b.Label = Str.ToFirstUpperWord( g.Name );
				b.GtkLabel.Markup = (string)ShellState.CreatePangoStyle( b.Label, PangoStyle.TextSize.Tiny, null, true, false, false, false );
				b.Kind = AxisButtonKind.Group;
				b.Glyph = GetButtonGlyph(b.Label);

				// Child groups become a drop-down menu sorted by code. Hidden children are
				// skipped, and the menu is attached only if some child is left.
				if (g.Children.Count > 0) {
					Menu menu = new Menu();
					List<ItemsGroup> groups = g.Children;
					groups.Sort((a, c) => string.Compare(a.Code, c.Code, StringComparison.InvariantCultureIgnoreCase));

					foreach (ItemsGroup child in groups) {
						if (itemsGroupsToHide.Contains(child.Id))
							continue;

						MenuItem mi = new MenuItem();
						mi.SetSizeRequest(width, (int)(heigth * PresentationDomain.ScreenRetinaScale));
						mi.Activated += OnGroupButtonClicked;
						AxisButton btn = new(child.Name);

						btn.CustomData = child;
						btn.GtkLabel.Markup = (string)ShellState.CreatePangoStyle( Str.ToFirstUpperWord(child.Name), PangoStyle.TextSize.Tiny, null, true, false, false, false );
						btn.GtkLabel.LineWrapMode = Pango.WrapMode.Word;
						mi.Child = btn;
						menu.Append(mi);
					}
					if (menu.Children.Length > 0)
						b.DropDownMenu = menu;
				}
				groupButtons.Add(b);

				// Simulated click so the grid shows all items once that button exists. The loop
				// then continues building the remaining buttons.
				if (g.Id == AllItemsGroupId)
					OnGroupButtonClicked(b, EventArgs.Empty);
			}
			return groupButtons;
		}

		/// <summary>
		/// The sender is either a top-level AxisButton or a MenuItem whose Child is the AxisButton
		/// carrying the child group. Only top-level clicks change previousItemsGroupButton and the
		/// selection highlight. Every click then reloads, redraws and raises ItemsGroupChanged with
		/// the group as sender.
		/// </summary>
		private void OnGroupButtonClicked(object sender, EventArgs e) {
			if (previousItemsGroupButton == null)
				previousItemsGroupButton = sender as AxisButton;

			if (sender.GetType() == new MenuItem().GetType()) {
				sender = (sender as MenuItem)?.Child;
			} else {
				(sender as AxisButton).DrawBackground = false;
				previousItemsGroupButton = sender as AxisButton;
			}

			AxisButton b = sender as AxisButton;
			if (b != null) {
				currentItemsGroup = (ItemsGroup)b.CustomData;
				if (groupButtons.Contains(b))
					foreach (AxisButton gb in groupButtons)
						gb.Selected = gb == b;
			}

			LoadItemsOnGroup();
			ShowItems(itemsOnGroup);
			ItemsGroupChanged?.Invoke(currentItemsGroup, EventArgs.Empty);
		}

		/// <summary>
		/// Raised with the group stored on the button as sender.
		/// </summary>
		private void OnGroupButtonLongClicked(object sender, EventArgs e)
			=> GroupButtonLongClicked?.Invoke((sender as AxisButton)?.CustomData, e);

		/// <summary>
		/// Unavailable items are filtered out only when negative availability is not allowed.
		/// </summary>
		private void RemoveItemsWithoutAvailability() {
			if (!ShellState.AppConfig.AllowNegativeAvailability)
				itemsOnGroup.RemoveAll(i => !IsItemAvailable(i));
		}

		/// <summary>
		/// Uses the quantities already loaded, not a database query. A value must be positive and
		/// not near zero: a parent quantity of 5 with ratio 10 gives 0.5, which counts as
		/// available.
		/// </summary>
		private bool IsItemAvailable(Item item) {
			if (IsAvailabilityIgnored(GetAvailabilityItem(item)))
				return true;

			double available = GetItemAvailabilityValue(item);
			return available > 0 && !Number.IsZero(available);
		}

		private static bool IsAvailabilityIgnored(Item item) {
			return ( item.Type & ItemType.IgnoreAvailability ) == 
				ItemType.IgnoreAvailability;
		}

		/// <summary>
		/// Presentations take the ignore flag from their parent, or from themselves when Parent is
		/// null.
		/// </summary>
		private static Item GetAvailabilityItem(Item item) {
			return item.IsPresentation ? item.Parent ?? item : item;
		}

		private static double GetAvailabilityRatio(Item item) {
			return item.IsPresentation ? item.PresentationRatio : 1.0;
		}

		/// <summary>
		/// A presentation's quantity is its parent's loaded quantity divided by its ratio: parent
		/// 12 with ratio 6 gives 2. A parent missing from AllLoadedItems gives 0.
		/// </summary>
		private double GetItemAvailabilityValue(Item item) {
			if (!item.IsPresentation)
				return item.Quantity;

			Item parent = AllLoadedItems?.Find(
				parentItem => parentItem.Id == item.ParentId );

			return (parent?.Quantity ?? 0.0) / GetAvailabilityRatio( item );
		}

		/// <summary>
		/// Unlike the grid, this asks the data provider for current availability at
		/// DiscountLocationId. Combos and items that ignore availability always pass. Example:
		/// availability 3 with q 2 returns true; availability 1.5 with q 2 returns false and shows
		/// the dialog unless doMsgIfNotAv is false.
		/// </summary>
		public bool CheckItemAvailability(Item i, double q, bool doMsgIfNotAv = true) {
			if (!checkAvailability && ShellState.AppConfig.AllowNegativeAvailability)
				return true;

			if (ComboDefinition.Cache.IsCombo(i.Id))
				return true;

			var availabilityItem = GetAvailabilityItem(i);
			if (IsAvailabilityIgnored(availabilityItem))
				return true;

			double avail = BusinessDomain.DataAccessProvider.GetItemAvailability(availabilityItem.Id, discountLocationId) / GetAvailabilityRatio(i);

			// The IsZero test rejects tiny leftovers from floating-point rounding, even when q is
			// 0.
			bool availability = avail >= q && !Number.IsZero(avail);
			if (!availability && doMsgIfNotAv) {
				string msgTempl = Translator.GetString( StringTable.GetString269() );
				Message.ShowDialog( Translator.GetString( StringTable.GetString270() ),
					null,
					string.Format( msgTempl,
					i.Name,
					Location.Cache.GetById( discountLocationId ).Name,
					Quantity.ToString( q ) ),
					StringTable.GetString271(),
					MessageButtons.Okay );
			}
			return availability;
		}

		private void OnGroupButtonMouseOver(object sender, EventArgs e) {
			if (previousItemsGroupButton != null)
				previousItemsGroupButton.DrawBackground = true;
		}

		/// <summary>
		/// For a specific group, takes items from every flat group whose code starts with the
		/// selected group's code, so subgroups sharing that prefix are included. It needs
		/// AllLoadedItems and AllLoadedItemsgroup, which only the all-items branch loads. Only
		/// items with Order -1 are shown.
		/// </summary>
		private List<Item> LoadItemsOnGroup(long id) {
			if (id != AllItemsGroupId) {
				List<Item> itemsOnGroup = new();

				foreach (ItemsGroup g in AllLoadedItemsgroup) {
					var code = ItemsGroup.Cache.GetById(id).Code;
					if (g.Code.StartsWith(code, StringComparison.InvariantCultureIgnoreCase))
						itemsOnGroup.AddRange(AllLoadedItems.FindAll(
							item => item.GroupId == g.Id && item.Order == -1).ToList());
				}
				return itemsOnGroup;
			}

			if (AllLoadedItems == null) {
				// Availability data is requested when it is checked explicitly or when negative
				// stock is not allowed.
				bool availability = checkAvailability || !ShellState.AppConfig.AllowNegativeAvailability;
				AllLoadedItems = discountLocationId > 0
							? Item.GetAllByLocation( discountLocationId, null, availability, true )
							: Item.GetAll( null, availability, false, true, true );
			}
			else AllLoadedItems.Restart();

			if (AllLoadedItemsgroup == null)
				AllLoadedItemsgroup = ItemsGroup.GetAllFlat();

			// Same filter that SearchItems applies to its results.
			return new( AllLoadedItems.Where( ( item ) => {
				return item.GroupId > AllItemsGroupId
				&& !itemsGroupsToHide.Contains(item.GroupId)
				&& item.Order == -1;
			} ) );
		}

		/// <summary>
		/// Raised with the clicked item as sender, as is CurrentItemLongClicked.
		/// </summary>
		public event EventHandler CurrentItemClicked;
		private void OnCurrentItemClicked(object sender, EventArgs e) {
			if (sender is AxisButton)
				CurrentItemClicked?.Invoke((sender as AxisButton).CustomData, EventArgs.Empty);
		}
		public event EventHandler CurrentItemLongClicked;
		private void OnCurrentLongItemClicked(object sender, EventArgs e) {
			if (sender is AxisButton)
				CurrentItemLongClicked?.Invoke((sender as AxisButton).CustomData, EventArgs.Empty);
		}

		public event EventHandler ItemsGroupChanged;
		public event EventHandler GroupButtonLongClicked;

		/// <summary>
		/// Middle click opens the item editor only if the user's restriction allows it. After OK,
		/// images are reloaded and the grid is refreshed at the same scroll position.
		/// </summary>
		private void OnValidCurrentItemClicked(object sender, EventArgs e) {
			AxisButton b = sender as AxisButton;
			if (BusinessDomain.RestrictionTree.GetRestriction(StringTable.GetString272()) != UserRestrictionState.Allowed)
				return;

			if (b == null)
				return;

			using (EditNewItem dialog = new EditNewItem(b.CustomData as Item, EditNewItem.PrefetchInBackground())) {
				if (dialog.Run() != Gtk.ResponseType.Ok)
					return;
			}

			ReloadItemImages();
			Refresh();
		}

		/// <summary>
		/// Creates lblChangeValue and btnSortBy, so it must run before ShowChange or any sort
		/// click. The tooltip names the sort mode that is not the current setting. Wide restaurant
		/// screens also get that text as a label.
		/// </summary>
		public Box BuildSortBar(List<AxisBaseButton> buttonsToResizeToUniformity) {
			Box box = new Box(Orientation.Horizontal, 2);
			lblChangeValue = new Label();
			lblChangeValue.SetSizeRequest(-1, 40);
			lblChangeValue.MarginStart
				= lblChangeValue.MarginEnd = 15;
			lblChangeValue.MarginTop
				= lblChangeValue.MarginBottom = 0;
			lblChangeValue.TooltipText = Translator.GetString( StringTable.GetString273() );
			box.PackStart(lblChangeValue, false, false, 0);

			btnSortBy = new AxisButton(ShellState.LoadImage(StringTable.GetString274(), 32, 32));
			btnSortBy.TooltipText = string.Format(Translator.GetString(StringTable.GetString275()),
				PosConfigAddin.Addin.SortItemsBy.Equals( StringTable.GetString276() )
					? Translator.GetString(StringTable.GetString277())
					: Translator.GetString(StringTable.GetString276()));

			btnSortBy.DrawBackground = true;
			btnSortBy.OpaqueBackground = false;
			btnSortBy.SetSizeRequest(-1, (int)(45 * PresentationDomain.ScreenRetinaScale));
			btnSortBy.Clicked += OnSortClick;
			btnSortBy.Name = StringTable.GetString278();
			
			if (PresentationDomain.ScreenSize != null)
				if (PresentationDomain.ScreenSize.Value.Width > 1350 && WbpType == SaleChannel.Restaurant) {
					btnSortBy.Label = string.Format(Translator.GetString(StringTable.GetString279()),
					PosConfigAddin.Addin.SortItemsBy.Equals( StringTable.GetString276() )
						? Translator.GetString(StringTable.GetString277())
						: Translator.GetString(StringTable.GetString276()));
					btnSortBy.GtkLabel.Markup = (string)ShellState.CreatePangoStyle(btnSortBy.Label, PangoStyle.TextSize.Tiny, null, true, false, false, false);
				}

			// The caller resizes the collected buttons to a uniform size.
			buttonsToResizeToUniformity.Add( btnSortBy );
			box.PackEnd( btnSortBy, false, false, 0 );
			return box;
		}

		/// <summary>
		/// One screen of cells, at least one row: 4 columns by 3 rows give 12; 5 columns by 0 rows
		/// give 5.
		/// </summary>
		private int ChunkSize => (int)Math.Max( gridWidth * gridHeight,
			Math.Max( 1, gridWidth ) );
		/// <summary>
		/// Destroys the old cells and starts with two screens of items. When keeping the scroll
		/// position and the row height is known, it also covers the last visible row plus one
		/// screen. Example: Value 300, PageSize 400, row 97 plus spacing 3 gives row 8; with 3 rows
		/// of 4 columns, (8+3)*4 = 44 items instead of 24.
		/// </summary>
		public void ShowItems(List<Item> itemsToShow,
			bool preserveScrollPosition = false) {
			foreach (var child in itemsGrid.Children)
				child.Destroy();

			shownItems = itemsToShow ?? new List<Item>();
			shownCount = 0;

			var adjustment = itemsScroll.Vadjustment;
			int initialCount = 2 * ChunkSize;
			if (preserveScrollPosition && rowHeight > 0) {
				int visibleRowEnd = (int)(
					(adjustment.Value + adjustment.PageSize) /
					(rowHeight + itemsGrid.RowSpacing)) + 1;
				initialCount = Math.Max( initialCount,
					( visibleRowEnd + (int)gridHeight ) * (int)gridWidth );
			} else {
				// Without a preserved position, the view jumps back to the top.
				adjustment.Value = 0;
			}

			AppendItems( initialCount );
			QueueFill();
		}
		/// <summary>
		/// Cells are placed row-major: with 4 columns, index 9 goes to column 1, row 2. New cells
		/// take the known row height.
		/// </summary>
		void AppendItems(int batchSize) {
			int end = Math.Min( shownItems.Count, shownCount + batchSize );
			while (shownCount < end) {
				var child = CreateItemWidget( shownItems[ shownCount ] );
				if (rowHeight > 0)
					child.SetSizeRequest( -1, rowHeight );

				itemsGrid.Attach( child, shownCount % (int)gridWidth,
					shownCount / (int)gridWidth, 1, 1 );
				child.ShowAll();
				shownCount++;
			}
		}
		/// <summary>
		/// At most one idle fill is pending at a time; nothing is queued once every item has a
		/// widget.
		/// </summary>
		void QueueFill() {
			if (fillQueued || shownCount >= shownItems.Count)
				return;

			fillQueued = true;
			Idle.Add(FillIfNeeded);
		}
		/// <summary>
		/// Splits the visible height among the grid rows after spacing, with at least 40 pixels
		/// each. Example: 400 pixels, 4 rows, spacing 3 gives (400-9)/4 = 97. Existing cells are
		/// resized in an idle callback only when the value changes.
		/// </summary>
		void SetRowHeight(int itemsAreaHeight) {
			if (itemsAreaHeight <= 0)
				return;

			int rows = (int)Math.Max( 1, gridHeight );
			int height = ( itemsAreaHeight -
				( rows - 1 ) * (int)itemsGrid.RowSpacing ) / rows;
			height = Math.Max( 40, height );
			if (height == rowHeight)
				return;

			rowHeight = height;
			Idle.Add(ApplyRowHeight);
		}
		/// <summary>
		/// Returns null when the shared list is empty.
		/// </summary>
		public static ItemImage FindItemImage(long itemId) {
			if (itemsImagesLazyList == null)
				return null;

			if (itemsImagesLazyList.Count < 1)
				return null;

			return itemsImagesLazyList.Find( i => i.ItemId == itemId );
		}
		public static void ReloadItemImages()
			=> itemsImagesLazyList.Restart();
		/// <summary>
		/// Only shrinks: the box is scaled by the retina factor, with nonpositive factors treated
		/// as 1. Example: 300x200 into 90x30 at scale 1 gives ratios 0.3 and 0.15, so 45x30. An
		/// image that already fits is returned as the same object.
		/// </summary>
		static Gdk.Pixbuf FitItemImage(Gdk.Pixbuf source, int maxWidth,
			int maxHeight) {
			double scale = PresentationDomain.ScreenRetinaScale > 0
				? PresentationDomain.ScreenRetinaScale
				: 1;
			double ratio = Math.Min( (double)( maxWidth * scale ) / source.Width,
				(double)( maxHeight * scale ) / source.Height );
			if (ratio >= 1)
				return source;

			return source.ScaleSimple( Math.Max( 1, (int)( source.Width * ratio ) ),
				Math.Max( 1, (int)( source.Height * ratio ) ),
				Gdk.InterpType.Bilinear );
		}
		/// <summary>
		/// AppendItems builds every cell through this, so a subclass can swap the cell widget.
		/// </summary>
		public virtual Widget CreateItemWidget(Item i)
			=> CreateItemButton( i );
		/// <summary>
		/// The image is used when one exists and imageBehavior is not 2. The footer shows the
		/// loaded availability and turns red at zero or below. Combos get a fixed footer instead.
		/// Items on the sold-out list, and combos unavailable given that list, are disabled with a
		/// red footer.
		/// </summary>
		public AxisButton CreateItemButton(Item i) {
			AxisButton button;
			ItemImage itemImage = null;
			// A failed image lookup just leaves the button without an image.
			try { itemImage = FindItemImage( i.Id ); }
			catch { /* Nothing to be done when DB fails to return image */ }
			string name = i.Name.ToUpperInvariant();

			if (itemImage != null && imageBehavior != 2) {
				Gdk.Pixbuf pixbuf = new Gdk.Pixbuf(
					itemImage.Data, itemImage.Width, itemImage.Height );
				Gdk.Pixbuf displayPixbuf = FitItemImage( pixbuf, 90, 30 );
				// The original is disposed only when FitItemImage returned a scaled copy.
				if (displayPixbuf != pixbuf)
					pixbuf.Dispose();
				Image image = ComponentHelper.ImageFromPixbuf( displayPixbuf );

				if (imageBehavior == 0)
					button = new AxisButton( image, name );
				else if (imageBehavior == 1)
					button = new AxisButton( image, StringTable.GetString80() );
				else button = new AxisButton( name );
			} else {
				button = new AxisButton( name );
			}
			button.Kind = AxisButtonKind.Item;
			button.Caption = i.Code;
			button.Trailing = Currency.ToString( i.RetailPrice );
			button.Glyph = GetButtonGlyph(name);
			double q = GetItemAvailabilityValue(i);
			button.Footer = Quantity.ToString( q );
			button.FooterDanger = q <= 0;
			bool isCombo = ComboDefinition.Cache.IsCombo( i.Id );
			var plus = SoldOutList.Get();
			if (isCombo) {
				button.Footer = Translator.GetString( StringTable.GetString280() );
				button.FooterDanger = false;
			}
			if (plus.Contains( i.Id ) || ( isCombo
				&& !ComboService.IsAvailable( ComboDefinition.Cache.Get( i.Id ), plus ) )) {
				button.Footer = Translator.GetString( StringTable.GetString12() );
				button.FooterDanger = true;
				button.Sensitive = false;
			}
			button.ImagePosition = PositionType.Top;
			button.GtkLabel.Wrap = true;
			button.GtkLabel.LineWrapMode = Pango.WrapMode.WordChar;
			button.GtkLabel.Markup = (string)ShellState.CreatePangoStyle( button.Label, PangoStyle.TextSize.Small, null, false, false, false, false );
			// Availability is left out of the tooltip when the user hides it or the item ignores
			// availability.
			string availability = BusinessDomain.LoggedUser.HideItemsAvailability
				|| IsAvailabilityIgnored( GetAvailabilityItem( i ) )
				? string.Empty
				: Translator.GetString( StringTable.GetString281() )
					+ StringTable.GetString11()
					+ Quantity.ToString( q );
			button.TooltipText = name + StringTable.GetString147()
				+ Translator.GetString( StringTable.GetString282() )
				+ StringTable.GetString11()
				+ Currency.ToString( i.RetailPrice )
				+ StringTable.GetString147()
				+ availability;
			PangoStyle attr = ShellState.CreatePangoStyle( button.TooltipText, PangoStyle.TextSize.Small, null, true, false, false, false );
			attr.Color = new Cairo.Color(0, 0, 0);
			button.TooltipMarkup = (string)attr;
			button.DrawBackground = true;
			button.OpaqueBackground = false;
			button.CustomData = i;
			button.GtkLabel.LineWrapMode = Pango.WrapMode.WordChar;
			button.Clicked += OnCurrentItemClicked;
			button.LongClicked += OnCurrentLongItemClicked;
			button.RightClicked += OnCurrentLongItemClicked;
			button.MiddleClicked += OnValidCurrentItemClicked;
			return button;
		}
		/// <summary>
		/// A missing group falls back to all items. The list is sorted by the saved setting before
		/// unavailable items are removed.
		/// </summary>
		private void LoadItemsOnGroup() {
			itemsOnGroup?.Clear();
			itemsOnGroup = null;
			itemsOnGroup = LoadItemsOnGroup( currentItemsGroup?.Id ?? AllItemsGroupId ) ?? [];

			if (PosConfigAddin.Addin.SortItemsBy.Equals(StringTable.GetString277()))
				itemsOnGroup.Sort((item1, item2) => string.Compare(item1.Name, item2.Name, StringComparison.InvariantCultureIgnoreCase));
			else itemsOnGroup.Sort((item1, item2) => string.Compare(item1.Code, item2.Code, StringComparison.InvariantCultureIgnoreCase));

			RemoveItemsWithoutAvailability();
		}

		/// <summary>
		/// Reloads the current group and redraws while keeping the scroll position.
		/// </summary>
		public void Refresh() {
			LoadItemsOnGroup();
			ShowItems( itemsOnGroup, preserveScrollPosition: true );
		}

		/// <summary>
		/// Label and tooltip are formatted from the setting before it flips, so, as in
		/// BuildSortBar, they name the mode not active after the click. The current list is
		/// re-sorted, the setting is toggled, and the grid is rebuilt from the top.
		/// </summary>
		void OnSortClick(object sender, EventArgs e) {
			if (PresentationDomain.ScreenSize != null)
				if (PresentationDomain.ScreenSize.Value.Width > 1350 && WbpType == SaleChannel.Restaurant) {
					btnSortBy.GtkLabel.Text = string.Format(Translator.GetString(StringTable.GetString279()),
						Translator.GetString(PosConfigAddin.Addin.SortItemsBy));
					btnSortBy.GtkLabel.Markup = (string)ShellState.CreatePangoStyle(btnSortBy.Label, PangoStyle.TextSize.Tiny, null, true, false, false, false);
				}

			btnSortBy.TooltipText = string.Format( Translator.GetString( StringTable.GetString275() ),
				Translator.GetString( PosConfigAddin.Addin.SortItemsBy ) );

			// This value is the one LoadItemsOnGroup treats as name order, so the click switches
			// to code order.
			if (PosConfigAddin.Addin.SortItemsBy.Equals(StringTable.GetString277())) {
				itemsOnGroup.Sort((item1, item2) => string.Compare(item1.Code, item2.Code, StringComparison.InvariantCultureIgnoreCase));
				PosConfigAddin.Addin.SortItemsBy = StringTable.GetString276();
			} else {
				itemsOnGroup.Sort((item1, item2) => string.Compare(item1.Name, item2.Name, StringComparison.InvariantCultureIgnoreCase));
				PosConfigAddin.Addin.SortItemsBy = StringTable.GetString277();
			}

			ShowItems( itemsOnGroup );
		}

		/// <summary>
		/// Hidden groups come from the restaurant or retail profile, or from this view's own list
		/// for kiosks. With items loaded, every space-separated word must match some field: "cola
		/// 330" matches an item named Cola whose barcode contains 330. An empty term has no words
		/// and matches every item.
		/// </summary>
		public void SearchItems(string term) {
			var groupsToHide = WbpType == SaleChannel.Restaurant
				? ( ShellState.RestaurantProfile ?? RestaurantProfile.GetDefaultProfile() ).ItemsGroupsToHide
				: WbpType == SaleChannel.Kiosk
					? itemsGroupsToHide ?? new List<long>()
					: ( ShellState.RetailProfile ?? RetailProfile.LoadDefaultProfile() ).ItemsGroupsToHide;
			IEnumerable<Item> items;
			if (AllLoadedItems != null) {
				string[] words = term.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );
				items = AllLoadedItems.Where((Item i) => {
					return words.All(new Func<string, bool>((word) => ContainsIgnoreCase(i, word)));
				});
			} else {
				// Before any load, the autocomplete model does the matching instead.
				var model = Item.GetForAutoComplete( null, true );
				model.SetFilter( term );
				items = model;
			}
			var itemsContainingTerm = items.Where(
				item => item.Order < 0
				&& ( item.GroupId > AllItemsGroupId )
				&& !groupsToHide.Contains( item.GroupId ) ).ToList();
			ShowItems( itemsContainingTerm );
		}

		/// <summary>
		/// Loaded once for the type, and used by every instance.
		/// </summary>
		static readonly LazyListModel<ItemImage> itemsImagesLazyList = ItemImage.GetAll();
		bool fillQueued;
		readonly ScrolledWindow itemsScroll;
		readonly uint gridWidth;
		readonly uint gridHeight;
		int shownCount;
		int rowHeight;

		void OnScrollValueChanged(object o, EventArgs e) => QueueFill();
		/// <summary>
		/// Page size changes on resize, so row height is recomputed before filling.
		/// </summary>
		void OnVadjustmentChanged(object o, EventArgs e) {
			SetRowHeight( (int)itemsScroll.Vadjustment.PageSize );
			QueueFill();
		}
		List<long> itemsGroupsToHide;
		ItemsGroup currentItemsGroup = null;
		static bool checkAvailability = false;
		long discountLocationId = 0;
		protected readonly Grid itemsGrid;
		protected int imageBehavior;
		protected Label lblChangeValue;
		protected List<Item> itemsOnGroup;
		protected AxisButton previousItemsGroupButton;
		protected AxisButton btnSortBy;

		static SaleChannel wbpType;

		/// <summary>
		/// Returns false so each idle callback runs once. It does nothing before layout, when
		/// PageSize is 1 or less. Otherwise it adds one chunk when the view is within a page of the
		/// end: Upper 1000, PageSize 400, Value 250 gives 1050, so it appends.
		/// </summary>
		bool FillIfNeeded() {
			fillQueued = false;
			var adjustment = itemsScroll.Vadjustment;

			if (adjustment.PageSize <= 1)
				return false;

			if (shownCount >= shownItems.Count)
				return false;

			if (adjustment.Value + 2 * adjustment.PageSize >= adjustment.Upper)
				AppendItems( ChunkSize );

			return false;
		}
		/// <summary>
		/// Applies the new row height to every existing cell.
		/// </summary>
		bool ApplyRowHeight() {
			for (var child = itemsGrid.FirstChild; child != null; child = child.NextSibling)
				child.SetSizeRequest( -1, rowHeight );

			return false;
		}
		/// <summary>
		/// A word matches if any code, name, barcode or catalog field contains it.
		/// </summary>
		static bool ContainsIgnoreCase(Item i, string word)
			=> Contains(i.Code, word)
			|| Contains(i.Name, word)
			|| Contains(i.BarCode, word)
			|| Contains(i.BarCode2, word)
			|| Contains(i.BarCode3, word)
			|| Contains(i.Catalog, word)
			|| Contains(i.Catalog2, word)
			|| Contains(i.Catalog3, word);
		/// <summary>
		/// Null fields never match; case is ignored using the current culture.
		/// </summary>
		static bool Contains(string source, string value)
			=> source != null && source.IndexOf(value, StringComparison.CurrentCultureIgnoreCase) >= 0;

		/// <summary>
		/// A positive amount shows the change worked out by the default change currency, followed
		/// by that currency's name. Otherwise the label gets fixed text.
		/// </summary>
		public void ShowChange(double cashAmount) {
			if (cashAmount > 0) {
				double cashback = Currency.DefaultForChange.CalculateChange(cashAmount);
				GtkExtensions.SetText(lblChangeValue, 
					Translator.GetString( StringTable.GetString273() ) +
					StringTable.GetString11() + 
					Currency.ToString(cashback) + StringTable.GetString11()
					+ Currency.DefaultForChange.Name);
				
				lblChangeValue.Markup = (string)ShellState.CreatePangoStyle( lblChangeValue.Text, PangoStyle.TextSize.Tiny, null, true, false, false, false );
			} else {
				GtkExtensions.SetText( lblChangeValue, StringTable.GetString80() );
			}
		}
	}
}
