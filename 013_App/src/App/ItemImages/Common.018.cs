using AccessRestrictions;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Business.Entities;
using Warehouse.Component;

namespace App.ItemImages
{
	/// <summary>What the touch pages (018's restaurant, 019's retail page) read of the session besides 013's: the page's settings, a colour of its keys and this computer's printers.</summary>
	public static partial class ShellState
	{
		/// <summary>The session's settings a touch sales page opens with (configuration, screen, shift settings) and its restriction nodes.</summary>
		public static void LoadForPage (string strTaxVAT)
		{
			AppConfig = BusinessDomain.AppConfiguration;
			ScreenWidth = ScreenInfo.Width;
			ScreenHeight = ScreenInfo.Height;
			ShiftSettingProfile = ShiftSettingsProfileDB.CurrentProfile (true);
			ShiftSettingsGlobal = ShiftSettingsGlobalDB.CurrentProfile (true);
			RestrictionChecks.EnsureRestrictionNodes (strTaxVAT);
		}

		/// <summary>The light grey of the search panel's number keys.</summary>
		public static Cairo.Color GainsboroColor ()
		{
			return new Cairo.Color (220 / 255.0, 220 / 255.0, 220 / 255.0);
		}

		/// <summary>The price rules of sales and orders read now (the restaurant's page opens with them).</summary>
		public static void LoadPriceRules ()
		{
			PriceRulesOnSale?.ClearPriceRuleCache ();
			PriceRulesOnOrder?.ClearPriceRuleCache ();
			_ = PriceRulesOnSale?.PriceRules;
			_ = PriceRulesOnOrder?.PriceRules;
		}

		/// <summary>The printers set up on this computer again (its devices file read anew).</summary>
		public static void SelectPrintersForThisComputer ()
		{
			if (BusinessDomain.DeviceManager is DeviceManager manager)
				manager.LoadDevices ();
		}
	}
}
