using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Restaurant.Guest;
using Warehouse.Data;

namespace ValtaTro.ePayment.SelveTor {

	/// <summary>
	/// Orders from SelveTor. Each one becomes a request on the store's table for online orders, and the status
	/// of that request is sent back to the site.
	/// </summary>
	internal static class SelveTorOnlineOrders
	{
		private const string SourceName = "SelveTor";

		static readonly TimeSpan Window = TimeSpan.FromDays(2);

		//The catalog id is found through the catalogs search by the user who started the session, once per server
		//and user, and remembered.
		static readonly Dictionary<string, string> catalogs = new Dictionary<string, string>();

		/// <summary>
		/// ClientRef of the request for an order.
		/// </summary>
		static string ClientRef(string orderId) {
			// The prefix keeps these refs apart from other sources; the same order id always maps
			// to the same request, which is how Bring finds it again.
			return "axm:" + orderId;
		}

		/// <summary>
		/// Brings the online orders of one store in as requests and sends their statuses back to the site.
		/// </summary>
		public static async Task SyncAsync(HttpClient http, SelveTorStore store, SelveTorStoreResult result) {
			// Checked before any call to the site, so a store without the table makes no requests
			// at all.
			if (Location.Cache.GetById(store.OrdersTableId) == null) {
				throw new Exception(Translator.GetString("The store has no table for online orders."));
			}

			string catalogId = await CatalogIdAsync(http, store);
			List<MarketOrder> orders = await FetchAsync(http, catalogId);

			GuestRequestStore requests = new GuestRequestStore();
			Dictionary<string, (string Zone, string Municipality)> zones = null;

			foreach (MarketOrder order in orders) {
				// One bad order adds a warning and the rest still come in.
				try {
					//The zones are only read once an order has a delivery zone
					if (zones == null && order.Customer?.DeliveryZoneId != null) {
						zones = await ZonesAsync(http, catalogId, result);
					}
					Bring(requests, store, order, zones, result);
				} catch (Exception e) {
					result.Warnings.Add(string.Format(Translator.GetString("Order {0} was not imported: {1}"),
						order.OrderNumber, e.Message));
				}
			}

			//Only after bringing them in
			await PushStatusesAsync(http, store, catalogId, requests, orders, result);
		}

		//=====================================================================================================
		//THE STORE
		/// <summary>
		/// The catalog id comes from the catalogs search, by the user who started the session (the userId).
		/// 
		/// It is first searched by the store name, that is usually enough, and then through the whole search,
		/// because the search box is not guaranteed to find the store by its name.
		/// </summary>
		async static Task<string> CatalogIdAsync(HttpClient http, SelveTorStore store) {
			// The cache key holds the server as well, so one user on two servers gets two entries.
			string server = http.BaseAddress?.ToString() ?? "";
			string userId = SelveTorSync.UserIdFor(server, store);
			if (string.IsNullOrEmpty(userId)) {
				throw new Exception(Translator.GetString("SelveTor did not say which user started the session."));
			}

			string key = server + "|" + userId;
			// A found catalog id is kept for the life of the process, and only successful lookups
			// are stored.
			if (catalogs.TryGetValue(key, out string known)) {
				return known;
			}

			MarketCatalog catalog = null;
			string name = (store.Name ?? "").Trim();
			if (name.Length > 0) {
				// Only the first page of the name search is read.
				List<MarketCatalog> byName = await SearchAsync(http, name, 1);
				catalog = byName.FirstOrDefault(c => Mine(c, userId));
			}

			//Max 50 pages of 100 stores
			for (int page = 1; catalog == null && page <= 50; page++) {
				List<MarketCatalog> all = await SearchAsync(http, "", page);
				catalog = all.FirstOrDefault(c => Mine(c, userId));
				// A page shorter than 100 is the last one, so the loop stops early.
				if (all.Count < 100) {
					break;
				}
			}

			if (catalog == null) {
				throw new Exception(string.Format(Translator.GetString("The SelveTor user {0} has no store."), store.User));
			}

			catalogs[key] = catalog.Id;
			return catalog.Id;
		}

