using Warehouse.Business;
using Warehouse.Business.Devices;

namespace App.ItemImages
{
	/// <summary>What 018's restaurant reads of the session besides 013's: a colour of its keys and this computer's printers.</summary>
	public static partial class ShellState
	{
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
