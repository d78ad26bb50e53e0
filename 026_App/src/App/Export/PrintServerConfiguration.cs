/*
 * Provides the print-server settings dialog, its menu entry and license check, a status-bar widget
 * that drives background polling, and a licensed menu item with a shortcut for the export/import
 * dialog. The menu launcher runs the dialog, which writes choices into the shared
 * PrintServerConfig instance, and then saves the configuration. The status widget's Refresh queues
 * a pooled job that repeatedly reads internal log entries for the configured address. It hands
 * each entry to ReceiptCommands by a two-character code and deletes entries that succeed. When
 * that job finishes, Refresh runs again, so polling restarts while the server stays enabled.
 */
using System;
using System.Collections.Generic;
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Licensing;
using Warehouse.Component;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using System.Reflection;
using Warehouse.Data;
using System.Linq;
using Warehouse.Data.ThreadPool;
using System.Threading;
using Gtk;
using Warehouse.Presentation.OS;
using Warehouse.Presentation.Widgets;
using Gdk;
using App.Text;

namespace App.Export
{
	public class PrintServerDialog : DialogBase
	{
		[Builder.Object] protected Gtk.Dialog dlgPrintServer;
		[Builder.Object] protected Gtk.Button btnOK;
		[Builder.Object] protected Gtk.Button btnCancel;
		[Builder.Object] protected Gtk.Box vboxMain;

		private readonly Box mainContent = new Box(Orientation.Vertical, 2);
		private readonly Box hboxLogicalAddrs = new Box(Orientation.Horizontal, 2);
		private readonly Box hboxScanInterval = new Box(Orientation.Horizontal, 2);
		private Label lblLogicalAddr = new Label(Translator.GetString(StringTable.GetString56()));
		private Label lblScanInterval = new Label(Translator.GetString(StringTable.GetString57()));
		/// <summary>
		/// Range 1 to 9 with step 1: the logical addresses the poller can read.
		/// </summary>
		private SpinButton spnLogicalAddr = new SpinButton(1, 9, 1);
		/// <summary>
		/// Created in InitializeForm because its six entries are built there.
		/// </summary>
		private ComboBox cmbScanInterval;
		public CheckButton chkEnable;

		public PrintServerDialog()
		{
			// Loading the layout binds the Builder.Object fields, and the button image calls below
			// need it to have run first.
			ComponentHelper.LoadGlade(this, Assembly.GetExecutingAssembly(), StringTable.GetString58(), StringTable.GetString59());
			btnOK.SetChildImage(FormHelper.LoadImage(StringTable.GetString60(), 24, 24));
			btnCancel.SetChildImage(FormHelper.LoadImage(StringTable.GetString61(), 24, 24));
			Initialize();
		}

		public override Gtk.Dialog DialogControl
		{
			get { return dlgPrintServer; }
		}