		static bool Mine(MarketCatalog c, string userId) {
			return c != null && !string.IsNullOrEmpty(c.Id) && string.Equals(c.UserId, userId, StringComparison.OrdinalIgnoreCase);
		}

		async static Task<List<MarketCatalog>> SearchAsync(HttpClient http, string text, int page) {
			string path = "api/public/catalogs/search?Pagination.PageSize=100&Pagination.PageNumber=" + page
				+ (text.Length > 0 ? "&Search=" + Uri.EscapeDataString(text) : string.Empty);
			MarketCatalogsPage result = Newtonsoft.Json.JsonConvert.DeserializeObject<MarketCatalogsPage>(await SelveTorSync.GetAsync(http, path));
			return result?.Data ?? new List<MarketCatalog>();
		}

		//=====================================================================================================
		//THE ORDERS
		/// <summary>
		/// Orders of the window that are awaiting payment, confirmed, processing or cancelled.
		/// </summary>
		async static Task<List<MarketOrder>> FetchAsync(HttpClient http, string catalogId) {
			List<MarketOrder> all = new List<MarketOrder>();
			DateTime since = DateTime.UtcNow.Subtract(Window);
			string from = Uri.EscapeDataString(since.ToString("o", CultureInfo.InvariantCulture));

			// At most 20 pages of 100, so no more than 2000 orders per sync.
			for (int page = 1; page <= 20; page++) {
				string path = "api/public/catalogs/" + Uri.EscapeDataString(catalogId) + "/orders"
					+ "?Statuses=AwaitingPayment&Statuses=Confirmed&Statuses=Processing&Statuses=Cancelled"
					+ $"&FromDate={from}&SortOrder=asc&Pagination.PageNumber={page}&Pagination.PageSize=100";
				string body = await SelveTorSync.GetAsync(http, path);
				//The dates are read as UTC
				MarketOrdersPage response = Newtonsoft.Json.JsonConvert.DeserializeObject<MarketOrdersPage>(body,
					new Newtonsoft.Json.JsonSerializerSettings {
						DateTimeZoneHandling = Newtonsoft.Json.DateTimeZoneHandling.Utc
					});
				// An empty page ends the loop even when TotalPages says there are more.
				if (response?.Data == null || response.Data.Count == 0) {
					break;
				}
				all.AddRange(response.Data);
				if (page >= response.TotalPages) {
					break;
				}
			}

			return all;
		}

		//=====================================================================================================
		//BRINGING THEM IN
		/// <summary>
		/// One request per order on the store's table for online orders. An order that already has a request is
		/// not created again.
		/// </summary>
		static void Bring(GuestRequestStore requests, SelveTorStore store, MarketOrder order,
			Dictionary<string, (string Zone, string Municipality)> zones, SelveTorStoreResult result) {
			GuestRequestRow existing = requests.FindByClientRef(GuestRequestKind.OnlineOrder, ClientRef(order.Id));
			DateTime now = BusinessDomain.Now;

			//Already here: if it was cancelled on the site while still pending, the request is withdrawn.
			if (existing != null) {
				if (order.Status == "Cancelled" && existing.State == GuestRequestState.Pending) {
					// Handle's result counts only a withdrawal that actually happened.
					if (requests.Handle(existing.Id, GuestRequestState.Withdrawn, 0, Translator.GetString("Cancelled in SelveTor"), now)) {
						result.OrdersWithdrawn++;
					}
				}
				return;
			}

			//Only the ones it makes sense for the restaurant to take
			if (order.Status != "AwaitingPayment" && order.Status != "Confirmed") {
				return;
			}

			OnlineOrderPayload payload = ToPayload(store, order, zones);
			// For example, number 1042 with customer Ana gives "1042 · Ana"; with no name, just
			// "1042".
			string temporaryName = string.IsNullOrWhiteSpace(payload.Customer.Name)
				? payload.Number
				: payload.Number + " · " + payload.Customer.Name;
			requests.Create(store.OrdersTableId, GuestRequestKind.OnlineOrder, ClientRef(order.Id), "", payload.ToJson(), temporaryName, now);
			result.OrdersImported++;
		}

