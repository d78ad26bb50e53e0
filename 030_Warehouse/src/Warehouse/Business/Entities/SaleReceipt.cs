using System.Collections.Generic;
using System.Linq;
using Warehouse.Business.Operations;

namespace Warehouse.Business.Entities
{
	/// <summary>The printout of a sale (or any document sold from): its number, date, partner, location and lines.</summary>
	public class SaleReceipt : Receipt
	{
		public SaleReceipt (Operation operation)
		{
			DocumentNumber = operation.Id.ToString ();
			ReceiptTitle = Translator.GetOperationTypeGlobalName (operation.OperationType);
			ReceiptNumber = operation.FormattedOperationNumber;
			ReceiptDate = BusinessDomain.GetFormattedDate (operation.Date);
			RecipientName = operation.PartnerName;
			Location = operation.Location;
			Note = operation.Note;
			Lines = operation.DetailsBase.Cast<OperationDetail> ().Select (d => $"{d.ItemName}  {d.Quantity:0.###} x {d.PriceOut:0.00}").ToList ();
		}

		public List<string> Lines { get; }

		public override string Name => ReceiptTitle;

		public override string FormName => "Sale";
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
