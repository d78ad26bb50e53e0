using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Warehouse.Business.Restaurant.Guest
{
	/// <summary>An online shop's order as a guest request carries it (the request's payload, JSON).</summary>
	public class OnlineOrderPayload
	{
		/// <summary>The shop it came from (e.g. the marketplace's name) and the store of it.</summary>
		public string Source { get; set; } = string.Empty;
		public string Store { get; set; } = string.Empty;
		public string ExternalId { get; set; } = string.Empty;
		public string Number { get; set; } = string.Empty;
		public DateTime CreatedAt { get; set; }
		/// <summary>The order's status at the shop when it came in.</summary>
		public string Status { get; set; } = string.Empty;
		public string PaymentMethod { get; set; } = string.Empty;
		public bool Paid { get; set; }
		public bool Delivery { get; set; }
		public OnlineOrderCustomer Customer { get; set; } = new OnlineOrderCustomer ();
		public string Note { get; set; } = string.Empty;
		public string Currency { get; set; } = string.Empty;
		public double ExchangeRate { get; set; }
		public double DeliveryPrice { get; set; }
		public double Total { get; set; }
		public List<OnlineOrderLine> Lines { get; set; } = new List<OnlineOrderLine> ();
		/// <summary>The last status sent back to the shop; empty before the first.</summary>
		public string PushedStatus { get; set; } = string.Empty;
		/// <summary>The partner the order was taken for, and when (set as the restaurant accepts it).</summary>
		public long PartnerId { get; set; }
		public DateTime? AcceptedAt { get; set; }

		public string ToJson ()
		{
			return JsonConvert.SerializeObject (this);
		}

		/// <summary>The payload of the text, or null when it is not one.</summary>
		public static OnlineOrderPayload FromJson (string json)
		{
			if (string.IsNullOrWhiteSpace (json))
				return null;
			try {
				return JsonConvert.DeserializeObject<OnlineOrderPayload> (json);
			} catch (JsonException) {
				return null;
			}
		}
	}

	public class OnlineOrderCustomer
	{
		public string Name { get; set; } = string.Empty;
		public string BuyerName { get; set; } = string.Empty;
		public string Phone { get; set; } = string.Empty;
		public string Whatsapp { get; set; } = string.Empty;
		public string Email { get; set; } = string.Empty;
		public string Address { get; set; } = string.Empty;
		public string Zone { get; set; } = string.Empty;
		public string Municipality { get; set; } = string.Empty;
		public double? Latitude { get; set; }
		public double? Longitude { get; set; }
	}

	public class OnlineOrderLine
	{
		public string Code { get; set; } = string.Empty;
		public string Name { get; set; } = string.Empty;
		public double Quantity { get; set; }
		public double Price { get; set; }
	}
}
