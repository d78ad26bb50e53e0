namespace Warehouse.Business.Devices
{
	/// <summary>The tax group of a line on a fiscal receipt, as the fiscal device numbers them.</summary>
	public enum FiscalPrinterTaxGroup
	{
		A,
		B,
		C,
		D,
		E,
		TaxExempt,
		NonTax,
		NailedIVA
	}
}
