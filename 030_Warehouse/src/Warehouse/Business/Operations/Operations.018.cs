using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business.Entities;

// What the restaurant screen (018) reads and sets on its orders and their lines beyond the sale's members.
namespace Warehouse.Business.Operations
{
	public abstract partial class OperationDetail
	{
		private bool manualDiscount;
		private VATGroup vatGroup;

		/// <summary>The quantity in the unit sold (a sale's line may sell a pack of the item).</summary>
		public double UnitQuantity { get => (this as SaleDetail)?.UnitQuantity ?? Quantity; set { if (this is SaleDetail sale) sale.UnitQuantity = value; else Quantity = value; } }

		public double UnitPriceOutPlusVAT => PriceOut + VAT;

		public string UnitItemName => (this as SaleDetail)?.UnitItemName ?? ItemName;

		/// <summary>The line is a component of a combo line (<see cref="ParentDetail"/>).</summary>
		public bool IsComboChild => (this as SaleDetail)?.IsComboChild ?? false;

		public OperationDetail ParentDetail => (this as SaleDetail)?.ComboParent;

		/// <summary>The line is free of VAT.</summary>
		public bool IsVATExempt { get => VATExempt; set => SetVATExempt (value); }

		/// <summary>The VAT group the line's VAT is worked out in.</summary>
		public VATGroup VatGroup { get => vatGroup ?? VATGroup.GetDefault (); set => vatGroup = value; }

		/// <summary>The discount was given by hand, not by a price rule.</summary>
		public bool ManualDiscount {
			get => (this as SaleDetail)?.ManualDiscount ?? manualDiscount;
			set { if (this is SaleDetail sale) sale.ManualDiscount = value; else manualDiscount = value; }
		}

		/// <summary>The discount the line had before it changed hands.</summary>
		public double OriginalDiscount { get; set; }

		/// <summary>A copy of the line, as the line's type (the copies' flags are for the caller).</summary>
		public T Clone<T> (bool withId = true, bool withLot = true) where T : OperationDetail
		{
			return (T) MemberwiseClone ();
		}
	}

	public partial class RestaurantOrderDetail
	{
		/// <summary>A discount of the line is counted on its price with VAT.</summary>
		public bool BaseDiscountOnPricePlusVAT { get; set; } = true;

		/// <summary>Why the line was changed (the note of the change, kept apart from the kitchen's note).</summary>
		public string ChangeNote { get; set; } = string.Empty;

		/// <summary>1 while the price rules are still to be applied to a line a waiter's phone sent.</summary>
		public int CheckPriceRules { get; set; }

		/// <summary>The VAT of the extras of the line (a combo's extras are lines of their own here): none.</summary>
		public double ExtraItemsPriceVAT => 0;

		public bool IsDirtyModifier { get; set; }

		/// <summary>The kitchen marked the line prepared.</summary>
		public bool IsPicked { get; set; }

		public double QuantityServed => IsPicked ? Quantity : 0;

		/// <summary>The line's total before any discount.</summary>
		public double NetTotalFullDiscount => OriginalPriceOut * Quantity;

		public double OriginalPrice => OriginalPriceOut;

		/// <summary>The price of one unit with its VAT, before any discount.</summary>
		public double PriceVAT => OriginalPriceOut + VAT;

		public double VATOut => VAT;
	}

	public partial class RestaurantOrder
	{
		/// <summary>Every line is prepared.</summary>
		public bool IsPicked => details.Count > 0 && details.All (d => d.IsPicked);

		/// <summary>Takes the header of another order: its partner, table, waiter, note and times.</summary>
		public void Populate (RestaurantOrder source)
		{
			PartnerId = source.PartnerId;
			PartnerName = source.PartnerName;
			PartnerCode = source.PartnerCode;
			PartnerName2 = source.PartnerName2;
			LocationId = source.LocationId;
			Location = source.Location;
			UserId = source.UserId;
			Note = source.Note;
			Date = source.Date;
			TimeStamp = source.TimeStamp;
			BaseDiscountOnPricePlusVAT = source.BaseDiscountOnPricePlusVAT;
		}

		/// <summary>
		/// The lines with the same item, price, discount and note made one (their quantities added), as the bill shows
		/// them; the lines of the order are left as they are.
		/// </summary>
		public List<RestaurantOrderDetail> GetCombinedDetails (bool byNote, bool byTime, bool byPrice)
		{
			List<RestaurantOrderDetail> combined = new List<RestaurantOrderDetail> ();
			foreach (RestaurantOrderDetail detail in details.Where (d => !Data.Number.IsZero (d.Quantity))) {
				RestaurantOrderDetail same = combined.FirstOrDefault (c => c.ItemId == detail.ItemId && c.Discount == detail.Discount &&
					(!byPrice || c.PriceOut == detail.PriceOut) && (!byNote || c.Note == detail.Note));
				if (same != null) {
					same.Quantity += detail.Quantity;
					continue;
				}
				RestaurantOrderDetail line = detail.Clone<RestaurantOrderDetail> ();
				line.DetailId = -1;
				combined.Add (line);
			}
			return combined;
		}

		/// <summary>The order's number again from its stored lines (the first line's id), as text.</summary>
		public string RefreshRestaurantOrderId (bool reload)
		{
			if (reload)
				LoadDetails ();
			if (details.Any (d => d.DetailId > 0))
				Id = details.Where (d => d.DetailId > 0).Min (d => d.DetailId);
			return Id.ToString ();
		}

		/// <summary>Annulled, the order loses its lines (deleted when it is saved).</summary>
		public override void Annul (bool logChanges)
		{
			ClearDetails (true);
			if (logChanges)
				ApplicationLogEntry.AddNew (string.Format (Translator.GetString ("Order of {0} annulled"), Location));
		}
	}

	public partial class Operation
	{
		/// <summary>The payments made outside (an e-payment's gateway) that the document's payments are matched with.</summary>
		public List<Payment> ExternalPayments { get; } = new List<Payment> ();
	}
}
