using System.Collections.Generic;
using Warehouse.Business.Documenting;
using Warehouse.Business.Operations;

namespace Warehouse.Business.Entities
{
	/// <summary>A printable document: its name, and the form (by name) it is printed on.</summary>
	public abstract class Document
	{
		public abstract string Name { get; }

		public abstract string FormName { get; }
	}

	/// <summary>The printout of a document: its head, the recipient and supplier, its lines and totals.</summary>
	public abstract class Receipt : Document
	{
		private string receiptTitle = string.Empty;

		[FormMemberMapping ("receiptTitle")]
		public virtual string ReceiptTitle { get => receiptTitle; set => receiptTitle = value; }

		[FormMemberMapping ("receiptSubTitle")]
		public string ReceiptSubTitle { get; set; } = string.Empty;

		[FormMemberMapping ("receiptDate")]
		public string ReceiptDate { get; set; } = string.Empty;

		[FormMemberMapping ("receiptNumber")]
		public string ReceiptNumber { get; set; } = string.Empty;

		/// <summary>The number of the document printed, as text.</summary>
		public string DocumentNumber { get; set; } = string.Empty;

		[FormMemberMapping ("note")]
		public string Note { get; set; } = string.Empty;

		[FormMemberMapping ("location")]
		public string Location { get; set; } = string.Empty;

		[FormMemberMapping ("recipientName")]
		public string RecipientName { get; set; } = string.Empty;

		[FormMemberMapping ("recipientAddress")]
		public string RecipientAddress { get; set; } = string.Empty;

		[FormMemberMapping ("supplierName")]
		public string SupplierName { get; set; } = string.Empty;

		[FormMemberMapping ("supplierAddress")]
		public string SupplierAddress { get; set; } = string.Empty;

		[FormMemberMapping ("vat", FormMemberType.Amount)]
		public double Vat { get; set; }

		[FormMemberMapping ("total", FormMemberType.Amount)]
		public double Total { get; set; }

		[FormMemberMapping ("totalPlusVat", FormMemberType.Amount)]
		public double TotalPlusVat { get; set; }

		[FormMemberMapping ("totalQuantity")]
		public string TotalQuantity { get; set; } = string.Empty;

		[FormMemberMapping ("receiptDetails", FormMemberType.Detail)]
		public List<ReceiptDetail> ReceiptDetails { get; } = new List<ReceiptDetail> ();

		/// <summary>The price the receipt's amounts are in.</summary>
		public virtual PriceType TotalsPriceType => PriceType.Sale;

		/// <summary>The partner of the document as the recipient.</summary>
		protected void FillRecipient (long partnerId)
		{
			Partner partner = Partner.Cache.GetById (partnerId);
			RecipientName = partner?.Name ?? string.Empty;
			RecipientAddress = partner?.Address ?? string.Empty;
		}

		/// <summary>The company of the program as the supplier.</summary>
		protected void FillSupplier ()
		{
			SupplierName = BusinessDomain.CurrentCompany?.Name ?? string.Empty;
			SupplierAddress = BusinessDomain.CurrentCompany?.Address ?? string.Empty;
		}
	}

	/// <summary>A line of a receipt, numbered, in the purchase price when asked; its fields as the print forms name them.</summary>
	public class ReceiptDetail
	{
		public ReceiptDetail (int number, OperationDetail detail, bool usePriceIn)
		{
			Number = number;
			ItemCode = detail.ItemCode;
			ItemName = detail.ItemName;
			Quantity = detail.Quantity;
			Price = usePriceIn ? detail.PriceIn : detail.PriceOut;
			Discount = detail.Discount;
			Total = Price * Quantity;
		}

		[FormMemberMapping ("number")]
		public int Number { get; }

		[FormMemberMapping ("itemCode")]
		public string ItemCode { get; }

		[FormMemberMapping ("itemName")]
		public string ItemName { get; }

		[FormMemberMapping ("quantity")]
		public double Quantity { get; }

		[FormMemberMapping ("price", FormMemberType.Amount)]
		public double Price { get; }

		[FormMemberMapping ("discount")]
		public double Discount { get; }

		[FormMemberMapping ("total", FormMemberType.Amount)]
		public double Total { get; }
	}
}
