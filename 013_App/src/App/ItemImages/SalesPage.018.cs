using System.Collections.Generic;
using System.Linq;
using AccessRestrictions;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Reporting;
using Warehouse.Component;
using Warehouse.Presentation;

namespace App.ItemImages
{
	public partial class SalesPage
	{
		/// <summary>
		/// The state every touch sales page shares (buttons, receipt reports, validators, the session's settings
		/// and restriction nodes, the keys), without the retail sale and its layout: the retail page adds those,
		/// 018's restaurant (MainWindowBase) and 016's kiosk (WorkPageBase) build their own.
		/// </summary>
		protected SalesPage (SaleChannel channel)
		{
			buttons = new List<AxisBaseButton> ();
			receiptReports = ReceiptReport.GetAll ();
			validatorAddins = ValtaTro.Addins.AddinManager.GetExtensionObjects<IOrderValidator> ("/Warehouse/Order/Validator").ToList ();
			validatorSplitOrderAddins = ValtaTro.Addins.AddinManager.GetExtensionObjects<ISplitOrderValidator> ("/Warehouse/SplitOrder/Validator").ToList ();
			sellExtenders = ValtaTro.Addins.AddinManager.GetExtensionObjects<ISellExtenderAddin> (ISellExtenderAddin.AddinPath).ToList ();
			warnShift = true;
			strTaxVAT = Translator.GetString ("VAT");

			ShellState.LoadForPage (strTaxVAT);
			KeyPressEvent += OnKeyPressed;
		}
	}
}
