using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;

namespace Warehouse.Business.Labels
{
	/// <summary>The rows of the items, partners and documents, one dictionary of a label's fields a row; numbers in invariant form.</summary>
	public static partial class LabelRowSource
	{
		private static readonly string [] itemFields = { "Name", "Name2", "Code", "BarCode", "BarCode2", "BarCode3", "Catalog", "Catalog2", "Catalog3",
			"Description", "Unit", "MUnit", "GroupName", "PriceOut", "PriceIn", "Price", "PriceWholesale", "PriceWithoutVat", "Quantity", "Lot", "Partner", "Date" };
		private static readonly string [] partnerFields = { "Name", "Code", "City", "Address", "Telephone", "Email", "TaxNumber", "CardNumber", "Note",
			"ContactPerson", "Address2", "Telephone2", "PartnerGroup" };
		private static readonly string [] operationFields = { "DocumentNumber", "DocumentType", "Date", "Partner", "PartnerCode", "LocationName", "UserName",
			"Quantity", "Lot", "Total", "Currency", "VatAmount", "LineTotal", "Discount" };

		/// <summary>The names of the fields the source's rows hold.</summary>
		public static IEnumerable<string> Fields (LabelSource source)
		{
			switch (source) {
			case LabelSource.Items:
			case LabelSource.FirstItem:
				return itemFields;
			case LabelSource.Partners:
				return partnerFields;
			case LabelSource.Operation:
				return itemFields.Concat (operationFields).Distinct ();
			default:
				return sources.TryGetValue (source, out var reader) ? reader (new LabelFilter ()).SelectMany (r => r.Keys).Distinct () : Enumerable.Empty<string> ();
			}
		}

		/// <summary>Items, partners and documents always give rows; another source once a part registered its reader.</summary>
		public static bool IsAvailable (LabelSource source)
		{
			return source == LabelSource.Items || source == LabelSource.FirstItem || source == LabelSource.Partners ||
				source == LabelSource.Operation || sources.ContainsKey (source);
		}

		private static string Num (double value) => value.ToString ("0.00", CultureInfo.InvariantCulture);

		public static IDictionary<string, string> ItemRow (Item item, LabelPricing pricing)
		{
			var row = new Dictionary<string, string> (StringComparer.OrdinalIgnoreCase) {
				["Name"] = item.Name, ["Name2"] = item.Name2, ["Code"] = item.Code, ["BarCode"] = item.BarCode, ["BarCode2"] = item.BarCode2,
				["BarCode3"] = item.BarCode3, ["Catalog"] = item.Catalog, ["Catalog2"] = item.Catalog2, ["Catalog3"] = item.Catalog3,
				["Description"] = item.Description, ["Unit"] = item.MUnit, ["MUnit"] = item.MUnit, ["GroupName"] = item.GroupName ?? string.Empty
			};
			if (pricing != null) {
				row ["PriceOut"] = Num (item.PriceOut);
				row ["PriceIn"] = Num (item.PriceIn);
				row ["Price"] = Num (pricing.Price (item));
				row ["PriceWholesale"] = Num (item.WholesalePrice);
				// The items hold no VAT group here: the retail price stands without VAT.
				row ["PriceWithoutVat"] = Num (item.PriceOut);
			}
			return row;
		}

		/// <summary>The items the filter picks (by id, text, group, barcode), at most limit.</summary>
		public static IEnumerable<IDictionary<string, string>> ItemRows (LabelFilter filter, LabelPricing pricing, int limit)
		{
			HashSet<long> ids = new HashSet<long> (filter.PickedIds ());
			return Item.GetAll (filter.GroupId > 0 ? filter.GroupId : null)
				.Where (i => ids.Count == 0 || ids.Contains (i.Id))
				.Where (i => !filter.OnlyWithBarcode || !string.IsNullOrWhiteSpace (i.BarCode))
				.Where (i => Contains (filter.Text, i.Name, i.Code, i.BarCode))
				.Take (Math.Max (1, limit)).Select (i => ItemRow (i, pricing));
		}

		private static bool Contains (string text, params string [] values)
		{
			return string.IsNullOrWhiteSpace (text) || values.Any (v => v != null && v.Contains (text.Trim (), StringComparison.OrdinalIgnoreCase));
		}

		public static IDictionary<string, string> PartnerRow (Partner partner)
		{
			return new Dictionary<string, string> (StringComparer.OrdinalIgnoreCase) {
				["Name"] = partner.Name, ["Code"] = partner.Code, ["City"] = partner.City, ["Address"] = partner.Address,
				["Telephone"] = partner.Telephone, ["Email"] = partner.Email, ["TaxNumber"] = partner.TaxNumber, ["CardNumber"] = partner.CardNumber,
				["Note"] = partner.Note, ["ContactPerson"] = partner.LiablePerson, ["Address2"] = string.Empty, ["Telephone2"] = string.Empty,
				["PartnerGroup"] = partner.GroupName ?? string.Empty
			};
		}

