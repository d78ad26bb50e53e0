/*
 * Adds menu items and report entries to the main window at start-up. LicenseConsumer describes the
 * add-on pack to licensing, and ProductionMenuLauncher shares one instance of it.
 * ProductionMenuLauncher adds production, stock-taking and trade-screen items, each opening a form
 * on the main window. CashBookMenuLauncher adds a cash book item with an access restriction and
 * three cash book reports, registered both in the reports tree and the menu. Every item is looked
 * up first and created only when absent.
 */
using System;
using System.Text;
using App;
using App.Localization;
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Licensing;
using Warehouse.Business.Reporting;
using Warehouse.Business.Security;
using Warehouse.Component.Documenting;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

#pragma warning disable CS1591, CA1816

namespace CashBookExtensions
{
	/// <summary>
	/// Extension declaration to track license for OperationsPeldevio Pack
	/// </summary>
	[Extension("/Warehouse/Business/LicenseConsumer")]
	public class LicenseConsumer : ILicenseConsumer
	{
		protected License lincense;

		#region ILicenseConsumer Members

		/// <summary>
		/// The name is a fixed string, while the description goes through the translator.
		/// </summary>
		public string Name => StringTable.GetString0();

		public string Description => Translator.GetString(StringTable.GetString1(), null);

		public string ChallengeCode => null;

		public bool CareAboutCashReceiptPrinter => true;

		#endregion
	}

	[Extension("/Warehouse/Presentation/Menu")]
	public class ProductionMenuLauncher : IMenuLauncher
	{
		#region IMenuLauncher Members

		/// <summary>
		/// One shared instance, whose Status CheckLicense reads.
		/// </summary>
		private static readonly LicenseConsumer License = new LicenseConsumer();

		internal static string GetProductionTitle() => Translator.GetString(StringTable.GetString12(), null);

		internal static string GetStockTakingTitle() => Translator.GetString(StringTable.GetString13(), null);

		internal static string GetTradeTitle() => Translator.GetString(StringTable.GetString14(), null);

		/// <summary>
		/// Only NotLicensed blocks: the error shows the feature name and the product name, and the
		/// method returns false. Any other status returns true.
		/// </summary>
		private static bool CheckLicense(string featureName)
		{
			if (License.Status == LicenseConsumerStatus.NotLicensed)
			{
				PresentationDomain.OnShowingDialog();

				MessageError.ShowDialog(
					string.Format(Translator.GetString(StringTable.GetString2(), null), featureName,
						DataHelper.ProductName));
				return false;
			}

			return true;
		}

		/// <summary>
		/// Each item is searched for recursively by name, then created and inserted after a named
		/// anchor only if missing, so repeated calls add no duplicates. The title is passed as a
		/// method, not a string.
		/// </summary>
		public void Initialize(FrmMain mainForm)
		{
			var menuItem = mainForm.MainMenu.FindMenuItem(StringTable.GetString3(), true);
			if (menuItem == null)
			{
				menuItem = PresentationDomain.OSIntegration.CreateMenuItem(StringTable.GetString3(), GetProductionTitle);
				menuItem.SetImage(StringTable.GetString4());
				menuItem.Activated += OpenProduction;
				mainForm.MainMenu.InsertAfter(StringTable.GetString5(), menuItem);
			}

			menuItem = mainForm.MainMenu.FindMenuItem(StringTable.GetString6(), true);
			if (menuItem == null)
			{
				menuItem = PresentationDomain.OSIntegration.CreateMenuItem(
					StringTable.GetString6(), GetStockTakingTitle);
				menuItem.SetImage(StringTable.GetString7());
				menuItem.Activated += OpenStockTaking;
				mainForm.MainMenu.InsertAfter(StringTable.GetString8(), menuItem);
			}

			menuItem = mainForm.MainMenu.FindMenuItem(StringTable.GetString9(), true);
			if (menuItem == null)
			{
				menuItem = PresentationDomain.OSIntegration.CreateMenuItem(
					StringTable.GetString9(), GetTradeTitle);
				menuItem.SetImage(StringTable.GetString10());
				menuItem.Activated += OpenTradeScreen;
				mainForm.MainMenu.InsertAfter(StringTable.GetString11(), menuItem);
			}
		}

		/// <summary>
		/// These open the forms directly, with no license check on the way.
		/// </summary>
		private void OpenProduction(object sender, EventArgs args) =>
			PresentationDomain.MainForm.CreateComplexProductionForm();

		private void OpenStockTaking(object sender, EventArgs args) =>
			PresentationDomain.MainForm.CreateStockTakingForm();

		private void OpenTradeScreen(object sender, EventArgs args) =>
			PresentationDomain.MainForm.CreateTradeScreenForm();

		#endregion
	}

	public class CashBookMenuLauncher : IMenuLauncher
	{
		#region IMenuLauncher Members