		protected override void InitializeForm()
		{
			// Entries 0 to 5 stand for 2, 3, 5, 10, 15 and 30 seconds. This index order must match
			// both switch statements that convert between index and seconds.
			string[] scanIntervals = new string[6];
			scanIntervals[0] = Translator.GetString("{0}{1}".FormatString(2, StringTable.GetString62()));
			scanIntervals[1] = Translator.GetString("{0}{1}".FormatString(3, StringTable.GetString62()));
			scanIntervals[2] = Translator.GetString("{0}{1}".FormatString(5, StringTable.GetString62()));
			scanIntervals[3] = Translator.GetString("{0}{1}".FormatString(10, StringTable.GetString62()));
			scanIntervals[4] = Translator.GetString("{0}{1}".FormatString(15, StringTable.GetString62()));
			scanIntervals[5] = Translator.GetString("{0}{1}".FormatString(30, StringTable.GetString62()));
			cmbScanInterval = new ComboBox(scanIntervals);

			chkEnable = new CheckButton(Translator.GetString(StringTable.GetString63()))
			{
				Active = PrintServerConfig.GetInstance().PrintServerEnabled
			};
			lblLogicalAddr.Xalign = 0.1f;
			lblLogicalAddr.Yalign = 0.5f;
			spnLogicalAddr.Value = PrintServerConfig.GetInstance().PrintServerLogicalAddress;
			BoxPacking.PackStartClassic(hboxLogicalAddrs, lblLogicalAddr, false, false, 2);
			BoxPacking.PackEndClassic(hboxLogicalAddrs, spnLogicalAddr, false, false, 2);

			// Maps the stored interval to a combo index; for example, 10 selects index 3. A value
			// outside the six choices matches no case and leaves nothing selected.
			switch (PrintServerConfig.GetInstance().PrintServerPollInterval)
			{
				case 2:
					cmbScanInterval.Active = 0;
					break;
				case 3:
					cmbScanInterval.Active = 1;
					break;
				case 5:
					cmbScanInterval.Active = 2;
					break;
				case 10:
					cmbScanInterval.Active = 3;
					break;
				case 15:
					cmbScanInterval.Active = 4;
					break;
				case 30:
					cmbScanInterval.Active = 5;
					break;
			}
			lblScanInterval.Xalign = 0.1f;
			lblScanInterval.Yalign = 0.5f;
			BoxPacking.PackStartClassic(hboxScanInterval, lblScanInterval, false, false, 2);
			BoxPacking.PackEndClassic(hboxScanInterval, cmbScanInterval, false, false, 2);

			BoxPacking.PackStartClassic(mainContent, chkEnable, true, false, 2);
			BoxPacking.PackStartClassic(mainContent, hboxLogicalAddrs, true, false, 2);
			BoxPacking.PackStartClassic(mainContent, hboxScanInterval, true, false, 2);

			BoxPacking.PackStartClassic(vboxMain, mainContent, true, false, 0);
			vboxMain.ShowAll();
			base.InitializeForm();
			InitializeFormStrings();
		}

		protected override void InitializeFormStrings()
		{
			dlgPrintServer.Title = Translator.GetString(StringTable.GetString64());
			btnOK.SetChildLabelText(Translator.GetString(StringTable.GetString65()));
			btnCancel.SetChildLabelText(Translator.GetString(StringTable.GetString66()));
		}

		protected void btnOK_Clicked(object o, EventArgs args)
		{
			// The license is checked before anything is written. A missing license leaves the
			// configuration untouched and answers with ResponseType.None instead of Ok.
			PrintServerLicense consumer = new PrintServerLicense();
			if (consumer.Status == LicenseConsumerStatus.MissingLicense)
			{
				MessageError.ShowDialog(Translator.GetString(StringTable.GetString67()), ErrorSeverity.Error, messageButtons: MessageButtons.Ok);
				dlgPrintServer.Respond(ResponseType.None);
				return;
			}
			// Reverses the mapping in InitializeForm; for example, index 4 stores 15. With no
			// entry selected, no case runs and the old interval is kept.
			switch (cmbScanInterval.Active)
			{
				case 0:
					PrintServerConfig.GetInstance().PrintServerPollInterval = 2;
					break;
				case 1:
					PrintServerConfig.GetInstance().PrintServerPollInterval = 3;
					break;
				case 2:
					PrintServerConfig.GetInstance().PrintServerPollInterval = 5;
					break;
				case 3:
					PrintServerConfig.GetInstance().PrintServerPollInterval = 10;
					break;
				case 4:
					PrintServerConfig.GetInstance().PrintServerPollInterval = 15;
					break;
				case 5:
					PrintServerConfig.GetInstance().PrintServerPollInterval = 30;
					break;
			}
			// Values go straight into the shared instance. They are persisted only by the Save
			// call that OpenSettingsDialog makes after Run returns.
			PrintServerConfig.GetInstance().PrintServerEnabled = chkEnable.Active;
			PrintServerConfig.GetInstance().PrintServerLogicalAddress = spnLogicalAddr.ValueAsInt;
			dlgPrintServer.Respond(ResponseType.Ok);
		}

		protected void btnCancel_Clicked(object o, EventArgs args)
		{
			dlgPrintServer.Respond(ResponseType.Cancel);
		}
	}

	[Extension("/Warehouse/Business/LicenseConsumer")]
	public partial class PrintServerLicense : ILicenseConsumer
	{
		protected License lincense;

		public string Name
		{
			get { return StringTable.GetString68(); }
		}

		public string Description
		{
			get { return Translator.GetString(StringTable.GetString69()); }
		}

		public string ChallengeCode
		{
			get { return null; }
		}

		public bool CareAboutCashReceiptPrinter
		{
			get { return true; }
		}
	}

