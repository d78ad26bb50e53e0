/*
 * Builds a full-screen table picker for the restaurant screen and stores named XML profiles of
 * groups to show. LocationPicker loads the locations whose code starts with the configured group's
 * code and lays them out as buttons in a near-square grid. The user picks a table by click or by
 * arrow keys and Return, which raises LocationChosen with that button's [location, reservation]
 * array as sender. The window is shown by RefreshLocations, which first rebuilds the grid if the
 * group's membership changed and marks reserved and occupied tables. ProfileEntity keeps its
 * cache, commit timer and file lock in static fields, so all its instances share them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Timers;
using Gtk;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Component;
using Warehouse.Data;
using Warehouse.Data.Model;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace Restaurant
{
	public partial class LocationPicker
	{
		/// <summary>
		/// Working copy of the group's locations in display order, possibly with the default table
		/// inserted at index 0; its count drives the grid layout and the keyboard wrap-around.
		/// </summary>
		private List<Location> locations;
		/// <summary>
		/// Keyboard cursor as a list index in 0..locations.Count-1; the button it highlights is
		/// Children[Count - 1 - selectedTable].
		/// </summary>
		private long selectedTable;
		/// <summary>
		/// Lazy query result for the group, re-queried by HasGroupLocationsChanged and re-sorted by
		/// LoadLocations; it stays null when the constructor stops early because the group is
		/// missing.
		/// </summary>
		private readonly LazyListModel<Location> allLocations;

		private AxisButton changePartner;

		protected Grid locationsGrid;
		protected Box locationsContainer;

		protected AxisWindow locationsWidget;
		public event EventHandler LocationChosen;

		public AxisWindow LocationsWidget
		{
			get { return locationsWidget; }
		}

		public LocationPicker()
		{
			long id = RestaurantSession.RestaurantProfile.LocationsGroupToShow.Key;
			// If the configured group is not in the cache, an error is shown and construction
			// stops, leaving the grid and window unbuilt.
			if (LocationsGroup.Cache.GetById(id) == null)
			{
				MessageError.ShowDialog(Translator.GetString("O grupo de localizações (mesas) não existe.\n" +
										"Entre em contato com o suporte técnico."));
				return;
			}

			allLocations = GetLocationsWithCodeLike(id);

			LoadLocations();
		}

		private void LoadLocations()
		{
			// Most-used tables come first, so they land in the top-left cells.
			allLocations.Sort("UsedPosition", SortDirection.DESC);
			locations = new List<Location>(allLocations);

			// With auto-select on, the default table goes first even when it is outside the group,
			// unless it is already in the list.
			if (RestaurantSession.RestaurantProfile.AutoSelectDefaulTable)
				if (locations.All(l => l.Id != RestaurantSession.RestaurantProfile.DiscountFromLocation.Key))
					locations.Insert(0, Location.Cache.GetById(RestaurantSession.RestaurantProfile.DiscountFromLocation.Key));

			locationsContainer = new Box(Orientation.Vertical, 0);

			//quadratura grid de mesas
			var rowNum = (long)Math.Sqrt(locations.Count);
			long rowNum2 = rowNum;
			// rowNum ends as the column count and rowNum2 as the row count. When the count is not
			// a perfect square, one extra column is added if that is enough, otherwise one extra
			// column and row: 5 tables give floor(sqrt)=2, 3*2=6>=5, so 3 columns by 2 rows; 7
			// tables give 6<7, so 3 by 3.
			if ((rowNum * rowNum) != locations.Count)
			{
				if ((rowNum + 1) * rowNum >= locations.Count)
					rowNum += 1;
				else
				{
					rowNum += 1;
					rowNum2 += 1;
				}
			}

			locationsGrid = new Grid() { RowHomogeneous = true, ColumnHomogeneous = true };
			locationsGrid.RowSpacing = locationsGrid.ColumnSpacing = 3;
			for (uint pos = 0; pos < rowNum2; pos++)
			{
				// The next location is taken by the number of buttons already attached, so buttons
				// follow list order row by row, and the same count stops the last row once every
				// location has a button.
				for (uint colPos = 0; colPos < rowNum && locationsGrid.Children.Length < locations.Count; colPos++)
				{
					Location loc = locations[locationsGrid.Children.Length];
					var btn = new AxisButton(loc.Name);
					btn.GtkLabel.SetFontCss(ExtraFonts.FromString("Bold 20"));
					btn.GtkLabel.Markup = RestaurantSession.CreatePangoStyle(loc.Name, PangoStyle.TextSize.Huge, null);
					btn.ImagePosition = PositionType.Top;
					btn.DrawBackground = true;
					// Only the first cell starts highlighted.
					btn.OpaqueBackground = (pos + colPos == 0);
					// Slot 0 holds the location and slot 1 the matching reservation, filled in by
					// RefreshLocations and handed to LocationChosen subscribers.
					btn.CustomData = new Object[] { loc, null };
					btn.Clicked += BtnLocationsClicked;
					locationsGrid.AttachLegacy(btn, colPos, colPos + 1, pos, pos + 1);
				}
			}

			locationsContainer.PackStartClassic(locationsGrid, true, true, 4);

			locationsWidget = new AxisWindow(locationsContainer, "Restaurante") {Heading = Translator.GetString("Escolha a Mesa")};
			// The window takes 90% of the session's screen size, e.g. 1920 wide gives 1728.
			locationsWidget.SetDefaultSize((int)(RestaurantSession.ScreenWidth - RestaurantSession.ScreenWidth * 0.1),
										   (int)(RestaurantSession.ScreenHeight - RestaurantSession.ScreenHeight * 0.1));
			locationsWidget.BorderWidth = 3;
			locationsWidget.HideButton.GtkLabel.Markup =
				RestaurantSession.CreatePangoStyle(Translator.GetString("BalcãoTemporário"), PangoStyle.TextSize.Huge, null);
			locationsWidget.OptionsButton.Hide();
			locationsWidget.Decorated = false;

			//Cria botão para repor vendedor
			changePartner = new AxisButton(RestaurantSession.LoadImage("Compass", 24, 24), RestaurantSession.RestaurantDefaultPartner.Name)
									{
										Kind = AxisButtonKind.BeveldGrayYellow,
										DrawBackground = true
									};
			changePartner.GtkLabel.Markup =
				RestaurantSession.CreatePangoStyle(RestaurantSession.CurrentPartner.Name, PangoStyle.TextSize.Huge, null);

			changePartner.SetSizeRequest(120, 44);
			changePartner.Clicked += changePartner_Clicked;
			locationsWidget.hButtons.PackStart(changePartner, true, true, 0);
			locationsWidget.KeyReleaseEvent += OnKeyReleaseEvent;
		}

		/// <summary>
		/// The picker is closed first so the partner dialog can be shown. If DisplayAccess returns
		/// true the method returns and the picker stays closed; otherwise the chosen partner
		/// becomes current, the label is updated and the picker is run again.
		/// </summary>
		private void changePartner_Clicked(object sender, EventArgs e)
		{
			locationsWidget.KillWindow(false);

			if (AccessRights.DisplayAccess(AccessRights.ChangePartner, true, false))
				return;

			RestaurantSession.CurrentPartner = new PartnerPicker(RestaurantSession.RestaurantProfile.PartnersGroupToShow.Key).ShowDialog();
			changePartner.GtkLabel.Markup = RestaurantSession.CreatePangoStyle(RestaurantSession.CurrentPartner.Name,
															  PangoStyle.TextSize.Huge, null);
			locationsWidget.Run(false);
		}

		private void OnKeyReleaseEvent(object sender, KeyReleaseEventArgs args)
		{
			// The highlight is cleared from the current button before the cursor moves.
			var posLocation = (int)((locations.Count - 1) - selectedTable);
			if (posLocation >= 0)
				((locationsGrid.Children[posLocation] as AxisButton)).OpaqueBackground = false;

			switch (args.Event.Key)
			{
				case Gdk.Key.Left:
					selectedTable--;
					break;
				case Gdk.Key.Right:
					selectedTable++;
					break;
				case Gdk.Key.Down:
					selectedTable += locationsGrid.RowCount();
					break;
				case Gdk.Key.Up:
					selectedTable -= locationsGrid.RowCount();
					break;
				case Gdk.Key.Return:
					(locationsGrid.Children[locations.Count - 1 - (int)selectedTable] as AxisButton).Click(true);
					break;
				case Gdk.Key.Escape:
					locationsWidget.KillWindow(false);
					break;
				default:
					return;
			}

			// Wraps the cursor around the list: with 6 tables, Left from 0 gives -1, which becomes
			// 6-1=5; Right from 5 gives 6, which becomes 0.
			if (selectedTable < 0)
				selectedTable = locations.Count - Math.Abs(selectedTable);
			else if (selectedTable >= locations.Count)
				selectedTable -= locations.Count;

			// Highlights the button at the new cursor position.
			posLocation = (int)((locations.Count - 1) - selectedTable);
			if (posLocation >= 0)
				((locationsGrid.Children[posLocation] as AxisButton)).OpaqueBackground = true;
		}

		public void RefreshLocations(DateTime? now, bool granularChooseTable = true, bool showChangePartner = true)
		{
			changePartner.GtkLabel.Markup = RestaurantSession.CreatePangoStyle(RestaurantSession.CurrentPartner.Name,
															  PangoStyle.TextSize.Huge, null);
			AxisButton btnLocation = null;

			// When membership changed, the old widgets are disposed and the grid and window are
			// rebuilt from the reloaded model, so any reference to the earlier window no longer
			// points at the shown one.
			if (HasGroupLocationsChanged())
			{
				locationsContainer.Dispose();
				locationsGrid.Dispose();
				locationsWidget.Dispose();
				LoadLocations();
			}

			// A single table is chosen at once: the event gets the button's data array and the
			// window is not shown.
			if (locations.Count == 1)
			{
				RestaurantSession.CurrentLocation = locations[0];
				btnLocation = locationsGrid.Children[0] as AxisButton;
				LocationChosen(((AxisButton)btnLocation).CustomData, EventArgs.Empty);
				return;
			}

			// Build list of location Ids that are used by other orders
			RestaurantOrder ro;
			List<Int64> idMesasEmUso = new List<Int64>();
			List<Reservation> reservations = AppState.Reservations.FindReservations(now);
			// Each order widget is expected to carry a RestaurantOrder; the tables of those orders
			// count as in use.
			foreach (AxisGroup order in AppState.WbpRestaurant.OrdersWidget.Children)
			{
				ro = order.CustomData as RestaurantOrder;
				idMesasEmUso.Add(ro.LocationId);
			}

			// Apaga os icones da outra vez e marca as mesas bloqueadas
			foreach (Widget child in locationsGrid.Children)
			{
				Location loc = null;
				btnLocation = child as AxisButton;

				var image = new Image();
				image.SetSizeRequest(32, 32);

				btnLocation.Image = image;
				// The reservation slot is cleared on each refresh so a reservation that no longer
				// matches is not passed on.
				object[] cdLoc = btnLocation.CustomData as object[];
				loc = cdLoc[0] as Location;
				cdLoc[1] = null;

				// Only the first reservation for a table is used, and setting i to Count ends the
				// loop. The icon depends on the time left against half of
				// GetMinutesBeforeReservation: with 60, a reservation 45 minutes away shows blue,
				// 10 minutes away yellow, and one already past keeps the Unseen icon.
				for (int i = 0; i < reservations.Count; i++)
				{
					if (reservations[i].LocationId == loc.Id)
					{
						cdLoc[1] = reservations[i];
						btnLocation.Image = FormHelper.LoadImage("Unseen", 32, 32);
						TimeSpan diff = reservations[i].DateTime - BusinessDomain.Now;
						if (diff.TotalMinutes >= AppState.Reservations.GetMinutesBeforeReservation() / 2)
						{
							btnLocation.Image = FormHelper.LoadImage("Scalpel3Blue", 32, 32);
						}
						else if (diff.TotalMinutes >= 0)
						{
							btnLocation.Image = FormHelper.LoadImage("Scalpel3Yellow", 32, 32);
						}
						i = reservations.Count;
					}
				}
				// An occupied table's icon replaces any reservation icon; with granularChooseTable
				// false, no table is shown as in use.
				var locOnUse = idMesasEmUso.Contains(loc.Id) && granularChooseTable;
				if (locOnUse)
					btnLocation.Image = RestaurantSession.LoadImage("Compass", 32, 32);
				btnLocation.Kind = locOnUse ? AxisButtonKind.BeveldGreenRedWhite : AxisButtonKind.CronosDarkBlueYellow;
				btnLocation.QueueDraw();
			}
			locationsWidget.OptionsButton.NoShowAll = true;

			// NoShowAll keeps the button hidden even if the window is later shown with ShowAll.
			if (!showChangePartner)
			{
				changePartner.Hide();
				changePartner.NoShowAll = true;
			}
			else
				locationsWidget.hButtons.Show();
			locationsWidget.Run(false);
			changePartner.Show();
		}

		/// <summary>
		/// The sender passed to LocationChosen is the button's [location, reservation] array, not
		/// the button.
		/// </summary>
		private void BtnLocationsClicked(Object btn, EventArgs e)
		{
			var data = (btn as AxisButton).CustomData as Object[];
			RestaurantSession.CurrentLocation = data[0] as Location;
			LocationChosen(data, EventArgs.Empty);
			locationsWidget.KillWindow(false);
		}

		private bool HasGroupLocationsChanged()
		{
			// Restart runs the query again so the comparison uses the current database rows.
			allLocations.Restart();
			// The check detects a different count, or any shown table missing from the reloaded
			// set. A default table added by auto-select from outside the group is not counted.
			long defaultId = RestaurantSession.RestaurantProfile.DiscountFromLocation.Key;
			bool autoDefault = RestaurantSession.RestaurantProfile.AutoSelectDefaulTable;
			var groupLocations = locations.Where(l => !(autoDefault && l.Id == defaultId &&
				allLocations.All(al => al.Id != l.Id))).ToList();
			var isModified = (groupLocations.Count != allLocations.Count) ||
				groupLocations.Any(l => allLocations.All(al => !al.Id.Equals(l.Id)));

			// Caches are reset only when a change is found.
			if (isModified)
				RestaurantSession.ResetCaches();

			return isModified;
		}

		/// <summary>
		/// Selects locations whose Code begins with the group's code followed by "~", passed as a
		/// parameter; the ORDER BY Code is replaced by the UsedPosition sort in LoadLocations.
		/// </summary>
		private LazyListModel<Location> GetLocationsWithCodeLike(long gruId)
		{
			var sql = String.Format("SELECT {0} FROM VENDAS.LOCALIZACOES AS L WHERE L.Code LIKE @codePattern ORDER BY L.[Code]",
									GetLocationFields());
			return BusinessDomain.DataAccessProvider.ExecuteLazyModel<Location>(sql,
				new DbParam("codePattern", LocationsGroup.Cache.GetById(gruId).Code + "~%"));
		}
	}

	#region Configurações
	public class ProfileEntity : XmlEntityBase<ProfileEntity>
	{
		#region Atributos

		private string name = String.Empty;
		private string groupsToShow = String.Empty;

		/// <summary>
		/// The path is built once, on first access, from the user app-data folder and the
		/// configured suffix, then reused.
		/// </summary>
		private string entitiesFile;

		protected override string EntitiesFile
		{
			get
			{
				if (String.IsNullOrEmpty(entitiesFile))
					entitiesFile = Path.Combine(StoragePaths.UserAppDataFolder, "RestaurantSelectGroups" +
														   StoragePaths.ConfigFileSufix + ".xml");
				return entitiesFile;
			}
		}

		/// <summary>
		/// The cache and commit timer are backed by static fields, so every instance reads and
		/// writes the same ones.
		/// </summary>
		protected override ProfileEntity[] EntityCache
		{
			get { return _entityCache; }
			set { _entityCache = value; }
		}
		protected override System.Threading.Mutex FileLock
		{
			get { return fileLock; }
		}
		protected override bool LazyCommit
		{
			get { return false; }
		}
		protected override Timer CommitTimer
		{
			get { return _commitTimer; }
			set { _commitTimer = value; }
		}
		#endregion

		#region Colunas da Tabela
		[DbColumn(NameField)]
		public String Name
		{
			get { return this.name; }
			// Each setter marks the entity dirty.
			set { this.name = value; this.isDirty = true; }
		}

		[DbColumn(GroupsToShowField)]
		public String GroupsToShow
		{
			get { return this.groupsToShow; }
			set { this.groupsToShow = value; this.isDirty = true; }
		}

		#endregion

		#region Campos estáticos
		/// <summary>
		/// instância statica para acesso sem instânciamento
		/// </summary>
		private static readonly ProfileEntity staticEntity = new ProfileEntity();
		/// <summary>
		/// Nome do Campo únicoda entidade
		/// </summary>
		private const String NameField = "Name";
		/// <summary>
		/// Nome do Campo dos grupos a exibir
		/// </summary>
		private const String GroupsToShowField = "GroupToShow";

		/// <summary>
		///  objeto de lock para o arquivo
		/// </summary>
		private static readonly System.Threading.Mutex fileLock = new System.Threading.Mutex(false);
		/// <summary>
		/// Cache de entidade statica
		/// </summary>
		private static ProfileEntity[] _entityCache;
		/// <summary>
		/// timer para salvar
		/// </summary>
		private static Timer _commitTimer;

		#endregion

		#region Contrutores
		public ProfileEntity()
		{
		}

		#endregion

		#region Logica de Negócio
		/// <summary>
		/// After the base commit, any stored entry with the same Name but another id is deleted, so
		/// the last committed profile for a name replaces earlier ones.
		/// </summary>
		public override ProfileEntity CommitChanges()
		{
			base.CommitChanges();

			ProfileEntity[] others = ProfileEntity.staticEntity.GetEntities(new Dictionary<string, object>{{NameField, this.name}});
			foreach (ProfileEntity config in others)
				if (config.id != this.id)
					ProfileEntity.staticEntity.DeleteEntity(config.id);

			return this;
		}

		/// <summary>
		/// Returns the first entry with the given name, or null when there is none.
		/// </summary>
		public static ProfileEntity FindByName(string name)
		{
			ProfileEntity[] entries = ProfileEntity.staticEntity.GetEntities(new Dictionary<string, object> { { NameField, name } });
			if (entries.Length == 0)
				return null;
			return entries[0];
		}

		public string GetEntitiesFilePath()
		{
			return this.EntitiesFile;
		}

		public static ProfileEntity[] GetAllEntities()
		{
			return staticEntity.GetEntities();
		}

		/// <summary>
		/// Deletes through the static accessor, so the id need not be this instance's own.
		/// </summary>
		public void DeleteById(long id)
		{
			staticEntity.DeleteEntity(id);
		}
		#endregion
	}
	#endregion
}