		/// <summary>One row a line of the document: the line's item with the document's fields, Quantity as the copies a line needs.</summary>
		public static IEnumerable<IDictionary<string, string>> OperationRows (Operation operation, LabelPricing pricing, int limit)
		{
			if (operation.DetailsBase == null || operation.DetailsBase.Count == 0)
				operation.LoadDetails ();
			Partner partner = Partner.Cache.GetById (operation.PartnerId);
			foreach (OperationDetail detail in operation.DetailsBase.Cast<OperationDetail> ().Where (d => d.ItemId > 0).Take (Math.Max (1, limit))) {
				Item item = Item.Cache.GetById (detail.ItemId);
				IDictionary<string, string> row = item != null ? ItemRow (item, pricing) :
					new Dictionary<string, string> (StringComparer.OrdinalIgnoreCase) { ["Name"] = detail.ItemName, ["Code"] = detail.ItemCode };
				row ["DocumentNumber"] = operation.FormattedOperationNumber;
				row ["DocumentType"] = operation.OperationType.ToString ();
				row ["Date"] = operation.Date.ToString ("d", CultureInfo.CurrentCulture);
				row ["Partner"] = partner?.Name ?? operation.PartnerName;
				row ["PartnerCode"] = partner?.Code ?? string.Empty;
				row ["LocationName"] = operation.Location;
				row ["UserName"] = User.Cache.GetById (operation.UserId)?.Name ?? string.Empty;
				row ["Quantity"] = detail.Quantity.ToString (CultureInfo.InvariantCulture);
				row ["Lot"] = detail.Lot;
				row ["Discount"] = detail.Discount.ToString (CultureInfo.InvariantCulture);
				row ["LineTotal"] = Num (detail.GetTotal (detail.TotalsPriceType));
				row ["Total"] = Num (operation.Total);
				row ["VatAmount"] = Num (operation.VAT);
				yield return row;
			}
		}

		/// <summary>The rows of the source the filter picks (a document's lines come from <see cref="OperationRows"/>).</summary>
		public static IEnumerable<IDictionary<string, string>> Rows (LabelSource source, LabelFilter filter, bool withPrice)
		{
			switch (source) {
			case LabelSource.Items:
				return ItemRows (filter, withPrice ? new LabelPricing (-1) : null, int.MaxValue);
			case LabelSource.FirstItem:
				return ItemRows (filter, withPrice ? new LabelPricing (-1) : null, 1);
			case LabelSource.Partners:
				HashSet<long> ids = new HashSet<long> (filter.PickedIds ());
				return Partner.GetAll (filter.GroupId > 0 ? filter.GroupId : null)
					.Where (p => ids.Count == 0 || ids.Contains (p.Id))
					.Where (p => Contains (filter.Text, p.Name, p.Code, p.CardNumber)).Select (PartnerRow);
			default:
				return sources.TryGetValue (source, out var reader) ? reader (filter) : Enumerable.Empty<IDictionary<string, string>> ();
			}
		}

		/// <summary>Items or partners whose name, code or barcode holds the text, for the picker.</summary>
		public static IEnumerable<LabelPick> Pick (LabelSource source, string text, long? groupId, int limit)
		{
			IEnumerable<LabelPick> picks = source == LabelSource.Partners
				? Partner.GetAll (groupId).Select (p => new LabelPick (p.Id, p.Code, p.Name, p.CardNumber))
				: Item.GetAll (groupId).Select (i => new LabelPick (i.Id, i.Code, i.Name, i.BarCode));
			return picks.Where (p => Contains (text, p.Name, p.Code, p.BarCode)).Take (limit);
		}
	}

	/// <summary>An item or partner offered by <see cref="LabelRowSource.Pick"/>.</summary>
	public class LabelPick
	{
		public LabelPick (long id, string code, string name, string barCode)
		{
			Id = id;
			Code = code;
			Name = name;
			BarCode = barCode;
		}

		public long Id { get; }

		public string Code { get; }

		public string Name { get; }

		public string BarCode { get; }
	}

	/// <summary>The prices of a label's rows at a location (-1: none in particular).</summary>
	public class LabelPricing
	{
		public LabelPricing (long locationId)
		{
			LocationId = locationId;
		}

		public long LocationId { get; }

		/// <summary>The item's sale price; the core knows no location discounts, so it is the retail price.</summary>
		public double Price (Item item) => item.PriceOut;
	}

	/// <summary>Fills a label's <c>{{Field}}</c> tokens from a row.</summary>
	public static class LabelRowBinder
	{
		private static readonly Regex token = new Regex (@"\{\{\s*([^{}]+?)\s*\}\}");

		/// <summary>A copy of the definition with each token replaced by the row's value (field names without regard to case); an element whose HideIfEmpty field is empty in the row is left out. Without a row, a copy as it is.</summary>
		public static LabelDefinition Resolve (LabelDefinition definition, IDictionary<string, string> row)
		{
			LabelDefinition copy = LabelDefinition.Parse (LabelDefinition.Serialise (definition));
			if (row == null)
				return copy;
			var values = new Dictionary<string, string> (row, StringComparer.OrdinalIgnoreCase);
			foreach (LabelElement element in copy.Elements) {
				if (string.IsNullOrEmpty (element.Text))
					continue;
				element.Text = token.Replace (element.Text, m => values.TryGetValue (m.Groups [1].Value, out string v) ? v ?? string.Empty : m.Value);
			}
			foreach (LabelElement element in copy.Elements.ToList ()) {
				if (!string.IsNullOrEmpty (element.HideIfEmpty) && string.IsNullOrWhiteSpace (values.GetValueOrDefault (element.HideIfEmpty.Trim ())))
					copy.Elements.Remove (element);
			}
			return copy;
		}
	}
}