	[Extension("/Warehouse/Presentation/Menu")]
	public class PrintServerMenuLauncher : IMenuLauncher
	{
		/// <summary>
		/// Adds the menu item only if FindMenuItem finds none. The menu item and a matching
		/// restriction node are inserted after the same key, so the menu and the access tree stay
		/// aligned.
		/// </summary>
		public void Initialize(FrmMain mainForm)
		{
			if (mainForm != null)
			{
				MenuItemBase menu = mainForm.MainMenu.FindMenuItem(StringTable.GetString70(), true);
				if (menu == null)
				{
					menu = PresentationDomain.OSIntegration.CreateMenuItem(StringTable.GetString70(), GetMenuLabel);
					menu.SetImage(StringTable.GetString71());
					// The handler captures mainForm so that window's title and status bar can be
					// refreshed after the dialog closes.
					menu.Activated += (sender, args) => PrintServerMenuLauncher.OpenSettingsDialog(mainForm);
					mainForm.MainMenu.InsertAfter(StringTable.GetString72(), menu, false);

					RestrictionNode node = new RestrictionNode(StringTable.GetString70(), GetMenuLabel)
						.RestrictByDefaultFor(default(UserAccessLevel));
					node.SetRestriction(default(UserAccessLevel), StringTable.GetString70(), UserRestrictionState.ReadWriteModify);
					BusinessDomain.RestrictionTree.InsertAfter(StringTable.GetString72(), node);
				}
			}
		}

		/// <summary>
		/// Save runs after the dialog closes, whatever the response. On Cancel or a missing license
		/// the dialog has written nothing, so the stored values are unchanged.
		/// </summary>
		public static void OpenSettingsDialog(FrmMain aMainForm)
		{
			PrintServerDialog printerConfiguration = new PrintServerDialog();
			printerConfiguration.Run();
			aMainForm.RefreshTitleAndStatusBar(true);
			BusinessDomain.AppConfiguration.Save(false);
		}

		internal static string GetMenuLabel()
		{
			return Translator.GetString(StringTable.GetString73());
		}
	}

	[Extension("/Warehouse/Presentation/StatusWidget")]
	public class PrintServerStatusWidget : IStatusWidget
	{
		public Box hboxStatus;
		protected JobWrapper job;

		public int Order
		{
			get { return 0; }
		}

		public Widget Widget
		{
			get
			{
				// Each read of Widget builds a new box and replaces hboxStatus, so Refresh acts on
				// the box handed out last. hboxStatus stays null until Widget is first read, so
				// Refresh must not run before that.
				BuildWidget();
				return hboxStatus;
			}
		}

		protected void BuildWidget()
		{
			hboxStatus = new Box(Orientation.Horizontal, 0);
			BoxPacking.PackStartClassic(hboxStatus, FormHelper.LoadImage(StringTable.GetString71(), 16, 16), true, true, 2);
			hboxStatus.TooltipText = Translator.GetString(StringTable.GetString74());
			// Hidden at build time when the server is disabled; Refresh shows or hides it later.
			if(!PrintServerConfig.GetInstance().PrintServerEnabled)
				hboxStatus.Hide();
		}

		public void Refresh()
		{
			if (PrintServerConfig.GetInstance().PrintServerEnabled)
			{
				// Keeps to one polling job at a time: a new one is queued only when none exists or
				// the last has finished.
				if (job == null || job.IsFinished)
				{
					job = new JobWrapper(PollLogEntries, new object[] { TransactionContext.Current });
					DataHelper.ModelThreadPool.EnqueueJob(job);
					// Finishing calls Refresh again. That restarts polling while the setting is
					// still enabled, or hides the icon once it is off.
					job.Finished += (object sender, WorkFinishedEventArgs e) => Refresh();
				}
				hboxStatus.ShowAll();
			}
			else
				hboxStatus.Hide();
		}

