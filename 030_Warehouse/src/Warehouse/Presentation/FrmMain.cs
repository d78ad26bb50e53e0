using System;
using System.Linq;
using System.Text;
using Gtk;
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Component.WorkBook;
using Warehouse.Data;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.OS;
using Warehouse.Presentation.SetupAssistant;

namespace Warehouse.Presentation
{
	/// <summary>
	/// The main window: the main menu, which the menu add-ins fill, the work book of open pages and
	/// the status bar with the user, the start-up messages and the status widget add-ins.
	/// </summary>
	public partial class FrmMain
	{
		public const string MenuPath = "/Warehouse/Presentation/Menu";
		public const string StartupPath = "/Warehouse/Presentation/StartUp";
		public const string StatusWidgetPath = "/Warehouse/Presentation/StatusWidget";
		public const string StartupPagePath = "/Warehouse/Presentation/WorkBook";
		public const string PurposePath = "/Warehouse/Presentation/SetupAssistant/Purpose";

		/// <summary>A barcode scanner types its keys at most this far apart; people type slower.</summary>
		private const double ScannerKeyInterval = 50;
		private const int MinBarcodeLength = 4;

		private readonly Label lblUser = new Label { Xalign = 0 };
		private readonly Label lblStatus = new Label { Xalign = 0, Hexpand = true };
		private readonly Box hboStatus = new Box (Orientation.Horizontal, 12) { MarginStart = 6, MarginEnd = 6, MarginTop = 3, MarginBottom = 3 };
		private readonly StringBuilder scanned = new StringBuilder ();
		private IStatusWidget [] statusWidgets = Array.Empty<IStatusWidget> ();
		private DateTime lastKey;

		public FrmMain (string accentColor)
		{
			Window = new Window { Title = DataHelper.ProductName, DefaultWidth = 1024, DefaultHeight = 700 };
			Window.CloseRequest += (o, args) => {
				args.RetVal = true;
				PresentationDomain.Quit ();
			};
			Window.KeyPressEvent += OnKeyPress;

			MainMenu = new MenuItemCollection (new Box (Orientation.Horizontal, 0));
			MainMenu.Box.AddCssClass ("main-menu");
			WorkBook = new WorkBook { Vexpand = true };
			hboStatus.Append (lblUser);
			hboStatus.Append (lblStatus);
			BusinessDomain.PriceRuleMessage += (o, e) => PresentationDomain.Invoke (() => ShowNotification (e.Message));

			Box vbox = new Box (Orientation.Vertical, 0);
			vbox.Append (MainMenu.Box);
			vbox.Append (WorkBook);
			vbox.Append (hboStatus);
			Window.Child = vbox;

			CssProvider accent = new CssProvider ();
			accent.LoadFromData ($".main-menu {{ background-color: {accentColor}; }} .main-menu > button {{ color: white; }}");
			StyleContext.AddProviderForDisplay (Gdk.Display.Default, accent, 600);
		}

		public Window Window { get; }

		public MenuItemCollection MainMenu { get; }

		public WorkBook WorkBook { get; }

		/// <summary>Asks for a user and password until they match or the user gives up.</summary>
		public bool Login ()
		{
			using (LoginDialog dialog = new LoginDialog ())
				return dialog.Run () == ResponseType.Ok;
		}

		/// <summary>
		/// Fills the menu and the status bar, shows the window, starts the start-up launchers and
		/// opens the start page.
		/// </summary>
		public void Show ()
		{
			CreateMenu ();
			foreach (IMenuLauncher launcher in AddinManager.GetExtensionObjects<IMenuLauncher> (MenuPath))
				Try (() => launcher.Initialize (this));
			RefreshRestrictions ();

			lblUser.SetText (BusinessDomain.LoggedUser.Name);
			statusWidgets = AddinManager.GetExtensionObjects<IStatusWidget> (StatusWidgetPath).OrderBy (w => w.Order).ToArray ();
			foreach (IStatusWidget widget in statusWidgets)
				Try (() => hboStatus.Append (widget.Widget));
			RefreshStatusWidgets ();

			Window.Present ();
			foreach (IStartupLauncher launcher in AddinManager.GetExtensionObjects<IStartupLauncher> (StartupPath))
				Try (() => launcher.Launch (message => PresentationDomain.Invoke (() => lblStatus.SetText (message))));
			if (string.IsNullOrEmpty (BusinessDomain.AppConfiguration.StartupPageClass))
				ChoosePurpose ();
			InitializeStartupPage ();
		}

