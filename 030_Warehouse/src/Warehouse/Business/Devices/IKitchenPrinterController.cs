namespace Warehouse.Business.Devices
{
	/// <summary>A printer that takes free text (orders, kitchen tickets, reports).</summary>
	public partial interface IKitchenPrinterController
	{
		void PrintFreeText (string text);
	}
}
