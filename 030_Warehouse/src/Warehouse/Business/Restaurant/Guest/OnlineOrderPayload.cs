using System.Linq;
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

		/// <summary>How the order reaches the customer: delivery to the address (with zone, phone) or pick-up, with the name.</summary>
		public string DeliveryText ()
		{
			OnlineOrderCustomer c = Customer ?? new OnlineOrderCustomer ();
			string where = Delivery
				? string.Join (", ", new [] { c.Address, c.Zone, c.Municipality }.Where (t => !string.IsNullOrWhiteSpace (t)))
				: Translator.GetString ("Pick-up");
			string who = string.Join (" ", new [] { c.Name, c.Phone }.Where (t => !string.IsNullOrWhiteSpace (t)));
			return Delivery ? Translator.GetString ("Delivery") + ": " + where + (who.Length > 0 ? " - " + who : string.Empty)
				: where + (who.Length > 0 ? ": " + who : string.Empty);
		}

		/// <summary>What the customer still pays on delivery: the total in the order's currency, or nothing when paid.</summary>
		public string CustomerPaysText ()
		{
			if (Paid || Total <= 0)
				return string.Empty;
			string amount = ExchangeRate > 0 && !string.IsNullOrEmpty (Currency)
				? (Total / ExchangeRate).ToString ("0.00", System.Globalization.CultureInfo.CurrentCulture) + " " + Currency
				: Entities.Currency.ToString (Total);
			return string.Format (Translator.GetString ("Customer pays {0}"), amount);
		}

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

		/// <summary>The item of the line (by its code), 0 when there is none; its name and unit price as the order gives them.</summary>
		[JsonIgnore]
		public long ItemId => Entities.Item.GetByCode (Code)?.Id ?? 0;

		[JsonIgnore]
		public string ItemName => Name;

		[JsonIgnore]
		public double UnitPrice => Price;
	}
}
