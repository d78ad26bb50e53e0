namespace Warehouse.Business.Devices
{
	/// <summary>A printer that takes free text (orders, kitchen tickets, reports).</summary>
	public interface IKitchenPrinterController
	{
		void PrintFreeText (string text);
	}
}
