using System.Linq;
using Warehouse.Business.Operations;

namespace Warehouse.Business.Entities
{
	/// <summary>
	/// The printout of a sale (or any document sold from): its number, date, partner as the recipient,
	/// the company as the supplier, location, lines and totals (in purchase prices where the document
	/// shows them, see <see cref="Operation.ShowsPriceIn"/>).
	/// </summary>
	public class SaleReceipt : Receipt
	{
		public SaleReceipt (Operation operation)
		{
			DocumentNumber = operation.Id.ToString ();
			ReceiptTitle = Translator.GetOperationTypeGlobalName (operation.OperationType);
			ReceiptNumber = operation.FormattedOperationNumber;
			ReceiptDate = BusinessDomain.GetFormattedDate (operation.Date);
			FillRecipient (operation.PartnerId);
			if (RecipientName.Length == 0)
				RecipientName = operation.PartnerName;
			FillSupplier ();
			Location = operation.Location;
			Note = operation.Note;
			int number = 1;
			foreach (OperationDetail detail in operation.DetailsBase.Cast<OperationDetail> ())
				ReceiptDetails.Add (new ReceiptDetail (number++, detail, operation.ShowsPriceIn (detail)));
			Total = ReceiptDetails.Sum (d => d.Total);
			Vat = operation.VAT;
			TotalPlusVat = Total + Vat;
			TotalQuantity = Quantity.ToString (ReceiptDetails.Sum (d => d.Quantity));
		}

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
