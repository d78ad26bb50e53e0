using System.Collections.Generic;
using System.Linq;

// What the kiosk (016) calls on a restaurant order.
namespace Warehouse.Business.Operations
{
	public partial class RestaurantOrder
	{
		public string PartnerName2 { get; set; } = string.Empty;

		/// <summary>The order is free of VAT.</summary>
		public bool VATExempt { get; private set; }

		/// <summary>The orders at the location.</summary>
		public static Data.Model.LazyListModel<RestaurantOrder> Get (long locationId)
		{
			return Get (null, null, null, locationId, null);
		}

		public RestaurantOrderDetail AddNewDetail ()
		{
			RestaurantOrderDetail detail = new RestaurantOrderDetail ();
			details.Add (detail);
			return detail;
		}

		public void SetVATExempt (bool exempt)
		{
			VATExempt = exempt;
			foreach (RestaurantOrderDetail detail in details)
				detail.SetVATExempt (exempt);
		}

		/// <summary>The order as a sale of all its lines (for the kitchen too: the same lines with their notes).</summary>
		public Sale CreateSale (bool toKitchen = false)
		{
			return ToSale (details);
		}

		/// <summary>The lines added since the order was last saved, as a sale (for the customer's copy too).</summary>
		public Sale CreateDeltaSale (bool toCustomer = false)
		{
			return ToSale (details.Where (d => d.DetailId < 0));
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
