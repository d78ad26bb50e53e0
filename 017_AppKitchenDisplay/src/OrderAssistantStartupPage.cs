/*
 * Registers a workbook startup page titled with the translated display name and opening a
 * KitchenDisplayPage.
 */
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Presentation;
using Localization;

namespace App.KitchenDisplay
{
	[Extension("/Warehouse/Presentation/WorkBook")]
	public class OrderAssistantStartupPage : StartupPage
	{
		public OrderAssistantStartupPage()
			: base(Translator.GetString(StringDecoder.GetString193()), typeof(KitchenDisplayPage))
		{ }
	}
}
