using System;
using System.Collections;
using System.Linq;
using Newtonsoft.Json.Linq;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Data;

namespace Warehouse.Business.RsGe
{
	/// <summary>Builds a waybill from a document: its name, the details proposed and what is sent to RS.GE.</summary>
	public static class WaybillBuilder
	{
		/// <summary>The RS.GE unit "other", sent with the unit's name as text.</summary>
		private const int OtherUnit = 99;

		public static string DocumentName (OperationType type, long acct)
		{
			string format;
			switch (type) {
			case OperationType.Sale:
				format = Translator.GetString ("Sale {0}");
				break;
			case OperationType.Transfer:
				format = Translator.GetString ("Transfer {0}");
				break;
			case OperationType.Purchase:
				format = Translator.GetString ("Purchase {0}");
				break;
			default:
				format = Translator.GetString ("Document {0}");
				break;
			}
			return string.Format (format, Operation.GetFormattedOperationNumber (acct));
		}

		/// <summary>A Georgian tax number: 9 digits for a company, 11 for a person.</summary>
		public static bool IsValidTin (string tin)
		{
			return tin != null && (tin.Length == 9 || tin.Length == 11) && tin.All (c => c >= '0' && c <= '9');
		}

		/// <summary>The tax number of the partner; empty when it has none.</summary>
		public static string GetBuyerTin (long partnerId)
		{
			return (partnerId > 0 ? Partner.Cache.GetById (partnerId)?.TaxNumber : null)?.Trim () ?? string.Empty;
		}

		/// <summary>
		/// The details proposed for a document: from this company at the location's address, to the
		/// buyer of a sale (to this company for a transfer), with the configured transport and type.
		/// </summary>
		public static RsGeWaybillDetails Defaults (Operation operation, OperationType type, RsGeConfig config)
		{
			CompanyRecord company = BusinessDomain.CurrentCompany ?? CompanyRecord.GetDefault ();
			config.GetLocationAddresses ().TryGetValue (operation.LocationId, out string address);
			RsGeWaybillDetails details = new RsGeWaybillDetails {
				FromName = company?.Name ?? string.Empty,
				FromTin = company?.TaxNumber ?? string.Empty,
				FromAddress = string.IsNullOrWhiteSpace (address) ? company?.Address ?? string.Empty : address,
				TransportTypeId = config.TransportTypeId,
				CarNumber = config.CarNumber ?? string.Empty,
				DriverTin = config.DriverTin ?? string.Empty,
				WaybillType = type == OperationType.Transfer ? config.TransferWaybillType : config.SaleWaybillType
			};
			details.DriverName = config.GetRecentVehicles ().FirstOrDefault (v => v.Item2.Length > 0 && v.Item2 == details.DriverTin).Item3 ?? string.Empty;
			if (type == OperationType.Transfer) {
				details.ToName = details.FromName;
				details.ToTin = details.FromTin;
			} else {
				Partner partner = Partner.Cache.GetById (operation.PartnerId);
				details.ToName = partner?.Name ?? operation.PartnerName;
				details.ToTin = partner?.TaxNumber?.Trim () ?? string.Empty;
				details.ToAddress = partner?.Address ?? string.Empty;
			}
			return details;
		}

		/// <summary>The waybill RS.GE is sent for the document with the confirmed details; id 0 makes a new one.</summary>
		public static JObject Build (Operation operation, OperationType type, RsGeWaybillDetails details, RsGeConfig config, long waybillId)
		{
			var map = config.GetUnitMap ();
			var units = config.GetServiceUnits ();
			JArray goods = new JArray ();
			foreach (OperationDetail line in (IList) operation.DetailsBase) {
				Item item = Item.Cache.GetById (line.ItemId);
				string unit = item?.MUnit?.Trim () ?? string.Empty;
				if (!map.TryGetValue (unit, out int unitId) || unitId <= 0)
					unitId = units.FirstOrDefault (u => string.Equals (u.Value, unit, StringComparison.CurrentCultureIgnoreCase)).Key;
				if (unitId <= 0)
					unitId = OtherUnit;
				goods.Add (new JObject {
					["name"] = line.ItemName.Length > 0 ? line.ItemName : item?.Name ?? string.Empty,
					["barCode"] = string.IsNullOrEmpty (item?.BarCode) ? item?.Code ?? line.ItemCode : item.BarCode,
					["unitId"] = unitId,
					["unitName"] = unitId == OtherUnit ? unit : string.Empty,
					["quantity"] = line.Quantity,
					["price"] = type == OperationType.Transfer ? line.PriceIn : line.PriceOut + line.VAT
				});
			}
			return new JObject {
				["id"] = waybillId,
				["type"] = details.WaybillType,
				["sellerTin"] = details.FromTin,
				["sellerName"] = details.FromName,
				["startAddress"] = details.FromAddress,
				["buyerTin"] = details.ToTin,
				["buyerName"] = details.ToName,
				["endAddress"] = details.ToAddress,
				["transportTypeId"] = details.TransportTypeId,
				["carNumber"] = details.CarNumber,
				["driverTin"] = details.DriverTin,
				["driverName"] = details.DriverName,
				["beginDate"] = details.TransportDate ?? BusinessDomain.Now,
				["comment"] = details.Note,
				["documentNumber"] = DocumentName (type, operation.Id),
				["goods"] = goods
			};
		}
	}
}