		private void CreateMenu ()
		{
			OSIntegration os = PresentationDomain.OSIntegration;
			MenuItemBase exit = os.CreateMenuItem ("mnuFileExit", () => Translator.GetString ("Exit"));
			exit.Activated += (o, e) => PresentationDomain.Quit ();
			MenuItemBase settings = os.CreateMenuItem ("mnuToolsSettings", () => Translator.GetString ("Settings..."));
			settings.Activated += (o, e) => {
				using (SettingsDialog dialog = new SettingsDialog ())
					if (dialog.Run () == ResponseType.Ok)
						RefreshStatusWidgets ();
			};
			MenuItemBase devices = os.CreateMenuItem ("mnuEditDevices", () => Translator.GetString ("Devices..."));
			devices.Activated += (o, e) => {
				using (ChooseEditDevice dialog = new ChooseEditDevice ())
					dialog.Run ();
			};
			MenuItemBase documentation = os.CreateMenuItem ("mnuHelpDocumentation", () => Translator.GetString ("Documentation"));
			documentation.Activated += (o, e) => FormHelper.ShowWindowHelp (nameof (FrmMain));

			// "menuExit" and "MenuReports": the places 026's tools and close-operations date go after.
			MainMenu.Add (os.CreateMenuItem ("mnuFile", () => Translator.GetString ("File"), os.CreateSeparator ("menuExit"), exit));
			// The documents' menus: the parts put their items after these places (lines that do nothing).
			MainMenu.Add (os.CreateMenuItem ("mnuOperations", () => Translator.GetString ("Operations"),
				os.CreateSeparator (BusinessDomain.MnuOperSales), os.CreateSeparator (BusinessDomain.MnuOperDeliveries),
				os.CreateSeparator (BusinessDomain.MnuOperTransfer), os.CreateSeparator (BusinessDomain.MnuOperWaste),
				os.CreateSeparator ("mnuOperRestaurant")));
			MainMenu.Add (os.CreateMenuItem ("mnuEdit", () => Translator.GetString ("Edit"),
				os.CreateSeparator ("mnuEditDocsDeliveries"), os.CreateSeparator ("mnuEditDocsTransfer"), os.CreateSeparator ("mnuEditReprintDeliveries"),
				os.CreateSeparator ("mnuEditReprintWaste"), os.CreateSeparator ("mnuEditAdminFReports")));
			MainMenu.Add (os.CreateMenuItem ("mnuReports", () => Translator.GetString ("Reports"),
				os.CreateSeparator ("mnuRepPayments"), os.CreateSeparator ("mnuRepDeliveries"), os.CreateSeparator ("mnuRepWaste"),
				os.CreateSeparator ("MenuReports"), os.CreateSeparator ("mnuRepLast")));
			MainMenu.Add (os.CreateMenuItem ("mnuTools", () => Translator.GetString ("Tools"), settings, devices));
			MainMenu.Add (os.CreateMenuItem ("mnuHelp", () => Translator.GetString ("Help"), documentation));
		}

		/// <summary>Hides the menu items the logged user is restricted from.</summary>
		/// <summary>Shows the menu by the restrictions; when asked, reads the stored restrictions again first.</summary>
		public void RefreshRestrictions (bool reloadTree = false)
		{
			if (reloadTree)
				BusinessDomain.RestrictionTree.ReloadRestrictions ();
			MainMenu.ReloadRestrictions ();
		}

		/// <summary>Opens the page of a new document of the type, from its operation editor.</summary>
		private void CreateOperationForm (OperationType type)
		{
			WbpOperationBase page = WbpOperationFactory.Create (type);
			if (page != null)
				AddNewPage (page);
		}

		public void CreateComplexProductionForm () => CreateOperationForm (OperationType.ComplexProducing);

		public void CreateStockTakingForm () => CreateOperationForm (OperationType.AdminRevision);

		public void CreateTradeScreenForm () => CreateOperationForm (OperationType.Sale);

		/// <summary>Sets the title again and, when asked, refreshes the status widgets.</summary>
		public void RefreshTitleAndStatusBar (bool refreshStatusWidgets)
		{
			Window.Title = DataHelper.ProductName;
			if (refreshStatusWidgets)
				RefreshStatusWidgets ();
		}

		private void RefreshStatusWidgets ()
		{
			foreach (IStatusWidget widget in statusWidgets)
				Try (widget.Refresh);
		}

		public void AddNewPage (WbpBase page)
		{
			try {
				WorkBook.AddPage (page, true);
			} catch (WorkPageAddException ex) {
				MessageError.ShowDialog (ex.Message, ErrorSeverity.Warning);
			}
		}

		/// <summary>Opens the start page of the configuration (what the program is for is asked at start only).</summary>
		public void InitializeStartupPage ()
		{
			StartupPage start = AddinManager.GetExtensionObjects<StartupPage> (StartupPagePath)
				.FirstOrDefault (p => p.PageType.FullName == BusinessDomain.AppConfiguration.StartupPageClass);
			if (start != null && !Enumerable.Range (0, WorkBook.PagesCount).Any (i => WorkBook.GetPageAt (i).GetType () == start.PageType))
				AddNewPage ((WbpBase) Activator.CreateInstance (start.PageType));
		}

		private static void ChoosePurpose ()
		{
			PurposeBase [] purposes = AddinManager.GetExtensionObjects<PurposeBase> (PurposePath).OrderBy (p => p.Ordinal).ToArray ();
			if (purposes.Length == 0)
				return;
			using (PurposeDialog dialog = new PurposeDialog (purposes))
				if (dialog.Run () == ResponseType.Ok) {
					dialog.Selected.Select ();
					BusinessDomain.AppConfiguration.Save ();
				}
		}

		/// <summary>Runs an add-in's part; an add-in that fails leaves the window working.</summary>
		private static void Try (Action action)
		{
			try {
				action ();
			} catch (Exception ex) {
				ErrorHandling.LogException (ex);
			}
		}

		/// <summary>Keys typed faster than a person types, ending in Enter, are a scanned barcode.</summary>
		private void OnKeyPress (object o, KeyPressEventArgs args)
		{
			(WorkBook.CurrentPage as WbpBase)?.OnOuterKeyPressed (args);
			if (RunKeyShortcut (args.Event))
				return;
			DateTime now = DateTime.Now;
			if ((now - lastKey).TotalMilliseconds > ScannerKeyInterval)
				scanned.Clear ();
			lastKey = now;
			uint key = args.Event.KeyValue;
			if (key == (uint) Gdk.Key.Return || key == (uint) Gdk.Key.KP_Enter) {
				if (scanned.Length >= MinBarcodeLength)
					PresentationDomain.OnBarcodeRecognized (scanned.ToString ());
				scanned.Clear ();
			} else if (key >= 0x20 && key <= 0x7e) {
				// The printable ASCII key values are the characters' codes.
				scanned.Append ((char) key);
			}
		}
	}
}
