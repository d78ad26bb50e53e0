/*
 * Registers a kiosk choice in the setup assistant, draws QR codes, and provides a settings tab for
 * editing named kiosk profiles. SetupPurpose, once selected, stores KioskScreen's full type name
 * as the startup page class. QrCodeWidget encodes text into a BitMatrix when Text is set and
 * paints it in OnDrawn, scaled and centered on a white background. PosSettingsPage gets or creates
 * a KioskConfig profile in its constructor, builds the widgets, fills them in LoadValues and
 * writes them back in SaveSettings. Between those two steps, the chooser dialogs and the profile
 * combo box change the profile, and the loading flag stops programmatic combo changes from
 * re-entering the change handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cairo;
using Gtk;
using Pango;
using ZXing;
using ZXing.Common;
using ZXing.QrCode.Internal;
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Component;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.SetupAssistant;
using Warehouse.AxisWidgets;

namespace Kiosk
{
	///<summary>Implementation of the "Configure for a Kiosk" option in the "Warehouse.SetupAssistant" extension</summary>
	[Extension("/Warehouse/Presentation/SetupAssistant/Purpose")]
	public class SetupPurpose : PurposeBase
	{
		///<summary>The order in the list of purposes</summary>
		public override int Ordinal { get { return 2; } }

		///<summary>The modules under this introduction</summary>
		public override string[] Modules => new[] { Resources.StringResources.GetString71(), Resources.StringResources.GetString72(), Resources.StringResources.GetString73() };

		///<summary>The label under the image</summary>
		protected override string Label => Translator.GetString(Resources.StringResources.GetString74());

		///<summary>The intro image</summary>
		public override Gtk.Image Image => FormHelper.LoadImage(Resources.StringResources.GetString75(), 220, 170);

		///<summary>Set the required data to initiate</summary>
		public override void Select()
		{
			// Only the type's full name string goes into the configuration, so renaming or moving
			// KioskScreen changes the stored value.
			BusinessDomain.AppConfiguration.StartupPageClass = typeof(KioskScreen).FullName;
		}
	}

	///<summary>View of the QR-Code</summary>
	public class QrCodeWidget : DrawingArea
	{
		/// <summary>
		/// The encoded modules, where true means dark. Null means there is nothing to draw, because
		/// Text was empty or encoding threw, and OnDrawn then paints only the white background.
		/// </summary>
		private BitMatrix matrix;

		/// <summary>
		/// Wraps an existing native widget from its handle. Unlike the other constructor, it sets
		/// no size request or alignment.
		/// </summary>
		protected QrCodeWidget(IntPtr handle) : base(handle) {}
		public QrCodeWidget(int size)
		{
			// Requests a square area. The code is scaled to whatever size is actually allocated,
			// so the real area may differ from this request.
			SetSizeRequest(size, size);
			Halign = Align.Center;
			Valign = Align.Center;
		}
		
		/// <summary>
		/// Write-only: setting it re-encodes and schedules a redraw, and the text itself is not
		/// kept.
		/// </summary>
		public string Text
		{
			//Encode the text into a QR-Code
			set
			{
				// Cleared first so that an empty value or a failed encode leaves no stale code
				// from an earlier text.
				matrix = null;
				if (!string.IsNullOrEmpty(value))
				{
					// With width and height 0 the writer returns the matrix at its natural size of
					// one cell per module, including the 2-module margin. OnDrawn does all the
					// scaling. Any exception, such as text too long for level M, is swallowed and
					// leaves matrix null.
					try
					{
						//Options and configuration
						var hints = new System.Collections.Generic.Dictionary<EncodeHintType, object>
						{
							{EncodeHintType.ERROR_CORRECTION, ErrorCorrectionLevel.M},
							{EncodeHintType.CHARACTER_SET, Resources.StringResources.GetString76()},
							{EncodeHintType.MARGIN, 2}
						};
						//Produce a bitmap
						matrix = new ZXing.QrCode.QRCodeWriter().encode(value, ZXing.BarcodeFormat.QR_CODE, 0, 0, hints);
					}
					catch { matrix = null; }
				}
				// Repaints even when matrix became null, so a previous code is cleared from the
				// screen.
				this.QueueDraw();
			}
		}

		/// <summary>
		/// Only forwards to the base class; all of the drawing is in OnDrawn.
		/// </summary>
		protected override void OnSnapshot(Snapshot snapshot)
		{
			base.OnSnapshot(snapshot);
		}
		
		//On Draw
		protected override bool OnDrawn(Cairo.Context cr)
		{
			//The surface size
			var width = Width;
			// These are the allocated sizes, which may be larger than the size request or not
			// square.
			var height = Height;
			
			//Draw white background
			cr.SetSourceRGB(1,1,1);
			cr.Rectangle(0, 0, width, height);
			// The white fill covers the whole area, including any space left around the scaled
			// code and the quiet-zone margin.
			cr.Fill();
			// Returning true stops other draw handlers, both here and at the end.
			if (matrix == null)
				return true;
			//Compute scale to fit in the allocated surface
			var scale = Math.Min((double)width / matrix.Width, (double)height / matrix.Height);
			//Compute offsets centering the matrix into the available space
			var offsetX = (width - (scale * matrix.Width)) / 2f;
			// Example: for a 200x220 area and a 25x25 matrix, scale is min(8, 8.8) = 8, offsetX is
			// (200-200)/2 = 0 and offsetY is (220-200)/2 = 10, so the code sits 10 pixels down.
			var offsetY = (height - (scale * matrix.Height)) / 2f;
			// The colour is set once; every rectangle below is added to one path and filled in a
			// single call at the end.
			cr.SetSourceRGB(0, 0, 0);
			for (int y = 0; y < matrix.Height; y++)
			{
				// Each row is scanned for runs of consecutive dark modules, so each run becomes
				// one rectangle instead of one per module.
				int x = 0;
				while (x < matrix.Width)
				{
					// Light modules are skipped, because the background is already white.
					if (!matrix[x, y])
					{
						x++;
						continue;
					}

					// After the inner loop, x points one past the end of the run, so the outer
					// loop carries on from the first light module after it.
					int start = x;
					while (x < matrix.Width && matrix[x, y])
						x++;

					// Rounding left and top down and right and bottom up snaps each rectangle
					// outward to whole pixels, so neighbouring rows meet without antialiased seams
					// at fractional scales. Example with scale 8.8 and offset 0: row 2 spans
					// floor(17.6) = 17 to ceil(26.4) = 27, and row 3 starts at floor(26.4) = 26,
					// overlapping by one pixel.
					var left = Math.Floor(offsetX + start * scale);
					var right = Math.Ceiling(offsetX + x * scale);
					var top = Math.Floor(offsetY + y * scale);
					var bottom = Math.Ceiling(offsetY + (y + 1) * scale);
					cr.Rectangle(left, top, right - left, bottom - top);
				}
			}

			//Draw all black modules at once
			cr.Fill();
			return true;
		}
	}

	///<summary>Settings tab with the profile controls</summary>
	[Extension("/Warehouse/Presentation/Settings")]
	public class PosSettingsPage : SettingsPage
	{
		/// <summary>
		/// The KioskConfig being edited. It is replaced by another instance whenever the selected
		/// profile changes or one is created or removed.
		/// </summary>
		private KioskConfig profile;
		/// <summary>
		/// Stored profile names, shown in cmbProfiles and followed by one extra "new profile"
		/// entry.
		/// </summary>
		private string[] profilesList;
		private ComboBoxText cmbProfiles;
		private Button btnRemove;
		private Label lblGroups, lblSaleLocation, lblOrderLocation, lblOrderLocationsGroup, lblPartnersGroup;
		private ComboBoxText cmbOrientation;
		private SpinButton spbColumns, spbIdle, spbThanks;
		private Entry txtWelcome;
		private CheckButton chbBanner, chbCustomerCard, chbPayAtCounter;
		private CheckButton chbPrintKitchen, chbPrintCustomerOrder, chbModifiers, chbCheckAvailability;
		/// <summary>
		/// True while widgets are filled from code, so that OnProfileChanged ignores the Changed
		/// events this raises.
		/// </summary>
		private bool loading;

		//The tab label
		private readonly Widget pageLabel = new Label(Translator.GetString(Resources.StringResources.GetString77()));

		///<summary>Constructor</summary>
		public PosSettingsPage() {
			//Initialize the data model
			profile = new KioskConfig();
			profilesList = profile.GetProfileNames();
			
			//If there are no profiles create a default one
			if (profilesList.Length == 0) {
				// With no stored profiles, the fresh config is saved so that there is at least one
				// name to list and select.
				profile.SaveCurrentProfile();
				profilesList = profile.GetProfileNames();
			}
			
			//Take the current profile
			profile = profile.SelectDefaultProfile();

			//Build the tab
			BuildPage();
		}

		///<summary>The tab label</summary>
		public override Widget PageLabel => pageLabel;

		///<summary>The position of this tab in the list of tabs</summary>
		public override int Priority => 1;
		
		///<summary>Apply the data on this tab to the active config record</summary>
		public override bool SaveSettings()
		{
			//Grid options
			profile.Orientation = cmbOrientation.Active;
			// Only widget-backed fields are copied here. Chooser values were already written into
			// the profile by their dialogs, and SaveProfile below persists both kinds.
			profile.GridColumns = spbColumns.ValueAsInt;
			
			//Prompts and messages
			profile.ShowBanner = chbBanner.Active;
			profile.WelcomeText = txtWelcome.Text;
			
			//Checkout behaviour
			profile.AskCustomerCard = chbCustomerCard.Active;
			profile.AllowPayAtCounter = chbPayAtCounter.Active;
			profile.PrintKitchenOrder = chbPrintKitchen.Active;
			profile.PrintCustomerOrder = chbPrintCustomerOrder.Active;
			
			//Items behaviour
			profile.UseModifiers = chbModifiers.Active;
			profile.CheckAvailability = chbCheckAvailability.Active;
			
			//Timeouts (seconds)
			profile.IdleTimeoutSeconds = spbIdle.ValueAsInt;
			profile.ThanksSeconds = spbThanks.ValueAsInt;
			
			//Persist the current profile
			profile.SaveProfile();
			// Always reports success; no value is validated here.
			return true;
		}

		/// <summary>
		/// Must run after profile and profilesList are set, because the combo is loaded from them
		/// and LoadValues reads the profile.
		/// </summary>
		private void BuildPage()
		{
			//Main container
			var mainBox = new Box(Gtk.Orientation.Vertical, 8) { MarginStart = 12, MarginEnd = 12, MarginTop = 12, MarginBottom = 12 };
			
			//Profiles manager: profile selector plus the delete button
			var profileBox = new Box(Gtk.Orientation.Horizontal, 8);
			profileBox.Append(new Label(Translator.GetString(Resources.StringResources.GetString78())) { Xalign = 0 });
			cmbProfiles = new ComboBoxText { Hexpand = true, Name = Resources.StringResources.GetString79() };
			// Filled before the Changed handler is attached two lines below, so this first
			// selection does not reach OnProfileChanged.
			GtkExtensions.Load(cmbProfiles, profilesList, null, null, profile.GetDefaultProfileName());
			// The new-profile entry goes at index profilesList.Length, after the last name.
			// OnProfileChanged recognizes it by this same translated text, not by its index.
			cmbProfiles.InsertText(profilesList.Length, Translator.GetString(Resources.StringResources.GetString80()));
			cmbProfiles.Changed += OnProfileChanged;
			profileBox.Append(cmbProfiles);
			btnRemove = new Button { Label = Translator.GetString(Resources.StringResources.GetString21()), Name = Resources.StringResources.GetString81() };
			btnRemove.Clicked += OnRemoveProfile;
			profileBox.Append(btnRemove);
			mainBox.Append(profileBox);
			
			//The functional properties grid
			var grid = new Grid { RowSpacing = 6, ColumnSpacing = 8 };
			int row = 0;
			// Each chooser row returns its value label. The handler behind the row's button
			// updates both the profile field and that label.
			lblGroups = AddChooserRow(grid, row++, Translator.GetString(Resources.StringResources.GetString82()), ChooseHiddenGroups, Resources.StringResources.GetString83());
			lblSaleLocation = AddChooserRow(grid, row++, Translator.GetString(Resources.StringResources.GetString84()), ChooseSaleLocation, Resources.StringResources.GetString85());
			lblOrderLocation = AddChooserRow(grid, row++, Translator.GetString(Resources.StringResources.GetString86()), ChooseOrderLocation, Resources.StringResources.GetString87());
			lblOrderLocationsGroup = AddChooserRow(grid, row++, Translator.GetString(Resources.StringResources.GetString88()), ChooseLocationsGroup, Resources.StringResources.GetString89());
			lblOrderLocationsGroup.TooltipText = Translator.GetString(Resources.StringResources.GetString90());
			lblPartnersGroup = AddChooserRow(grid, row++, Translator.GetString(Resources.StringResources.GetString91()), ChoosePartnersGroup, Resources.StringResources.GetString92());
			
			// The position of the selected text is stored as profile.Orientation, so the order of
			// these three entries matters; LoadValues clamps it to 0..2.
			cmbOrientation = new ComboBoxText { Name = Resources.StringResources.GetString93() };
			cmbOrientation.AppendText(Translator.GetString(Resources.StringResources.GetString94()));
			cmbOrientation.AppendText(Translator.GetString(Resources.StringResources.GetString95()));
			cmbOrientation.AppendText(Translator.GetString(Resources.StringResources.GetString96()));
			AddRow(grid, row++, Translator.GetString(Resources.StringResources.GetString97()), cmbOrientation);
			
			// Columns range from 0 to 8 in steps of 1.
			spbColumns = new SpinButton(0, 8, 1) { Name = Resources.StringResources.GetString98() };
			spbColumns.TooltipText = Translator.GetString(Resources.StringResources.GetString99());
			AddRow(grid, row++, Translator.GetString(Resources.StringResources.GetString100()), spbColumns);
			
			// The placeholder is a translated format string that receives DataHelper.ProductName.
			txtWelcome = new Entry { Hexpand = true, Name = Resources.StringResources.GetString101(), PlaceholderText = string.Format(Translator.GetString(Resources.StringResources.GetString102()), DataHelper.ProductName) };
			AddRow(grid, row++, Translator.GetString(Resources.StringResources.GetString103()), txtWelcome);
			
			// Idle timeout ranges from 0 to 3600 seconds in steps of 10; the thanks delay below
			// ranges from 3 to 120.
			spbIdle = new SpinButton(0, 3600, 10) { Name = Resources.StringResources.GetString104() };
			AddRow(grid, row++, Translator.GetString(Resources.StringResources.GetString105()), spbIdle);
			
			spbThanks = new SpinButton(3, 120, 1) { Name = Resources.StringResources.GetString106() };
			AddRow(grid, row++, Translator.GetString(Resources.StringResources.GetString107()), spbThanks);
			mainBox.Append(grid);
			
			//The behaviour switches
			chbBanner = new CheckButton { Name = Resources.StringResources.GetString108(), Label = Translator.GetString(Resources.StringResources.GetString109()) };
			chbCustomerCard = new CheckButton { Name = Resources.StringResources.GetString110(), Label = Translator.GetString(Resources.StringResources.GetString111()) };
			chbPayAtCounter = new CheckButton { Name = Resources.StringResources.GetString112(), Label = Translator.GetString(Resources.StringResources.GetString113()) };
			chbPrintKitchen = new CheckButton { Name = Resources.StringResources.GetString114(), Label = Translator.GetString(Resources.StringResources.GetString115()) };
			chbPrintCustomerOrder = new CheckButton { Name = Resources.StringResources.GetString116(), Label = Translator.GetString(Resources.StringResources.GetString117()) };
			chbModifiers = new CheckButton { Name = Resources.StringResources.GetString118(), Label = Translator.GetString(Resources.StringResources.GetString119()) };
			chbCheckAvailability = new CheckButton { Name = Resources.StringResources.GetString120(), Label = Translator.GetString(Resources.StringResources.GetString121()) };
			// The check boxes are stacked under the grid in the vertical box, in this order.
			foreach (var check in new[] { chbBanner, chbCustomerCard, chbPayAtCounter, chbPrintKitchen, chbPrintCustomerOrder, chbModifiers, chbCheckAvailability })
				mainBox.Append(check);
			
			//Fill it with values
			LoadValues();
			// Remove is disabled when the active profile has the translated name that
			// OnRemoveProfile refuses to delete and falls back to.
			btnRemove.Sensitive = cmbProfiles.ActiveText != Translator.GetString(Resources.StringResources.GetString25());

			// The whole page is wrapped in a vertical scroller that expands to the available
			// height.
			var scroll = AxisLayout.VerticalScroll(mainBox, false);
			scroll.Vexpand = true;
			Add(scroll);
			scroll.ShowAll();
		}

		//Add a labeled control as a row of the grid
		private static void AddRow(Grid grid, int row, string caption, Widget widget)
		{
			var label = new Label(caption) { Xalign = 0 };
			// Caption in column 0; the control goes in column 1 and is set to stretch
			// horizontally.
			grid.Attach(label, 0, row, 1, 1);
			widget.Hexpand = true;
			grid.Attach(widget, 1, row, 1, 1);
		}

		//Add a labeled read-only value with an action button
		private static Label AddChooserRow(Grid grid, int row, string caption, System.Action choose, string name)
		{
			var label = new Label(caption) { Xalign = 0 };
			grid.Attach(label, 0, row, 1, 1);
			
			var box = new Box(Gtk.Orientation.Horizontal, 6) { Hexpand = true };
			// The value label ellipsizes at its end, so long names do not widen the grid.
			var valueLabel = new Label { Xalign = 0, Hexpand = true, Ellipsize = EllipsizeMode.End };
			box.Append(valueLabel);
			var button = new Button { Label = Translator.GetString(Resources.StringResources.GetString122()), Name = name };
			// The lambda drops the event arguments and calls the given action.
			button.Clicked += (sender, args) => choose();
			box.Append(button);
			
			grid.Attach(box, 1, row, 1, 1);
			// Returns the value label, not the button, so callers can update the shown value.
			return valueLabel;
		}

		//Refresh the widgets with the profile values
		private void LoadValues()
		{
			// Set before any widget is filled and cleared in finally, so the flag is reset even if
			// reading the profile throws.
			loading = true;
			try {
				lblGroups.Text = GetGroupsSummary();
				lblSaleLocation.Text = profile.DiscountFromLocation.Value;
				lblOrderLocation.Text = profile.OrderLocation.Value;
				// A key of 0 or less means no group. ChooseLocationsGroup stores key 0 when
				// cleared, and this label then shows a translated placeholder.
				lblOrderLocationsGroup.Text = profile.OrderLocationsGroup.Key > 0 ? profile.OrderLocationsGroup.Value : Translator.GetString(Resources.StringResources.GetString123());
				lblPartnersGroup.Text = profile.PartnersGroupToShow.Value;
				
				// Clamps a stored value into the three combo entries: 5 becomes 2 and -1 becomes
				// 0.
				cmbOrientation.Active = Math.Max(0, Math.Min(2, profile.Orientation));
				spbColumns.Value = profile.GridColumns;
				// A null welcome text becomes empty, so the placeholder shows.
				txtWelcome.Text = profile.WelcomeText ?? string.Empty;
				spbIdle.Value = profile.IdleTimeoutSeconds;
				spbThanks.Value = profile.ThanksSeconds;
				
				chbBanner.Active = profile.ShowBanner;
				chbCustomerCard.Active = profile.AskCustomerCard;
				chbPayAtCounter.Active = profile.AllowPayAtCounter;
				chbPrintKitchen.Active = profile.PrintKitchenOrder;
				chbPrintCustomerOrder.Active = profile.PrintCustomerOrder;
				chbModifiers.Active = profile.UseModifiers;
				chbCheckAvailability.Active = profile.CheckAvailability;
			} finally {
				loading = false;
			}
		}
		
		//A short summary of the restricted groups
		private string GetGroupsSummary()
		{
			var flat = ItemsGroup.GetAllFlat();
			var hidden = profile.ItemsGroupsToHide ?? new List<long>();
			// Counts allowed groups as all groups minus the hidden ones; example: 10 groups with 3
			// hidden gives 7.
			var totalAllowed = flat.Count - hidden.Count;
			// No hidden groups gives a fixed translated text. Exactly one allowed gives that
			// group's name. Otherwise the format receives the allowed and total counts, such as 7
			// and 10.
			if (hidden.Count == 0) return Translator.GetString(Resources.StringResources.GetString124());
			if (totalAllowed == 1) return flat.FirstOrDefault(g => !hidden.Contains(g.Id))?.Name ?? string.Empty;
			return string.Format(Translator.GetString(Resources.StringResources.GetString125()), totalAllowed, flat.Count);
		}

		//Choose the hidden groups of the widget
		private void ChooseHiddenGroups()
		{
			//The dialog
			var dialog = new HiddenGroupsDialog(null);
			// Passes the current hidden ids, or an empty list when none are set.
			dialog.SetHiddenGroups(AppHost.CopyIds(profile.ItemsGroupsToHide ?? new List<long>()));
			// Any response other than OK leaves the profile and the label unchanged.
			if (dialog.Run() != ResponseType.Ok)
				return;

			//Retrieve the hidden groups
			profile.ItemsGroupsToHide = AppHost.CopyIds(dialog.GetHiddenGroups());
			// Id 1 is dropped from whatever the dialog returned, so that group is never stored as
			// hidden.
			profile.ItemsGroupsToHide.RemoveAll(id => id == 1);
			lblGroups.Text = GetGroupsSummary();
		}
		
		//Choose the sales/stock location or the order location
		private void ChooseLocation(bool forOrders)
		{
			// One routine serves both fields: forOrders chooses which key preselects the dialog
			// and which field and label receive the result.
			var currentId = forOrders ? profile.OrderLocation.Key : profile.DiscountFromLocation.Key;
			// Shown without blocking and handled in its Response callback, unlike the other
			// choosers, which block in Run.
			var dialog = new ChooseEditLocation(true, currentId);
			dialog.Response += (o, re) => {
				// Only the first selected location is used; OK with nothing selected changes
				// nothing.
				if (re.ResponseId == ResponseType.Ok && dialog.SelectedItems.Length > 0) {
					var loc = dialog.SelectedItems[0];
					var kp = new KeyValuePair<long, string>(loc.Id, loc.Name);
					if (forOrders) {
						profile.OrderLocation = kp;
						lblOrderLocation.Text = loc.Name;
					} else {
						profile.DiscountFromLocation = kp;
						lblSaleLocation.Text = loc.Name;
					}
				}
				// The dialog is hidden on every response, including cancel.
				dialog.Hide();
			};
			dialog.Show();
		}

		//Choose the location of the tables
		private void ChooseLocationsGroup()
		{
			// Passes null instead of a key of 0 or less, so no group is preselected.
			using (var dialog = new ChooseEditLocationsGroup(profile.OrderLocationsGroup.Key > 0 ? profile.OrderLocationsGroup.Key : (long?)null))
			{
				if (dialog.Run() != ResponseType.Ok)
					return;
				var group = dialog.GetSelectedGroup();
				// OK with no group selected clears the setting to key 0 and an empty name.
				profile.OrderLocationsGroup = group != null ? new KeyValuePair<long, string>(group.Id, group.Name) : new KeyValuePair<long, string>(0, string.Empty);
				lblOrderLocationsGroup.Text = group != null ? group.Name : Translator.GetString(Resources.StringResources.GetString123());
			}
		}
		
		//Choose the partners group to show on the partner page
		private void ChoosePartnersGroup()
		{
			using (var dialog = new ChooseEditPartnersGroup(profile.PartnersGroupToShow.Key))
			{
				// Cancel or no selection returns with the previous group kept.
				if (dialog.Run() != ResponseType.Ok || dialog.GetSelectedGroup() == null)
					return;
				
				var group = dialog.GetSelectedGroup();
				// A group with no partners is rejected with a warning, and the previous group
				// stays in the profile.
				if (Partner.GetAll(group.Id).Count.Equals(0)) {
					MessageError.ShowDialog(Translator.GetString(Resources.StringResources.GetString126()), ErrorSeverity.Warning);
					return;
				}
				profile.PartnersGroupToShow = new KeyValuePair<long, string>(group.Id, group.Name);
				lblPartnersGroup.Text = group.Name;
			}
		}

		//Change or create a new profile
		private void OnProfileChanged(object sender, EventArgs e) {
			//Ignore changes from population of the chooser
			if (loading)
				return;

			//If requesting a new profile
			if (cmbProfiles.ActiveText == Translator.GetString(Resources.StringResources.GetString80())) {
				
				//Ask for a name
				using (var entry = new AxisMessageEntry(Translator.GetString(Resources.StringResources.GetString127()), Resources.StringResources.GetString128(), Translator.GetString(Resources.StringResources.GetString129()), string.Empty, false)) {
					// Asks for a name for the new profile.
					var response = entry.Run();
					// An empty name or a non-OK response creates nothing. The combo is still
					// refilled below, which moves the selection off the new-profile entry to the
					// current profile's name.
					if (entry.Text.Length > 0 && response == ResponseType.Ok) {
						// Saves under the entered name, then switches profile to the one loaded by
						// that name.
						profile.SaveNamedProfile(entry.Text);
						profile = profile.LoadOrCreateProfile(entry.Text);
					}

					profilesList = profile.GetProfileNames();
					// Guarded by loading because refilling the combo raises Changed events, which
					// would otherwise re-enter this handler.
					loading = true;
					GtkExtensions.Load(cmbProfiles, profilesList, null, null, profile.Name);
					cmbProfiles.InsertText(profilesList.Length, Translator.GetString(Resources.StringResources.GetString80()));
					loading = false;
				}
			} else
				profile = profile.LoadOrCreateProfile(cmbProfiles.ActiveText);
			
			//Reload the form
			LoadValues();
			// Recomputed because the active profile may now be, or no longer be, the protected
			// default.
			btnRemove.Sensitive = cmbProfiles.ActiveText != Translator.GetString(Resources.StringResources.GetString25());
		}
		
		///<summary>Delete current profile</summary>
		private void OnRemoveProfile(object sender, EventArgs e) {
			// Reads the name currently shown in the combo box.
			string selectedProfile = GtkExtensions.GetSelectedText(cmbProfiles);
			// Nothing happens for an empty selection or the protected default name.
			if (string.IsNullOrEmpty(selectedProfile) || selectedProfile == Translator.GetString(Resources.StringResources.GetString25()))
				return;

			//Make sure a different profile is selected when deleting current
			CustomConfig.Delete(Resources.StringResources.GetString27(), selectedProfile);
			// If the deleted profile was the default, the stored default name is reset to the
			// protected name and committed, so it no longer points at the deleted profile.
			if (profile.GetDefaultProfileName() == selectedProfile) {
				var config = KioskProfile.Default;
				config.DBProfileName = Translator.GetString(Resources.StringResources.GetString25());
				config.CommitChanges();
			}
			profilesList = profile.GetProfileNames();
			// The combo is refilled inside the loading guard, so these changes do not run
			// OnProfileChanged.
			loading = true;
			GtkExtensions.Load(cmbProfiles, profilesList, null, null, profile.GetDefaultProfileName());
			cmbProfiles.InsertText(profilesList.Length, Translator.GetString(Resources.StringResources.GetString80()));
			loading = false;
			
			//Reload the form
			profile = profile.SelectDefaultProfile();
			// Fills the widgets from the profile that is now the default.
			LoadValues();
		}
		
		//Choose the Sales/Stock location
		private void ChooseSaleLocation() => ChooseLocation(false);
		
		//Choose the Order Location
		private void ChooseOrderLocation() => ChooseLocation(true);
	}
}
