using Gtk;
using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.RsGe;
using Warehouse.Component;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using ValtaTro.Addins;

namespace ValtaTro.RsGe
{
	/// <summary>
	/// RS.GE (Revenue Service of Georgia) electronic waybills: the service user, what is declared, the
	/// transportation, the location addresses, the unit map and the waybill types, transport types and units
	/// that are loaded from the service. It is the settings page registered in /Warehouse/Presentation/Settings.
	/// </summary>
	[Extension("/Warehouse/Presentation/Settings")]
	public class RsGeSettingsPage: SettingsPage
	{
		readonly Widget pageLabel = new Gtk.Label("RS.GE");
		Entry txtUser;
		Entry txtPassword;
		Entry txtCarNumber;
		Entry txtDriverTin;
		Label lblTest;
		Button btnTest;
		CheckButton chkAutoSales;
		CheckButton chkAutoTransfers;
		CheckButton chkClose;
		ComboBoxText cmbSaleType;
		ComboBoxText cmbTransferType;
		ComboBoxText cmbTransport;
		/// <summary>
		/// Stays null until a connection test succeeds; FillTypeCombos then prefers it over the
		/// list stored in the config.
		/// </summary>
		List<KeyValuePair<int, string>> waybillTypes;
		List<KeyValuePair<int, string>> transportTypes;
		/// <summary>
		/// One entry widget per location, keyed by location Id; SaveSettings reads these back into
		/// the config.
		/// </summary>
		readonly Dictionary<long, Entry> addresses = new Dictionary<long, Entry>();
		/// <summary>
		/// Keyed by trimmed unit name with the same case-insensitive comparer as the Distinct in
		/// InitializeForm, so names that differ only by case share one row.
		/// </summary>
		readonly Dictionary<string, ComboBoxText> units
			= new Dictionary<string, ComboBoxText>(StringComparer.CurrentCultureIgnoreCase);

		public RsGeSettingsPage()
		{
			InitializeForm();
		}

		public override Widget PageLabel
		{
			get { return pageLabel; }
		}

		public override int Priority
		{
			get { return 40; }
		}