		protected void PollLogEntries(object data)
		{
			// Read once per job, so a changed address takes effect only when a new job starts
			// after the loop ends.
			int logicalAddress = PrintServerConfig.GetInstance().PrintServerLogicalAddress;
			do
			{
				// The section name is a fixed prefix plus the address, so address 2 reads only the
				// section ending in 2.
				string receiptSection = "{0}{1}".FormatString(StringTable.GetString75(), logicalAddress);
				// ToArray takes a snapshot, so entries can be deleted while the loop runs.
				foreach (InternalLogEntry entry in InternalLogEntry.GetAll(receiptSection).ToArray())
				{
					// Removes the text from StringTable.GetString76, then splits the rest on the
					// 0x01 character into fields. Field 0 carries the command code.
					List<string> receipt = entry.Message.Replace(StringTable.GetString76(), string.Empty).Split('\x01').ToList();
					bool ok;
					// Two characters from position 21 of field 0 select the handler, so that field
					// must be at least 23 characters long.
					string command = receipt[0].Substring(21, 2);
					// The non-fiscal handler gets the raw message split on a different set of
					// characters, not the stripped fields. Any other code is treated as a sale
					// order.
					if (command == StringTable.GetString77())
						ok = ReceiptCommands.PrintCashReceiptForSale(receipt);
					else if (command == StringTable.GetString78())
						ok = ReceiptCommands.PrintCustomerOrderReceipt(receipt);
					else if (command == StringTable.GetString79())
						ok = ReceiptCommands.PrintNonFiscalReceipt(entry.Message.Split(StringTable.GetString80().ToCharArray()).ToList());
					else
						ok = ReceiptCommands.SubmitSaleOrder(receipt);
					// Failed entries stay in the log and are retried on the next pass. The
					// customer-order and non-fiscal handlers always report success, so their
					// entries are always removed.
					if (ok)
						InternalLogEntry.Delete(entry.Id);
				}
				// The interval is re-read each pass; for example, 5 sleeps 5000 ms. The do-while
				// runs a full pass before checking whether polling is still enabled.
				Thread.Sleep(PrintServerConfig.GetInstance().PrintServerPollInterval * 1000);
			} while (PrintServerConfig.GetInstance().PrintServerEnabled);
		}
	}

	[Extension("/Warehouse/Presentation/Menu")]
	public class LicensedMenuLauncher : IMenuLauncher
	{
		public void Initialize(FrmMain mainForm)
		{
			if (mainForm == null)
				return;

			string image = StringTable.GetString81();
			MenuItemBase menu = mainForm.MainMenu.FindMenuItem(StringTable.GetString82(), true);
			if (menu == null)
			{
				menu = PresentationDomain.OSIntegration.CreateMenuItem(StringTable.GetString82(), GetLicensedMenuLabel);
				menu.SetImage(image);
				menu.Activated += (sender, args) => LicensedMenuLauncher.OpenLicensedDialog(mainForm);
				mainForm.MainMenu.InsertAfter(StringTable.GetString34(), menu, false);

				RestrictionNode node = new RestrictionNode(StringTable.GetString82(), GetLicensedMenuLabel)
					.RestrictByDefaultFor(default(UserAccessLevel));
				node.SetRestriction(default(UserAccessLevel), StringTable.GetString82(), UserRestrictionState.ReadWriteModify);
				BusinessDomain.RestrictionTree.InsertAfter(StringTable.GetString34(), node);
			}
		}

		public static void OpenLicensedDialog(FrmMain aMainForm)
		{
			BackOfficeLicenseConsumer consumer = new BackOfficeLicenseConsumer();
			// A missing license shows an error, and the dialog is never opened.
			if (consumer.Status == LicenseConsumerStatus.MissingLicense)
			{
				MessageError.ShowDialog(Translator.GetString(StringTable.GetString83()), ErrorSeverity.Error, messageButtons: MessageButtons.Ok);
				return;
			}
			new ExportImportDialog().Run();
		}

		internal static string GetLicensedMenuLabel()
		{
			return Translator.GetString(StringTable.GetString84());
		}
	}

	[Extension("/Warehouse/Component/KeyShortcuts")]
	internal class LicensedMenuShortcut : ICustomKeyShortcut
	{
		public Key DefaultKey
		{
			get { return Gdk.Key.r; }
		}

		public ModifierType DefaultModifier
		{
			get { return ModifierType.ControlMask; }
		}

		public string Label
		{
			get { return Translator.GetString(StringTable.GetString84()); }
		}

		public int Ordinal
		{
			get { return 0; }
		}

		public string Parent
		{
			get { return StringTable.GetString85(); }
		}

		public string Path
		{
			get { return StringTable.GetString82(); }
		}

		public string Type
		{
			get { return StringTable.GetString51(); }
		}
	}
}