		public void Initialize(FrmMain mainForm)
		{
			// A null main form leaves both the menu and the trees untouched.
			if (mainForm != null)
			{
				var name = MenuItems.MnuCashBook;
				var after = StringTable.GetString15();
				var menuItem = mainForm.MainMenu.FindMenuItem(name, true);
				var osIntegration = PresentationDomain.OSIntegration;
				if (menuItem == null)
				{
					menuItem = osIntegration.CreateMenuItem(name, GetCashBookTitle);
					menuItem.SetImage(StringTable.GetString16());
					menuItem.Activated += OpenCashBookPage;
					mainForm.MainMenu.InsertAfter(after, menuItem);

					// Administrators are explicitly allowed. The restriction goes into the
					// restriction tree after the same anchor as the menu item, and only when that
					// item was newly created.
					var restriction = new RestrictionNode(name, GetCashBookTitle).RestrictByDefaultFor(
						UserAccessLevel.Administrator);
					restriction.SetRestriction(UserAccessLevel.Administrator, name,
						UserRestrictionState.Allow);

					BusinessDomain.RestrictionTree
						.InsertAfter(after, restriction);
				}

				name = MenuItems.MnuRepCashBook;
				after = StringTable.GetString17();
				// Each report follows the same steps: add a reports-tree node bound to a report
				// type if it is missing, then reuse or create a menu item wired to OpenReport.
				var cashBookNode = PresentationDomain.ReportsTree.FindNode(MenuItems.MnuRepCashBook);
				if (cashBookNode == null)
				{
					cashBookNode = new ReportEntryNode(MenuItems.MnuRepCashBook, typeof(e));
					PresentationDomain.ReportsTree.InsertAfter(after, cashBookNode);
				}

				var cashBookItem = mainForm.MainMenu.FindMenuItem(MenuItems.MnuRepCashBook, true) ??
					osIntegration.CreateMenuItem(MenuItems.MnuRepCashBook, GetRepCashBookTitle).OnActivated(OpenReport);
				// The found or new item is always passed to InsertAfter with a true flag, even
				// when it already exists in the menu.
				mainForm.MainMenu.InsertAfter(after, cashBookItem, true);

				name = MenuItems.MnuRepCashBookIncomeCurrency;
				after = StringTable.GetString18();
				var incomeCurrencyNode = PresentationDomain.ReportsTree.FindNode(
					MenuItems.MnuRepCashBookIncomeCurrency);
				if (incomeCurrencyNode == null)
				{
					incomeCurrencyNode = new ReportEntryNode(MenuItems.MnuRepCashBookIncomeCurrency,
						typeof(F));
					PresentationDomain.ReportsTree.InsertAfter(after, incomeCurrencyNode);
				}

				var incomeCurrencyItem = mainForm.MainMenu.FindMenuItem(
						MenuItems.MnuRepCashBookIncomeCurrency, true) ??
					osIntegration.CreateMenuItem(MenuItems.MnuRepCashBookIncomeCurrency, GetIncomeCurrencyTitle).OnActivated(OpenReport);
				mainForm.MainMenu.InsertAfter(after, incomeCurrencyItem, true);

				name = MenuItems.MnuRepCashBookBalance;
				after = StringTable.GetString19();
				var balanceNode = PresentationDomain.ReportsTree.FindNode(
					MenuItems.MnuRepCashBookBalance);
				if (balanceNode == null)
				{
					balanceNode = new ReportEntryNode(MenuItems.MnuRepCashBookBalance, typeof(E));
					PresentationDomain.ReportsTree.InsertAfter(after, balanceNode);
				}

				var balanceItem = mainForm.MainMenu.FindMenuItem(
						MenuItems.MnuRepCashBookBalance, true) ??
					osIntegration.CreateMenuItem(
							MenuItems.MnuRepCashBookBalance, GetBalanceTitle)
						.OnActivated(OpenReport);
				mainForm.MainMenu.InsertAfter(after, balanceItem, true);
			}
		}

		/// <summary>
		/// Compares exact types, so a subclass page does not match. The first matching page is
		/// focused; if none matches, a new page is added.
		/// </summary>
		public void OpenCashBookPage(object sender, EventArgs args)
		{
			for (var i = 0; i < PresentationDomain.MainForm.WorkBook.PagesCount; i++)
			{
				var page = PresentationDomain.MainForm.WorkBook.GetPageAt(i);
				if (page.GetType() != typeof(CashBookReportPage)) continue;
				PresentationDomain.MainForm.WorkBook.CurrentPage = page;
				return;
			}

			PresentationDomain.MainForm.AddNewPage(new CashBookReportPage());
		}

		/// <summary>
		/// The activated menu item itself is passed on to CreateReport as the sender.
		/// </summary>
		public void OpenReport(object sender, EventArgs args) => PresentationDomain.CreateReport(sender);

		/// <summary>
		/// Each title is translated from its string table entry, with null as the second argument.
		/// </summary>
		internal static string GetCashBookTitle() => Translator.GetString(StringTable.GetString20(), null);

		internal static string GetRepCashBookTitle() => Translator.GetString(StringTable.GetString21(), null);

		internal static string GetIncomeCurrencyTitle() => Translator.GetString(StringTable.GetString22(), null);

		internal static string GetBalanceTitle() => Translator.GetString(StringTable.GetString23(), null);

		#endregion
	}
}