		/// <summary>
		/// Copies every widget value into RsGeConfig.Current and commits it. It returns false after
		/// logging and showing the error if the commit throws, and true otherwise. An empty
		/// password box keeps the saved password.
		/// </summary>
		public override bool SaveSettings()
		{
			var config = RsGeConfig.Current;
			string user = txtUser.Text.Trim();
			// SellerUnId is reset to 0 whenever the user name changes or a new password is typed,
			// so a stored seller id is never kept alongside different credentials.
			if (user != config.ServiceUser)
				config.SellerUnId = 0;
			config.ServiceUser = user;
			if (txtPassword.Text.Length > 0) {
				config.SetPassword(txtPassword.Text);
				config.SellerUnId = 0;
			}
			config.AutoSales = chkAutoSales.Active;
			config.AutoTransfers = chkAutoTransfers.Active;
			config.CloseWithoutTransport = chkClose.Active;
			// The second argument is used only when the combo has no active id that parses as an
			// integer.
			config.SaleWaybillType = ComboId(cmbSaleType, 3);
			config.TransferWaybillType = ComboId(cmbTransferType, 1);
			config.TransportTypeId = ComboId(cmbTransport, 0);
			config.CarNumber = txtCarNumber.Text.Trim();
			config.DriverTin = txtDriverTin.Text.Trim();
			config.SetLocationAddresses(addresses.ToDictionary(p => p.Key, p => p.Value.Text.Trim()));
			// An id of 0 here is the "Automatic" row that FillUnitCombo adds first.
			config.SetUnitMap(units.ToDictionary(p => p.Key, p => ComboId(p.Value, 0)));
			try {
				config.CommitChanges();
			} catch (Exception ex) {
				ErrorHandling.LogException(ex, ErrorSeverity.Error);
				MessageError.ShowDialog(ex.Message, ErrorSeverity.Warning);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Builds the page top to bottom in one vertical box. The combos must exist before
		/// FillTypeCombos runs, because it reads their current selection.
		/// </summary>
		void InitializeForm()
		{
			RsGeConfig config = RsGeConfig.Current;
			var vbox = new Box(Orientation.Vertical, 8) {
				MarginStart = 12, MarginEnd = 12, MarginTop = 12, MarginBottom = 12
			};
			{
				var hint = new Label(Translator.GetString("Electronic waybills of the Revenue Service of Georgia. Sales to a customer with a tax number and transfers between locations are declared in the background; a sale never waits for RS.GE.")) {
					Xalign = 0f, Wrap = true
				};
				hint.AddCssClass("axis-muted");
				vbox.Append(hint);
			}

			AppendHeading(vbox, Translator.GetString("Service user"));
			var g = NewGrid();
			AddField(g, 0, Translator.GetString("User:"), txtUser = new Entry {
				Name = "txtRsGeUser",
				Text = config.ServiceUser
			});
			AddField(g, 1, Translator.GetString("Password:"), txtPassword = new Entry {
				Name = "txtRsGePassword",
				Visibility = false,
				PlaceholderText = config.HasCredentials() ? Translator.GetString("(saved; leave empty to keep it)") : string.Empty
			});
			vbox.Append(g);
			{
				var hbox = new Box(Orientation.Horizontal, 8);
				hbox.Append(btnTest = new Button { Label = Translator.GetString("Test the connection"), Name = "btnRsGeTest" });
				btnTest.TooltipText = Translator.GetString("Checks the service user and loads the waybill types, transport types and units of RS.GE");
				btnTest.Clicked += OnTest;
				hbox.Append(lblTest = new Label { Xalign = 0f, Wrap = true, Hexpand = true });
				vbox.Append(hbox);
				var l = new Label(Translator.GetString(@"The service user is created in the RS.GE portal (eservices.rs.ge) under the waybills section; it is not the company's own login.")) {
					Xalign = 0f, Wrap = true
				};
				l.AddCssClass("axis-muted");
				vbox.Append(l);
			}

			AppendHeading(vbox, Translator.GetString("What is declared"));
			vbox.Append(chkAutoSales = new CheckButton {
				Name = "chkRsGeAutoSales",
				Active = config.AutoSales,
				Label = Translator.GetString("Tick \"Send to RS.GE\" in the payment window when the customer has a tax number (UIC field)")
			});
			vbox.Append(chkAutoTransfers = new CheckButton {
				Name = "chkRsGeAutoTransfers",
				Active = config.AutoTransfers,
				Label = Translator.GetString("Open the RS.GE waybill form after saving a transfer between locations")
			});
			{
				var l = new Label(Translator.GetString(@"Every waybill goes through a form with the addresses, transport, vehicle and driver. Any sale or transfer can also be sent later from Edit > Print again > Export > Export to RS.GE, or with the RS.GE button of its document list. Voiding or editing a document cancels or replaces its waybill.")) {
					Xalign = 0f, Wrap = true
				};
				l.AddCssClass("axis-muted");
				vbox.Append(l);
			}
			g = NewGrid();
			AddField(g, 0, Translator.GetString("Waybill type of sales:"), cmbSaleType = new ComboBoxText { Name = "cmbRsGeSaleType" });
			AddField(g, 1, Translator.GetString("Waybill type of transfers:"), cmbTransferType = new ComboBoxText { Name = "cmbRsGeTransferType" });
			vbox.Append(g);
			vbox.Append(chkClose = new CheckButton {
				Name = "chkRsGeClose",
				Active = config.CloseWithoutTransport,
				Label = Translator.GetString("Close waybills without transportation as soon as they are activated (goods handed over at the counter)")
			});

			AppendHeading(vbox, Translator.GetString("Transportation proposed in the waybill form"));
			g = NewGrid();
			AddField(g, 0, Translator.GetString("Transport type:"), cmbTransport = new ComboBoxText { Name = "cmbRsGeTransport" });
			AddField(g, 1, Translator.GetString("Vehicle number:"), txtCarNumber = new Entry { Name = "txtRsGeCarNumber", Text = config.CarNumber });
			AddField(g, 2, Translator.GetString("Driver's personal number:"), txtDriverTin = new Entry { Name = "txtRsGeDriverTin", Text = config.DriverTin });
			vbox.Append(g);
			// The combos are still empty at this point, so ComboId falls back to the values saved
			// in the config.
			FillTypeCombos(config);

			AppendHeading(vbox, Translator.GetString("Location addresses"));
			{
				var l = new Label(Translator.GetString("The address where the goods leave from. Empty: the address of the company.")) {
					Xalign = 0f, Wrap = true
				};
				l.AddCssClass("axis-muted");
				vbox.Append(l);
			}
			g = NewGrid();
			var stored = config.GetLocationAddresses();
			int row = 0;
			// Each location gets one row, prefilled with its stored address or left empty.
			foreach (Location loc in Location.GetAll()) {
				string address;
				var entry = new Entry { Text = stored.TryGetValue(loc.Id, out address) ? address : string.Empty };
				addresses[loc.Id] = entry;
				AddField(g, row++, loc.Name + ":", entry);
			}
			vbox.Append(g);

			AppendHeading(vbox, Translator.GetString("Units of measure"));
			{
				var l = new Label(Translator.GetString(@"The RS.GE unit of each unit of measure. Automatic: the RS.GE unit with the same name, otherwise ""other"" with the name as text.")) {
					Xalign = 0f, Wrap = true
				};
				l.AddCssClass("axis-muted");
				vbox.Append(l);
			}
			g = NewGrid();
			row = 0;
			var map = config.GetUnitMap();
			// Unit names are trimmed, blanks dropped and duplicates merged case-insensitively; for
			// example "kg" and "KG " produce a single row.
			var names = MesUnit.GetAll().Select(u => u.Name?.Trim())
				.Where(n => !string.IsNullOrEmpty(n)).Distinct(StringComparer.CurrentCultureIgnoreCase);
			foreach (string name in names) {
				var combo = new ComboBoxText();
				units[name] = combo;
				int selected;
				// Units without a saved mapping start at 0, the "Automatic" row.
				FillUnitCombo(combo, config.GetServiceUnits(), map.TryGetValue(name, out selected) ? selected : 0);
				AddField(g, row++, name + ":", combo);
			}
			vbox.Append(g);

			var scroller = new ScrolledWindow { Child = vbox, HscrollbarPolicy = Gtk.PolicyType.Never, Vexpand = true };
			Add(scroller);
			scroller.ShowAll();
		}
		
		/// <summary>
		/// Tests the typed credentials against RS.GE without blocking the UI. The four service
		/// calls run in sequence on a thread pool task, while every widget and config change is
		/// passed to PresentationDomain.Invoke. The button is disabled until the task reports back.
		/// </summary>
		void OnTest(object sender, EventArgs e)
		{
			RsGeConfig config = RsGeConfig.Current;
			string user = txtUser.Text.Trim();
			// An empty password box means the test uses the saved password.
			string password = txtPassword.Text.Length > 0 ? txtPassword.Text : config.GetPassword();
			if (user.Length == 0 || password.Length == 0) {
				lblTest.SetText(Translator.GetString("Enter the user and the password."));
				return;
			}
			btnTest.Sensitive = false;
			lblTest.SetText(Translator.GetString("Connecting..."));
			RsGeClient client = new RsGeClient(user, password);
			// If any of the awaited calls throws, the calls after it are skipped and nothing from
			// this run is stored.
			System.Threading.Tasks.Task.Run(async () => {
				string message;
				try {
					var account = await client.CheckServiceUserAsync();
					var types = await client.GetWaybillTypesAsync();
					var transports = await client.GetTransportTypesAsync();
					var serviceUnits = await client.GetWaybillUnitsAsync();
					// The fetched lists are saved to the config and committed. They are also kept
					// in fields so that later refills prefer them over the stored ones.
					PresentationDomain.Invoke(() => {
						// The id is stored only when it belongs to the saved user and password, so
						// the config never pairs it with another login.
						if (user == config.ServiceUser && password == config.GetPassword())
							config.SellerUnId = account.Item1;
						config.SetServiceUnits(serviceUnits);
						config.SetWaybillTypes(types);
						config.SetTransportTypes(transports);
						config.CommitChanges();
						waybillTypes = types;
						transportTypes = transports;
						FillTypeCombos(config);
						// Each unit combo is rebuilt from the new service units, keeping whatever
						// the user currently has selected.
						foreach (var pair in units)
							FillUnitCombo(pair.Value, serviceUnits, ComboId(pair.Value, 0));
					});
					message = string.Format(Translator.GetString("Connected. Taxpayer ID in RS.GE: {0}."), account.Item1);
				} catch (Exception ex) {
					message = ex.Message;
					// RsGeException messages are only shown in the label, while any other
					// exception is also logged.
					if (!(ex is RsGeException))
						ErrorHandling.LogException(ex, ErrorSeverity.Error);
				}
				// Runs after both success and failure, so the button is always enabled again.
				PresentationDomain.Invoke(() => {
					btnTest.Sensitive = true;
					lblTest.SetText(message);
				});
			});
		}

		/// <summary>
		/// Rebuilds the three type combos. ComboId(combo, configValue) keeps the user's unsaved
		/// selection when the combo already has one and otherwise uses the saved setting. Only the
		/// transport combo gets a "Not set" row with id 0; the two waybill-type combos have no
		/// empty row.
		/// </summary>
		void FillTypeCombos(RsGeConfig config)
		{
			List<KeyValuePair<int, string>> types = waybillTypes ?? config.GetWaybillTypes();
			FillCombo(cmbSaleType, types, ComboId(cmbSaleType, config.SaleWaybillType), null);
			FillCombo(cmbTransferType, types, ComboId(cmbTransferType, config.TransferWaybillType), null);
			FillCombo(cmbTransport, transportTypes ?? config.GetTransportTypes(), ComboId(cmbTransport, config.TransportTypeId),
				Translator.GetString("Not set"));
		}

		/// <summary>
		/// Unit combos always start with an "Automatic" row whose id is 0.
		/// </summary>
		static void FillUnitCombo(ComboBoxText combo, List<KeyValuePair<int, string>> serviceUnits, int selected)
		{
			FillCombo(combo, serviceUnits, selected, Translator.GetString("Automatic"));
		}

		/// <summary>
		/// Clears the combo, optionally adds an id "0" row with emptyText, then adds each item as
		/// "id - name" and selects the requested id. If no row has that id, the first row is
		/// chosen.
		/// </summary>
		static void FillCombo(ComboBoxText combo, List<KeyValuePair<int, string>> items, int selected, string emptyText)
		{
			combo.RemoveAll();
			if (emptyText != null)
				combo.Append("0", emptyText);
			foreach (KeyValuePair<int, string> item in items)
				combo.Append(item.Key.ToString(), item.Key + " - " + item.Value);
			// Example: selected 7 with item keys 1 and 2 adds a bare "7" row, so the saved choice
			// is still shown and saved.
			if (selected > 0 && items.All(i => i.Key != selected))
				combo.Append(selected.ToString(), selected.ToString()); // saved id the service no longer reports
			combo.ActiveId = selected.ToString();
			// Example: selected 0 without emptyText leaves ActiveId "0" with no matching row, so
			// the first item is selected.
			if (combo.Active < 0)
				combo.Active = 0;
		}

		/// <summary>
		/// Returns the active row's id as an integer. It uses the fallback when the combo is null
		/// or when ActiveId is missing or not numeric; for example, ActiveId "12" gives 12.
		/// </summary>
		static int ComboId(ComboBoxText combo, int fallback)
		{
			int id;
			return int.TryParse(combo?.ActiveId, out id) ? id : fallback;
		}

		static Grid NewGrid()
		{
			return new Grid { RowSpacing = 6, ColumnSpacing = 8 };
		}

		/// <summary>
		/// Adds a separator followed by a bold caption. The text is escaped so that characters such
		/// as &amp; or &lt; in a translation cannot break the Pango markup.
		/// </summary>
		static void AppendHeading(Box vbox, string text)
		{
			var sep = new Separator(Orientation.Horizontal);
			sep.MarginTop = 8;
			sep.MarginBottom = 4;
			vbox.Append(sep);
			vbox.Append(new Label { Xalign = 0f, UseMarkup = true, Markup = "<b>" + GLib.Markup.EscapeText(text) + "</b>" });
		}

		/// <summary>
		/// Places the caption in column 0 and the field in column 1 of the given row. The field is
		/// set to expand horizontally.
		/// </summary>
		static void AddField(Grid grid, int row, string caption, Widget field)
		{
			grid.Attach(new Label(caption) { Xalign = 0f }, 0, row, 1, 1);
			field.Hexpand = true;
			grid.Attach(field, 1, row, 1, 1);
		}
	}
}
