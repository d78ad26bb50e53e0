/*
 * Builds a printable receipt from an InventoryAdjustment. The operation constructor chains to the
 * default one for the subtitle, copies the header fields, splits totals by the VAT mode, numbers
 * each detail from 1 and sums the quantities.
 */
using System;
using System.Linq;
using Warehouse.Business.Entities;
using Warehouse.Business;
using Warehouse.Business.Operations;
using App.Text;

namespace Buffers
{
	public class InventoryAdjustmentReceipt : Receipt
	{
		/// <summary>
		/// Cached delegate to GetQuantity, created on first use and then reused for every Sum.
		/// </summary>
		private static Func<InventoryAdjustmentDetail, double> funcTotalQuantity;

		public override string Name
		{
			get { return Translator.GetString(StringTable.GetString71()); }
		}

		public override string FormName
		{
			get { return StringTable.GetString72(); }
		}

		
		public override PriceType TotalsPriceType
		{
			get { return PriceType.Price1; }
		}

		public InventoryAdjustmentReceipt()
		{
			ReceiptSubTitle = Translator.GetString(StringTable.GetString73(), null);
		}

		public InventoryAdjustmentReceipt(InventoryAdjustment operation)
			: this()
		{
			this.ReceiptDate = BusinessDomain.GetFormattedDate(operation.Date);
			this.ReceiptNumber = operation.FormattedOperationNumber;
			this.Note = operation.Note;
			FillRecipient(operation.PartnerId);

			FillSupplier();
			Location = operation.Location;
			Vat = operation.VAT;

			// With VAT included, operation.Total already contains VAT, so a Total of 120 with VAT
			// 20 prints 100 net and 120 gross; otherwise Total is net and TotalPlusVAT is gross.
			if (BusinessDomain.AppConfiguration.VATIncluded)
			{
				Total = operation.Total - Vat;
				TotalPlusVat = operation.Total;
			}
			else
			{
				Total = operation.Total;
				TotalPlusVat = operation.TotalPlusVAT;
			}

			int ndx = 1;
			foreach (InventoryAdjustmentDetail detail in operation.Details)
			{
				ReceiptDetails.Add(new ReceiptDetail(ndx++, detail, false));
			}

			if (funcTotalQuantity == null)
				funcTotalQuantity = GetQuantity;
			
			// With no details the sum is 0; quantities 2 and 3.5 give 5.5, formatted by
			// Quantity.ToString.
			TotalQuantity = Quantity.ToString(operation.Details.Sum(funcTotalQuantity));
		}

		public static double GetQuantity(InventoryAdjustmentDetail detail)
		{
			return detail.Quantity;
		}
	}
}