		static OnlineOrderPayload ToPayload(SelveTorStore store, MarketOrder order, Dictionary<string, (string Zone, string Municipality)> zones) {
			MarketOrderCustomer c = order.Customer ?? new MarketOrderCustomer();
			(string Zone, string Municipality) where = default;
			if (zones != null && !string.IsNullOrEmpty(c.DeliveryZoneId)) {
				// Keys are lowercased when the map is built, so the id is lowercased here to
				// match.
				zones.TryGetValue(c.DeliveryZoneId.ToLowerInvariant(), out where);
			}
			// With no zone found, the municipality alone is looked up under "m:" plus its id,
			// leaving Zone empty.
			if (string.IsNullOrEmpty(where.Municipality) && zones != null && !string.IsNullOrEmpty(c.MunicipalityId)) {
				zones.TryGetValue("m:" + c.MunicipalityId.ToLowerInvariant(), out where);
			}

			bool online = order.Payment == "OnlinePayment";
			return new OnlineOrderPayload {
				Source = SourceName,
				Store = store.Name,
				ExternalId = order.Id,
				Number = order.OrderNumber ?? "",
				CreatedAt = SelveTorSync.AsUtc(order.CreatedAt),
				Status = order.Status ?? "",
				PaymentMethod = PaymentName(order),
				Paid = order.Status == "Confirmed" || (online && order.PaymentInfo?.Status == "Paid"),
				Delivery = string.Equals(c.DeliveryType, "Delivery", StringComparison.OrdinalIgnoreCase),
				Customer = new OnlineOrderCustomer {
					Name = c.Name ?? "",
					BuyerName = c.BuyerName ?? "",
					Phone = c.PhoneNumber ?? "",
					Whatsapp = c.WhatsappNumber ?? "",
					Email = c.Email ?? "",
					Address = c.Address ?? "",
					Zone = where.Zone ?? "",
					Municipality = where.Municipality ?? "",
					Latitude = c.Latitude,
					Longitude = c.Longitude
				},
				Note = c.Note ?? "",
				Currency = order.Currency ?? "",
				ExchangeRate = (double) order.ExchangeRate,
				DeliveryPrice = (double) order.DeliveryPrice,
				Total = (double) order.TotalPrice,
				Lines = (order.Products ?? new List<MarketOrderProduct>()).Select(p => new OnlineOrderLine {
					Code = (p.ProductCode ?? "").Trim(),
					Name = string.IsNullOrWhiteSpace(p.ProductName) ? (p.ProductCode ?? "") : p.ProductName,
					Quantity = (double) p.Quantity,
					Price = (double) p.Price
				}).ToList()
			};
		}

		/// <summary>
		/// How the order is paid: online payments show their provider when there is one, the others are settled
		/// over WhatsApp.
		/// </summary>
		static string PaymentName(MarketOrder order) {
			switch (order.Payment) {
				case "OnlinePayment":
					return Translator.GetString("Online payment")
						+ (string.IsNullOrWhiteSpace(order.PaymentInfo?.Provider) ? "" : " (" + order.PaymentInfo.Provider + ")");

				case "Cash":
					return Translator.GetString("Cash") + " · WhatsApp";

				case "BankTransfer":
					return Translator.GetString("Bank transfer") + " · WhatsApp";

				case "ForeignPayment":
					return Translator.GetString("Foreign currency payment") + " · WhatsApp";

				default:
					return "WhatsApp";
			}
		}

