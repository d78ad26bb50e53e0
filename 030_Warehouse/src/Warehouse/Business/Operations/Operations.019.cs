using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Business.Operations
{
	/// <summary>What the retail sale page (019) reads and changes on a line.</summary>
	public abstract partial class OperationDetail
	{
		/// <summary>The item of the line, as the program knows it (null for an item not saved).</summary>
		public Item Item { get => Item.Cache.GetById (ItemId); set => ItemId = value?.Id ?? ItemId; }

		private string mUnitName;

		/// <summary>The unit of measure the line is counted in (its item's unit unless set).</summary>
		public string MUnitName { get => mUnitName ?? (ItemId > 0 ? Item?.MUnit : null) ?? string.Empty; set => mUnitName = value; }

		/// <summary>
		/// Puts the item on the line at its price in the price group, keeping the line's discount; false
		/// without an item. isMissing: the item was picked for a code that found none.
		/// </summary>
		public virtual bool ItemEvaluate (Item item, PriceGroup priceGroup, bool isMissing)
		{
			if (item == null)
				return false;
			double oldDiscount = discount;
			SetItem (item);
			MUnitName = item.MUnit;
			if (DiscountsPriceIn)
				OriginalPriceInEvaluate (item.PriceIn);
			else
				OriginalPriceOutEvaluate (item.GetPriceGroupPrice (priceGroup));
			if (!Number.IsZero (oldDiscount))
				DiscountEvaluate (oldDiscount);
			return true;
		}
	}

	public partial class SaleDetail
	{
		public double Total => GetTotal (PriceType.Sale);

		/// <summary>The line's total before its discount.</summary>
		public double OriginalTotal => OriginalPriceOut * Quantity;

		public double OriginalTotalPlusVAT => (OriginalPriceOut + VAT) * Quantity;

		public string UnitMUnitName => MUnitName;

		public double UnitRatio => 1;

		public double UnitPriceOut => PriceOut * UnitRatio;

		public double UnitOriginalPriceOut => OriginalPriceOut * UnitRatio;

		public void UnitOriginalPriceOutEvaluate (double price)
		{
			OriginalPriceOutEvaluate (price / UnitRatio);
		}

		/// <summary>What one step of the line's quantity adds (a scan, a tap).</summary>
		public double QuantityIncrement => 1;

		public bool ValidateQuantity () => ValidateQuantityValue ();

		/// <summary>The price was typed by hand (price rules leave it).</summary>
		public bool ManualSalePrice { get; set; }

		/// <summary>The discount was given by hand, not by a price rule.</summary>
		public bool ManualDiscount { get; set; }

		public string SerialNumber { get; set; } = string.Empty;

		public DateTime? ExpirationDate { get; set; }

		public DateTime? ProductionDate { get; set; }

		public string LotLocation { get; set; } = string.Empty;

		/// <summary>The tax-free form the line was sold under, when it was.</summary>
		public string TaxFreeID { get; set; } = string.Empty;

		/// <summary>The location lacks the quantity of the line (as <see cref="CheckForInsufficiency"/> found).</summary>
		public bool InsufficientQuantity { get; set; }

		/// <summary>
		/// Whether the location holds the quantity of the item the sale takes on this line and the lines above it;
		/// never short where documents may take more than the stock.
		/// </summary>
		public void CheckForInsufficiency (Operation operation, long locationId)
		{
			InsufficientQuantity = false;
			if (BusinessDomain.AppConfiguration.AllowNegativeAvailability || ItemId <= 0)
				return;
			double available = BusinessDomain.DataAccessProvider.ExecuteScalar<double> ("SELECT IFNULL(SUM(Qtty), 0) FROM store WHERE ObjectID = @loc AND GoodID = @item",
				new DbParam ("loc", locationId), new DbParam ("item", ItemId));
			double taken = 0;
			foreach (OperationDetail line in operation.DetailsBase) {
				if (line.ItemId == ItemId)
					taken += line.Quantity;
				if (line == this)
					break;
			}
			InsufficientQuantity = taken > available + 0.0005;
		}

		/// <summary>Takes the lot for the line.</summary>
		public void LotEvaluate (Lot lot)
		{
			LotId = lot.Id;
			Lot = lot.Name;
			ExpirationDate = lot.ExpirationDate;
			ProductionDate = lot.ProductionDate;
			LotLocation = lot.Location;
		}
	}

	public partial class Operation
	{
		public void SetState (OperationState newState)
		{
			State = newState;
		}

		/// <summary>The lines price rules add to the document (none yet).</summary>
		public virtual OperationDetailsList AdditionalDetailsBase => new OperationDetailsList (new List<OperationDetail> ());

		public static PriceGroup GetPriceGroup (long partnerId, long locationId)
		{
			return GetPriceGroup (Entities.Partner.Cache.GetById (partnerId)?.PriceGroup ?? PriceGroup.Retail, Entities.Location.Cache.GetById (locationId)?.PriceGroup ?? PriceGroup.Retail);
		}
	}

	/// <summary>What the retail sale page (019) reads and changes on a sale.</summary>
	public abstract partial class Sale<TDetail>
	{
		private readonly List<TDetail> removedDetails = new List<TDetail> ();

		/// <summary>A discount of the whole sale is counted on the totals with VAT.</summary>
		public bool BaseDiscountOnPricePlusVAT { get; set; } = true;

		/// <summary>The change the customer left as a tip.</summary>
		public double ChangeIsTip { get; set; }

		public bool IsVATExempt { get; private set; }

		public bool HasRemovedDetails => removedDetails.Count > 0;

		/// <summary>The lines price rules add to the sale (none yet).</summary>
		public List<TDetail> AdditionalDetails { get; } = new List<TDetail> ();

		public override OperationDetailsList AdditionalDetailsBase => new OperationDetailsList<TDetail> (AdditionalDetails);

		public void RemoveDetail (int index, bool undo)
		{
			removedDetails.Add (details [index]);
			details.RemoveAt (index);
		}

		public void ClearDetails (bool undo)
		{
			removedDetails.AddRange (details.Where (d => d.ItemId > 0));
			details.Clear ();
		}

		/// <summary>Gives each line without a lot the first lot in stock of its item.</summary>
		public void LotsEvaluate (IEnumerable<TDetail> lines)
		{
			base.LotsEvaluate (lines.Cast<OperationDetail> ().ToList ());
		}

		/// <summary>Gives the line the lot of the code read with it, or the first in stock.</summary>
		public void LotsEvaluate (IEnumerable<TDetail> lines, TDetail line, string codeLot, bool forceChoose)
		{
			if (!string.IsNullOrEmpty (codeLot))
				line.Lot = codeLot;
			base.LotsEvaluate (new OperationDetail [] { line });
		}

		/// <summary>The quantity the sale takes of the line's item and lot.</summary>
		public double GetDetailQuantityForLot (TDetail line)
		{
			return details.Where (d => d.ItemId == line.ItemId && d.LotId == line.LotId).Sum (d => d.Quantity);
		}

		public void EvaluateQuantityForLot (TDetail line, double quantity, double lotQuantity)
		{
			line.Quantity = quantity;
		}

		/// <summary>The lines' prices in the new price group, where the price group changes and the price wasn't typed.</summary>
		public void UpdatePrices (PriceGroup oldPriceGroup, PriceGroup newPriceGroup)
		{
			if (oldPriceGroup == newPriceGroup)
				return;
			foreach (TDetail line in details.Where (d => d.ItemId > 0 && !d.ManualSalePrice)) {
				Item item = Item.Cache.GetById (line.ItemId);
				if (item != null)
					line.OriginalPriceOutEvaluate (item.GetPriceGroupPrice (newPriceGroup));
			}
			SetDirty ();
		}

		/// <summary>No VAT on the lines when exempt; their VAT again when not (items carry none of their own here).</summary>
		public void SetVATExempt (bool exempt)
		{
			IsVATExempt = exempt;
			foreach (TDetail line in details)
				line.SetVATExempt (exempt);
			SetDirty ();
		}

		private double DiscountBase (TDetail line) => BaseDiscountOnPricePlusVAT ? line.OriginalTotalPlusVAT : line.OriginalTotal;

		/// <summary>
		/// Spreads a discount of the whole sale over its lines, by each line's share of the total before discounts
		/// (whole cents, the last line taking what rounding leaves): the discount of each line; what can't be
		/// spread (more than the lines are worth) stays in discount.
		/// </summary>
		public double [] CalculateDistributedDiscount (ref double discount)
		{
			double [] discounts = new double [details.Count];
			double total = details.Sum (DiscountBase);
			if (Number.IsZero (total) || discount <= 0)
				return discounts;
			double toSpread = Math.Min (discount, total);
			double spread = 0;
			int last = details.FindLastIndex (d => DiscountBase (d) > 0);
			for (int i = 0; i < details.Count; i++) {
				double share = DiscountBase (details [i]);
				if (share <= 0)
					continue;
				discounts [i] = i == last ? Math.Round (toSpread - spread, 2) : Math.Round (toSpread * share / total, 2, MidpointRounding.AwayFromZero);
				discounts [i] = Math.Min (discounts [i], share);
				spread += discounts [i];
			}
			discount = Math.Round (discount - spread, 2);
			return discounts;
		}

		/// <summary>Gives each line its part of the sale's discount (as a discount of its unit price).</summary>
		public void ApplyDistributedDiscount (double [] discounts)
		{
			for (int i = 0; i < discounts.Length && i < details.Count; i++) {
				TDetail line = details [i];
				if (Number.IsZero (line.Quantity))
					continue;
				line.ManualDiscount = true;
				line.DiscountValueEvaluate (discounts [i] / line.Quantity);
			}
			SetDirty ();
		}

		/// <summary>Writes the lines taken out of the sale to the history, when asked, and starts again.</summary>
		public void LogChanges (bool log)
		{
			if (log)
				foreach (TDetail line in removedDetails)
					ApplicationLogEntry.AddNew (string.Format (Translator.GetString ("Line removed from {0} No. {1}: {2} {3}"),
						Translator.GetOperationTypeGlobalName (OperationType), FormattedOperationNumber, line.ItemName, Number.ToString (line.Quantity)));
			removedDetails.Clear ();
		}
	}
}

