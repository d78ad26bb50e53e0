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
}
