using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business.Entities;
using Warehouse.Business.Restaurant.Combo;

// What the kiosk (016) sets on the sales and orders it makes.
namespace Warehouse.Business.Operations
{
	public partial class Operation
	{
		public string PartnerCode { get; set; } = string.Empty;

		public string LocationCode { get; set; } = string.Empty;

		/// <summary>The user logged in when the document was made (who may differ from its operator).</summary>
		public long LoggedUserId { get; set; }

		public string LoggedUserName { get; set; } = string.Empty;

		public string LoggedUserName2 { get; set; } = string.Empty;

		/// <summary>Whether the lines' prices are the prices with VAT (VAT counted out of them).</summary>
		public bool BasePricesOnPricePlusVAT { get; set; }

		/// <summary>The price group of a document: the partner's when it has one of its own (not retail), else the location's.</summary>
		public static PriceGroup GetPriceGroup (PriceGroup partnerGroup, PriceGroup locationGroup)
		{
			return partnerGroup != PriceGroup.Retail ? partnerGroup : locationGroup;
		}
	}

	public abstract partial class OperationDetail
	{
		/// <summary>The location the line is served at (an order's table).</summary>
		public long LocationId { get; set; }

		/// <summary>When the line was added.</summary>
		public DateTime TimeStamp { get; set; }

		/// <summary>The line is free of VAT.</summary>
		public bool VATExempt { get; private set; }

		/// <summary>Sets the item of the line (its name, code and prices); the item set.</summary>
		public Item AssignItem (Item item)
		{
			SetItem (item);
			return item;
		}

		public void SetVATExempt (bool exempt)
		{
			VATExempt = exempt;
			VATEvaluate ();
		}

		/// <summary>The purchase price of the item.</summary>
		public double GetItemPriceIn (Item item)
		{
			return item?.PriceIn ?? 0;
		}

		/// <summary>The price of the line's item in the price group.</summary>
		public double GetGroupPriceOut (PriceGroup priceGroup)
		{
			return Item.Cache.GetById (ItemId)?.GetPriceGroupPrice (priceGroup) ?? PriceOut;
		}

		/// <summary>The VAT of one unit: items carry no VAT group of their own here, so a price holds its VAT as it is kept.</summary>
		public void VATEvaluate ()
		{
			VAT = 0;
		}

		/// <summary>Takes the price set as the line's original price, without a discount.</summary>
		public void PriceOutEvaluate ()
		{
			OriginalPriceOut = PriceOut;
			Discount = 0;
			CalculateDiscountValue ();
		}

		/// <summary>Works out the line's price from its original price and discount.</summary>
		public void TotalEvaluate ()
		{
			OriginalPriceOutEvaluate (OriginalPriceOut != 0 ? OriginalPriceOut : PriceOut);
		}
	}

	public partial class SaleDetail
	{
		private Item pickedItem;

		/// <summary>The item picked for the line (read back by its id when not picked here).</summary>
		public Item PickedItem => pickedItem ?? Item.Cache.GetById (ItemId);

		/// <summary>The item the line is counted in, when other than the item it books (a pack of it).</summary>
		public long UnitItemId => pickedItem?.Id ?? ItemId;

		public bool UsesPresentation => UnitItemId != ItemId;

		public string UnitItemName => pickedItem?.Name ?? ItemName;

		/// <summary>The quantity in the units picked.</summary>
		public double UnitQuantity { get => Quantity; set => Quantity = value; }

		public double UnitPriceOutPlusVAT => PriceOut + VAT;

		public double TotalPlusVAT => (PriceOut + VAT) * Quantity;

		/// <summary>The combo line this line is a component of; null for a line of its own.</summary>
		public SaleDetail ComboParent { get; set; }

		/// <summary>The combo option the line was made from, and how many of its item go into one combo.</summary>
		public long ComboOptionId { get; set; }

		public double ComboUnits { get; set; }

		public bool IsComboChild => ComboParent != null;

		/// <summary>Sets the item of the line at its price in the price group; false when there is no item.</summary>
		public bool ItemEvaluate (Item item, PriceGroup priceGroup, bool updatePrice)
		{
			if (item == null || !OnBeforeItemEvaluate (item))
				return false;
			pickedItem = item;
			SetItem (item);
			if (updatePrice) {
				PriceOut = item.GetPriceGroupPrice (priceGroup);
				PriceOutEvaluate ();
			}
			VATEvaluate ();
			return true;
		}
	}
}

namespace Warehouse.Business.Entities
{
	public partial class Item
	{
		/// <summary>The item's price in the price group (the retail price when it has no wholesale price).</summary>
		public double GetPriceGroupPrice (PriceGroup priceGroup)
		{
			return priceGroup == PriceGroup.Wholesale && WholesalePrice > 0 ? WholesalePrice : RetailPrice;
		}
	}
}