		/// <summary>
		/// Zone and municipality names of the store by zone id, and the municipality alone by "m:" plus its id.
		/// </summary>
		async static Task<Dictionary<string, (string Zone, string Municipality)>> ZonesAsync(HttpClient http, string catalogId, SelveTorStoreResult result) {
			Dictionary<string, (string Zone, string Municipality)> map = new Dictionary<string, (string Zone, string Municipality)>();
			try {
				string body = await SelveTorSync.GetAsync(http, "api/public/catalogs/" + Uri.EscapeDataString(catalogId) + "/municipalities");
				List<MarketMunicipality> municipalities = Newtonsoft.Json.JsonConvert.DeserializeObject<List<MarketMunicipality>>(body) ?? new List<MarketMunicipality>();
				foreach (MarketMunicipality m in municipalities) {
					if (!string.IsNullOrEmpty(m.Id)) {
						// The municipality entry has an empty zone; zone ids and "m:" keys cannot
						// collide because of the prefix.
						map["m:" + m.Id.ToLowerInvariant()] = ("", m.Name ?? "");
					}
					foreach (MarketDeliveryZone z in m.DeliveryZones ?? new List<MarketDeliveryZone>()) {
						if (!string.IsNullOrEmpty(z.Id)) {
							map[z.Id.ToLowerInvariant()] = (z.Name ?? "", m.Name ?? "");
						}
					}
				}
			} catch (Exception e) {
				result.Warnings.Add(string.Format(Translator.GetString("The delivery zones could not be read: {0}"), e.Message));
			}
			return map;
		}

		//=====================================================================================================
		//THE STATUS GOES BACK TO THE SITE
		/// <summary>
		/// An accepted request takes the order through Confirmed to Processing, and to Delivered once its bill has been
		/// paid. A rejected request cancels the order. An order cancelled on the site is not pushed again.
		/// </summary>
		async static Task PushStatusesAsync(HttpClient http, SelveTorStore store, string catalogId, GuestRequestStore requests, List<MarketOrder> orders, SelveTorStoreResult result) {
			// Grouping by id keeps a duplicate order across pages from throwing in ToDictionary;
			// the first status seen wins.
			Dictionary<string, string> marketStatus = orders.GroupBy(o => o.Id).ToDictionary(g => g.Key, g => g.First().Status);

			//One day more than the window of the orders
			DateTime since = BusinessDomain.Now.Subtract(Window).AddDays(-1);
			foreach (GuestRequestRow request in requests.ForKind(GuestRequestKind.OnlineOrder, since)) {
				if (request.State != GuestRequestState.Accepted && request.State != GuestRequestState.Rejected) {
					continue;
				}
				OnlineOrderPayload payload = OnlineOrderPayload.FromJson(request.Payload);
				if (payload == null || payload.Source != SourceName || payload.Store != store.Name) {
					continue;
				}
				// Delivered and Cancelled are final, so these requests are skipped for good.
				if (payload.PushedStatus == "Delivered" || payload.PushedStatus == "Cancelled") {
					continue;
				}
				// current stays null when the order was not fetched, so RejectAsync sends
				// Cancelled and AcceptedAsync sends both Confirmed and Processing.
				marketStatus.TryGetValue(payload.ExternalId, out string current);
				string before = payload.PushedStatus;

				try {
					string wanted = request.State == GuestRequestState.Rejected
						? await RejectAsync(http, catalogId, payload, current)
						: await AcceptedAsync(http, catalogId, request, payload, current);

					// The payload is saved only when the pushed status changes; if a PUT throws,
					// nothing is saved and the same step is tried on the next sync.
					if (wanted != null && wanted != before) {
						payload.PushedStatus = wanted;
						requests.UpdatePayload(request.Id, payload.ToJson());
						result.StatusesSent++;
					}
				} catch (Exception e) {
					result.Warnings.Add(string.Format(Translator.GetString("Order {0}: the status could not be sent: {1}"), payload.Number, e.Message));
				}
			}
		}

		async static Task<string> RejectAsync(HttpClient http, string catalogId, OnlineOrderPayload payload, string current) {
			if (current != "Cancelled") {
				await SetStatusAsync(http, catalogId, payload.ExternalId, "Cancelled");
			}
			return "Cancelled";
		}

