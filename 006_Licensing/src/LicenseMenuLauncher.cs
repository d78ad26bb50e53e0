/*
 * Registers a License entry in the main menu as a menu extension. Activating it opens
 * LicenseInfoDialog, and a restriction node restricts the entry for regular users by default.
 */
using Gtk;
using Warehouse.Business.Entities;
using Warehouse.Presentation;
using Warehouse.Presentation.OS;
using Warehouse.Business;
using Warehouse.Business.Licensing;
using ValtaTro.Addins;

namespace Licensing
{
	[Extension("/Warehouse/Presentation/Menu")]
	public class LicenseMenuLauncher : IMenuLauncher
	{
		private const string MenuRoot = "License";

		/// <summary>
		/// The lookup keeps repeated calls from adding a second menu item or restriction node. A
		/// null main form adds nothing.
		/// </summary>
		public void Initialize(FrmMain mainForm)
		{
			if (mainForm == null)
				return;

			var menuItem = mainForm.MainMenu.FindMenuItem(MenuRoot);
			if (menuItem == null)
			{
				// The title is passed as a method rather than a fixed string, so translation
				// happens inside GetMenuTitle.
				menuItem = PresentationDomain.OSIntegration.CreateMenuItem(MenuRoot, GetMenuTitle, new MenuItemBase[] { });
                menuItem.SetImage("Actions.lock.png");
				menuItem.Activated += (sender, e) => ShowLicenseDialog(mainForm);
				mainForm.MainMenu.InsertAfter(MenuRoot, menuItem);

				var licenseRestrictions = new RestrictionNode(MenuRoot, GetMenuTitle)
					.RestrictByDefaultFor(UserAccessLevel.Regular);
				licenseRestrictions.SetRestriction(UserAccessLevel.Regular, MenuRoot, UserRestrictionState.UserLevelRestricted);
				BusinessDomain.RestrictionTree.InsertAfter(MenuRoot, licenseRestrictions);
			}
		}

		public static void ShowLicenseDialog(FrmMain mainForm)
		{
			var licenseInformation = new LicenseInfoDialog();
			licenseInformation.Run();
		}

		internal static string GetMenuTitle()
		{
			return Translator.GetString("Information");
		}
    }
}
