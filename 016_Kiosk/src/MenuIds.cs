using AccessRestrictions;
using Warehouse.Presentation;
using Warehouse.Presentation.OS;

namespace Kiosk
{
	/// <summary>The menu and restriction ids the kiosk uses: the front office's restriction checks (013) under the names 016 calls.</summary>
	public static class MenuIds
	{
		public static string MenuKiosk => RestrictionChecks.MenuKiosk;

		public static string MenuRetail => RestrictionChecks.MenuRetail;

		public static string MenuSalesTouch => RestrictionChecks.MenuSalesTouch;

		public static string LogoOut => RestrictionChecks.LogoOut;

		/// <summary>Makes sure the front office's restriction nodes are there, the tax named as given.</summary>
		public static void Configure (string strTaxVAT)
		{
			RestrictionChecks.EnsureRestrictionNodes (strTaxVAT);
		}

		/// <summary>
		/// Carries out the action of that id for the logged user: true when it was dealt with here, refused by its
		/// restriction (asking another operator when told to) or done by the main menu's item of that id; false
		/// when neither, for the caller to do it itself.
		/// </summary>
		public static bool Execute (string id, bool showError, bool askOperator)
		{
			if (RestrictionChecks.RequireRestriction (id, showError, askOperator))
				return true;
			MenuItemBase item = PresentationDomain.MainForm?.MainMenu.FindMenuItem (id, true);
			if (item == null)
				return false;
			item.Activate ();
			return true;
		}
	}
}
