/*
 * Builds an unsaved purchase from an incoming supplier waybill. The supplier is found by tax
 * number, and each good by bar code, then code, then name. Partners and items that are not found
 * are created and saved at once, even though saving the purchase is left to the caller. Result
 * reports what was created.
 */
using System.Collections.Generic;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Data;

namespace Warehouse.Business.RsGe
{
	/// <summary>
	/// Turns a supplier's waybill into a purchase (not saved): the supplier found by its tax number
	/// and the goods by bar code, code or name; those missing are created.
	/// </summary>
	public static class RsGeImport
	{
		public class Result
		{
			public Purchase Purchase { get; set; }

			public bool PartnerCreated { get; set; }

			public List<string> ItemsCreated { get; } = new List<string> ();
		}

		public static Result BuildPurchase (RsGeIncomingWaybill waybill, long locationId)
		{
			Result result = new Result ();
			// Without a tax number no lookup is made, so a new partner is always created.
			// Otherwise the non-deleted partner with that number and the lowest id is used.
			Partner partner = string.IsNullOrEmpty (waybill.SellerTin) ? null :
				BusinessDomain.DataAccessProvider.ExecuteObject<Partner> ("SELECT * FROM partners WHERE Deleted = 0 AND TaxNo = @tin ORDER BY ID LIMIT 1",
					new DbParam ("tin", waybill.SellerTin));
			if (partner == null) {
				// The name falls back to the tax number when the waybill gives none.
				partner = new Partner {
					Name = string.IsNullOrWhiteSpace (waybill.SellerName) ? waybill.SellerTin : waybill.SellerName.Trim (),
					TaxNumber = waybill.SellerTin ?? string.Empty
				}.CommitChanges ();
				result.PartnerCreated = true;
			}

			Purchase purchase = new Purchase {
				LocationId = locationId,
				PartnerId = partner.Id,
				PartnerName = partner.Name,
				Note = string.Format (Translator.GetString ("RS.GE waybill {0}"), waybill.Number)
			};
			// Only the date part of the waybill's date is kept.
			if (waybill.Date.HasValue)
				purchase.Date = waybill.Date.Value.Date;

			// A waybill with no goods gives a purchase with no lines.
			foreach (RsGeWaybillGood good in waybill.Goods ?? new List<RsGeWaybillGood> ()) {
				Item item = FindItem (good);
				if (item == null) {
					item = new Item {
						Name = good.Name.Trim (),
						BarCode = good.BarCode ?? string.Empty,
						MUnit = good.UnitName ?? string.Empty,
						PriceIn = good.Price
					}.CommitChanges ();
					result.ItemsCreated.Add (item.Name);
				}
				PurchaseDetail line = new PurchaseDetail ();
				line.SetItem (item);
				line.Quantity = good.Quantity;
				// The line takes the waybill's price, even when an existing item was matched.
				line.PriceIn = good.Price;
				purchase.Details.Add (line);
			}
			result.Purchase = purchase;
			return result;
		}

		private static Item FindItem (RsGeWaybillGood good)
		{
			Item item = null;
			if (!string.IsNullOrEmpty (good.BarCode))
				item = Item.GetByBarCode (good.BarCode) ?? Item.GetByCode (good.BarCode);
			return item ?? Item.GetByName (good.Name.Trim ());
		}
	}
}