namespace Warehouse.Business.Entities
{
	/// <summary>A VAT group of items: its code on the fiscal printer and its rate.</summary>
	public class VATGroup
	{
		/// <summary>The one group items are in here: they carry no VAT of their own, so its rate is nought (and exempt).</summary>
		private static readonly VATGroup itemsGroup = new VATGroup { Code = GetVATCode (Devices.FiscalPrinterTaxGroup.A), Rate = 0 };

		public string Code { get; set; } = string.Empty;

		/// <summary>The rate in percent.</summary>
		public double Rate { get; set; }

		public double GetVAT (double price) => price * Rate / 100;

		/// <summary>The group that takes no VAT (an exemption sells in it); null when there is none.</summary>
		public static VATGroup GetExemptGroup ()
		{
			return Number.IsZero (itemsGroup.Rate) ? itemsGroup : null;
		}

		public static VATGroup GetDefault () => itemsGroup;

		/// <summary>The code of the fiscal printer's tax group.</summary>
		public static string GetVATCode (Devices.FiscalPrinterTaxGroup group)
		{
			return group.ToString ();
		}
	}

	public partial class Item
	{
		public VATGroup GetVATGroup () => VATGroup.GetDefault ();

		public void SetPriceGroupPrice (PriceGroup priceGroup, double price)
		{
			if (priceGroup == PriceGroup.Wholesale)
				WholesalePrice = price;
			else
				PriceOut = price;
		}