		async static Task<string> AcceptedAsync(HttpClient http, string catalogId, GuestRequestRow request, OnlineOrderPayload payload, string current) {
			//Cancelled on the site
			if (current == "Cancelled") {
				// Returning Cancelled stores it as final, so the order is not pushed again.
				return "Cancelled";
			}

			// An empty PushedStatus means nothing was sent yet; afterwards only the Processing to
			// Delivered step remains.
			if (string.IsNullOrEmpty(payload.PushedStatus)) {
				//AwaitingPayment → Confirmed → Processing; an order that is already Confirmed goes straight to Processing.
				if (current == "AwaitingPayment") {
					await SetStatusAsync(http, catalogId, payload.ExternalId, "Confirmed");
				}
				// Skipping Processing when the site already has it avoids sending the same status
				// twice.
				if (current != "Processing") {
					await SetStatusAsync(http, catalogId, payload.ExternalId, "Processing");
				}
				// Set before the Delivered check so that, in the same pass, a paid order can move
				// on to Delivered.
				payload.PushedStatus = "Processing";
			}

			//Processing → Delivered when the order bill has been paid
			if (payload.PushedStatus == "Processing" && IsDelivered(request, payload)) {
				await SetStatusAsync(http, catalogId, payload.ExternalId, "Delivered");
				return "Delivered";
			}

			return payload.PushedStatus;
		}

		/// <summary>
		/// Delivered when the table's order for the partner of the request has been paid: no lines left at the table, a
		/// sale to the partner posted after the request was accepted. If an order of the table for that partner has been
		/// deleted, nothing moves.
		/// </summary>
		static bool IsDelivered(GuestRequestRow request, OnlineOrderPayload payload) {
			// PartnerId 1 and below never counts, and without AcceptedAt there is no time to
			// compare the order document against.
			if (payload.PartnerId <= 0 || payload.PartnerId == 1 || payload.AcceptedAt.HasValue == false) {
				return false;
			}
			DataProvider database = BusinessDomain.DataAccessProvider;

			DbParam loc = new DbParam("loc", request.LocationId);
			DbParam partner = new DbParam("partner", payload.PartnerId);
			//A deleted order of the table for that partner
			if (Count(database.ExecuteScalar("SELECT COUNT(*) FROM operations WHERE OperType = @type AND ObjectID = @loc AND PartnerID = @partner",
				new DbParam("type", (int) OperationType.DeleteOrder), loc, partner)) > 0) {
				// Any deleted order for this table and partner blocks Delivered, whatever its
				// time.
				return false;
			}

			// The table's order is kept in waiterorders (018) until it is paid as a sale (at the stock location, not the
			// table): delivered once the partner's lines have left the table and a sale of the partner came after.
			return Count(database.ExecuteScalar("SELECT COUNT(*) FROM waiterorders WHERE TableID = @loc AND PartnerID = @partner AND Qtty <> 0", loc, partner)) == 0
				&& Count(database.ExecuteScalar("SELECT COUNT(*) FROM operations WHERE OperType = @type AND PartnerID = @partner AND UserRealTime >= @since",
				new DbParam("type", (int) OperationType.Sale), partner, new DbParam("since", payload.AcceptedAt.Value))) > 0;
		}

		static long Count(object value) {
			// ExecuteScalar can give null or DBNull; both count as zero.
			return value == null || value == DBNull.Value ? 0L : Convert.ToInt64(value, CultureInfo.InvariantCulture);
		}

		async static Task SetStatusAsync(HttpClient http, string catalogId, string orderId, string status) {
			string path = $"api/public/catalogs/{Uri.EscapeDataString(catalogId)}/orders/{Uri.EscapeDataString(orderId)}/status";
			await SelveTorSync.PutAsync(http, path, new MarketOrderStatusRequest { Status = status });
		}
	}
}
