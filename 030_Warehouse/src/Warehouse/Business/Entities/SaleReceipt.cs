using Warehouse.Business.Operations;

namespace Warehouse.Business.Entities
{
	/// <summary>The printout of a sale.</summary>
	public class SaleReceipt : Receipt
	{
		public SaleReceipt (Operation sale)
		{
			DocumentNumber = sale.Id.ToString ();
			ReceiptNumber = sale.FormattedOperationNumber;
		}

		public override string Name => Translator.GetString ("Sale");

		public override string FormName => "SaleReceipt";
	}

	/// <summary>The printout of a transfer.</summary>
	public class TransferReceipt : Receipt
	{
		public TransferReceipt (Operation transfer)
		{
			DocumentNumber = transfer.Id.ToString ();
			ReceiptNumber = transfer.FormattedOperationNumber;
		}

		public override string Name => Translator.GetString ("Transfer");

		public override string FormName => "TransferReceipt";
	}

	/// <summary>A unit of measure, as the items name it.</summary>
	public class MesUnit
	{
		public string Name { get; set; } = string.Empty;

		public static MesUnit [] GetAll ()
		{
			return BusinessDomain.DataAccessProvider.ExecuteArray<MesUnit> ("SELECT DISTINCT Measure1 AS Name FROM goods WHERE Deleted = 0 AND Measure1 <> '' ORDER BY Measure1");
		}
	}
}