		/// <summary>
		/// The item of the text: a bar code, code or name; a scale's bar code (prefix 2, five digits of the item's
		/// code, five of the weight in grams, a check digit) gives its quantity too. The lot and stored lot are
		/// those of the code, none here.
		/// </summary>
		public static Item GetByAny (string text, ref bool barcodeUsed, ref double codeQtty, ref string codeLot, ref long savedLotId, long? locationId)
		{
			barcodeUsed = false;
			savedLotId = -1;
			if (string.IsNullOrWhiteSpace (text))
				return null;
			text = text.Trim ();
			Item item = GetByBarCode (text);
			if (item != null) {
				barcodeUsed = true;
				return item;
			}
			if (text.Length == 13 && text [0] == '2' && text.All (char.IsDigit)) {
				item = GetByCode (text.Substring (1, 6).TrimStart ('0')) ?? GetByCode (text.Substring (1, 6));
				if (item != null) {
					barcodeUsed = true;
					codeQtty = int.Parse (text.Substring (7, 5)) / 1000.0;
					return item;
				}
			}
			return GetAll ().FirstOrDefault (i => string.Equals (i.Code, text, StringComparison.OrdinalIgnoreCase)) ?? GetByName (text);
		}
	}

	public partial class Lot
	{
		public long Id { get; set; }

		public string Name { get; set; } = string.Empty;

		public double AvailableQuantity { get; set; }

		public DateTime? ExpirationDate { get; set; }

		public DateTime? ProductionDate { get; set; }

		public string Location { get; set; } = string.Empty;

		/// <summary>The lots of the item in stock at the location.</summary>
		public static List<Lot> GetAvailable (long itemId, long locationId)
		{
			return BusinessDomain.DataAccessProvider.ExecuteList<Lot> ("SELECT LotID AS Id, Lot AS Name, Qtty AS AvailableQuantity FROM store " +
				"WHERE GoodID = @item AND ObjectID = @loc AND Qtty > 0 ORDER BY LotID", new DbParam ("item", itemId), new DbParam ("loc", locationId));
		}

		public static Lot GetByStoreId (long lotId)
		{
			return BusinessDomain.DataAccessProvider.ExecuteObject<Lot> ("SELECT LotID AS Id, Lot AS Name, SUM(Qtty) AS AvailableQuantity FROM store " +
				"WHERE LotID = @lot GROUP BY LotID, Lot", new DbParam ("lot", lotId));
		}
	}
}
