using System;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Business.Operations
{
	/// <summary>
	/// One line of a document: an item, its quantity, prices, discount and lot. The sign says which
	/// way the line moves stock against the direction of its document: 0 as the document does, -1
	/// the other way (see <see cref="Operation.GetStockSign"/>).
	/// </summary>
	public abstract partial class OperationDetail
	{
		protected long detailId = -1;
		protected long itemId;
		protected string itemName = string.Empty;
		protected string itemCode = string.Empty;
		protected long itemGroupId;
		protected double quantity;
		protected double priceIn;
		protected double priceOut;
		protected double originalPriceIn;
		protected double originalPriceOut;
		protected double discount;
		protected double discountValue;
		protected double vat;
		protected int sign;
		protected long lotId = 1;
		protected string lot = string.Empty;
		protected long referenceDocumentId;
		protected string note = string.Empty;
		protected bool? usePriceIn;
		private bool isDirty;

		/// <summary>The row of the line in the table operations; -1 before it is saved.</summary>
		[DbColumn ("ID")]
		public long DetailId { get => detailId; set => detailId = value; }

		[DbColumn ("GoodID")]
		public long ItemId { get => itemId; set { itemId = value; isDirty = true; } }

		[DbColumn ("GoodName")]
		public string ItemName { get => itemName; set => itemName = value ?? string.Empty; }

		[DbColumn ("GoodCode")]
		public string ItemCode { get => itemCode; set => itemCode = value ?? string.Empty; }

		[DbColumn ("GoodGroupID")]
		public long ItemGroupId { get => itemGroupId; set => itemGroupId = value; }

		[DbColumn ("Qtty")]
		public double Quantity { get => quantity; set { quantity = value; isDirty = true; } }

		[DbColumn ("PriceIn")]
		public double PriceIn { get => priceIn; set { priceIn = value; isDirty = true; } }

		[DbColumn ("PriceOut")]
		public double PriceOut { get => priceOut; set { priceOut = value; isDirty = true; } }

		public double OriginalPriceIn { get => originalPriceIn; set => originalPriceIn = value; }

		public double OriginalPriceOut { get => originalPriceOut; set => originalPriceOut = value; }

		/// <summary>The discount in percent of the original price.</summary>
		[DbColumn ("Discount")]
		public double Discount { get => discount; set { discount = value; isDirty = true; } }

		/// <summary>The discount of one unit as an amount.</summary>
		public double DiscountValue { get => discountValue; set => discountValue = value; }

		/// <summary>The VAT of one unit.</summary>
		[DbColumn ("VAT")]
		public double VAT { get => vat; set => vat = value; }

		public int Sign { get => sign; set => sign = value; }

		[DbColumn ("LotID")]
		public long LotId { get => lotId; set => lotId = value; }

		[DbColumn ("Lot")]
		public string Lot { get => lot; set => lot = value ?? string.Empty; }

		[DbColumn ("SrcDocID")]
		public long ReferenceDocumentId { get => referenceDocumentId; set => referenceDocumentId = value; }

		[DbColumn ("Note")]
		public string Note { get => note; set => note = value ?? string.Empty; }

		public bool IsDirty { get => isDirty; set => isDirty = value; }

		/// <summary>The price that the line's total is counted in, unless its document says another.</summary>
		public virtual PriceType TotalsPriceType => PriceType.Sale;

		/// <summary>The line's amount in the price type (none: its own).</summary>
		public double GetTotal (PriceType priceType)
		{
			PriceType type = priceType == PriceType.None ? TotalsPriceType : priceType;
			return (type == PriceType.Purchase ? priceIn : priceOut) * quantity;
		}

		/// <summary>The lines that take their lot from the stock when the document is saved.</summary>
		public virtual bool UsesSavedLots => false;

		/// <summary>Whether the line shows and counts its purchase price.</summary>
		public virtual bool GetUsePriceIn ()
		{
			return usePriceIn ?? false;
		}

		/// <summary>A quantity a line can be saved with.</summary>
		protected virtual bool ValidateQuantityValue ()
		{
			return quantity > 0;
		}

		public virtual void DiscountEvaluate (double newDiscount)
		{
			CalculateDiscount (newDiscount);
		}

		public virtual void DiscountValueEvaluate (double newDiscountValue)
		{
			CalculateValueDiscount (newDiscountValue);
		}

		public virtual void OriginalPriceOutEvaluate (double price)
		{
			OriginalPriceOut = price;
			DiscountEvaluate (discount);
		}

		public virtual void OriginalPriceInEvaluate (double price, Operation operation = null)
		{
			double oldPrice = OriginalPriceIn;
			OriginalPriceIn = price;
			PriceInEvaluate ();
			OnAfterPriceInEvaluate (operation, oldPrice);
		}

		/// <summary>Whether the discount applies to the purchase price rather than the sale price.</summary>
		protected virtual bool DiscountsPriceIn => false;

		private double OriginalPrice => DiscountsPriceIn ? originalPriceIn : originalPriceOut;

		private void SetPrice (double value)
		{
			if (DiscountsPriceIn)
				PriceIn = value;
			else
				PriceOut = value;
		}

		private static double RoundPrice (double value)
		{
			return Math.Round (value, 2, MidpointRounding.AwayFromZero);
		}

		/// <summary>Sets the discount in percent and the price from the original price.</summary>
		protected void CalculateDiscount (double newDiscount)
		{
			Discount = newDiscount;
			SetPrice (RoundPrice (OriginalPrice * (100 - newDiscount) / 100));
			CalculateDiscountValue ();
		}

		/// <summary>Sets the discount from an amount off one unit.</summary>
		protected void CalculateValueDiscount (double value)
		{
			Discount = Number.IsZero (OriginalPrice) ? 0 : value * 100 / OriginalPrice;
			SetPrice (OriginalPrice - value);
			discountValue = value;
		}

		/// <summary>The amount off one unit, from the original price and the price.</summary>
		public void CalculateDiscountValue ()
		{
			discountValue = OriginalPrice - (DiscountsPriceIn ? priceIn : priceOut);
		}

		/// <summary>The purchase price from its original and the discount.</summary>
		protected void PriceInEvaluate ()
		{
			PriceIn = DiscountsPriceIn ? RoundPrice (originalPriceIn * (100 - discount) / 100) : originalPriceIn;
		}

		/// <summary>Called after the purchase price changed, with the old original price.</summary>
		protected virtual void OnAfterPriceInEvaluate (Operation operation, double oldPrice)
		{
			operation?.SetDirty ();
		}

		/// <summary>Copies the item, quantity, prices and discount of another line; its lot too when asked.</summary>
		public void Populate (OperationDetail source, bool withLot)
		{
			itemId = source.itemId;
			itemName = source.itemName;
			itemCode = source.itemCode;
			itemGroupId = source.itemGroupId;
			quantity = source.quantity;
			priceIn = source.priceIn;
			priceOut = source.priceOut;
			originalPriceIn = source.originalPriceIn;
			originalPriceOut = source.originalPriceOut;
			discount = source.discount;
			discountValue = source.discountValue;
			vat = source.vat;
			referenceDocumentId = source.referenceDocumentId;
			note = source.note;
			if (withLot) {
				lotId = source.lotId;
				lot = source.lot;
			}
			isDirty = true;
		}

		/// <summary>Sets the item of the line, with its name, code and prices.</summary>
		public void SetItem (Item item)
		{
			ItemId = item.Id;
			ItemName = item.Name;
			ItemCode = item.Code;
			ItemGroupId = item.GroupId;
			PriceIn = OriginalPriceIn = item.PriceIn;
			PriceOut = OriginalPriceOut = item.PriceOut;
		}
	}

	/// <summary>A line counted in its purchase price, on which its discount applies.</summary>
	public abstract class PriceInOperationDetail : OperationDetail
	{
		public override PriceType TotalsPriceType => PriceType.Purchase;

		protected override bool DiscountsPriceIn => true;

		public override bool GetUsePriceIn ()
		{
			return usePriceIn ?? true;
		}
	}

	/// <summary>A line counted in its sale price, on which its discount applies.</summary>
	public abstract class PriceOutOperationDetail : OperationDetail
	{
	}
}
