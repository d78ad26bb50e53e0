namespace Warehouse.Data
{
	/// <summary>The kind of a barcode a printer prints (its number is the printers' code of it).</summary>
	public enum GeneratedBarcodeType
	{
		EAN8 = 1,
		EAN13 = 2,
		Code128 = 3,
		QR = 4
	}
}
