using System.Collections.Generic;
using System.Linq;

// What the kiosk (016) calls on a restaurant order (its second names, new lines and VAT exemption are the sale's:
// a restaurant order is a Sale<RestaurantOrderDetail>).
namespace Warehouse.Business.Operations
{
	public partial class RestaurantOrder
	{
		/// <summary>The orders at the location.</summary>
		public static Data.Model.LazyListModel<RestaurantOrder> Get (long locationId)
		{
			return Get (null, null, null, locationId, null);
		}

		/// <summary>The order as a sale of all its lines (for the kitchen too: the same lines with their notes).</summary>
		public Sale CreateSale (bool toKitchen = false)
		{
			return ToSale (details);
		}

		/// <summary>The lines added since the order was last saved, as a sale (for the customer's copy too); a new line at zero (cancelled) is none.</summary>
		public Sale CreateDeltaSale (bool toCustomer = false)
		{
			return ToSale (details.Where (d => d.DetailId < 0 && !Data.Number.IsZero (d.Quantity)));
		}

		private Sale ToSale (IEnumerable<RestaurantOrderDetail> lines)
		{
			Sale sale = new Sale ();
			CopyHeaderTo (sale);
			sale.PartnerCode = PartnerCode;
			sale.PartnerName2 = PartnerName2;
			foreach (RestaurantOrderDetail detail in lines) {
				SaleDetail line = sale.AddNewDetail ();
				line.Populate (detail, true);
				line.Note = detail.Note;
			}
			return sale;
		}
	}
}
