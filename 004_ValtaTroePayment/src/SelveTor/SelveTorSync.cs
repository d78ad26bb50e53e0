/*
 * Pushes each enabled store's products and stock to the marketplace site and brings the site's
 * orders back, one run at a time. RunAsync takes a process-wide flag and then handles each chosen
 * store in turn. It signs in with the store's user to get a client that sends a bearer token,
 * sends the products and their summed stock, and then either hands a restaurant store to
 * SelveTorOnlineOrders or imports delivered orders as sales. Every HTTP call ends in ReadAsync,
 * which turns a non-success answer into an exception carrying the site's text. The user ids
 * learned at sign-in stay in a shared dictionary that UserIdFor reads.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Data;

namespace ValtaTro.ePayment.SelveTor
{
    /// <summary>
    /// The synchronization with the SelveTor marketplace: each enabled store signs in with its user, sends
    /// its products and their stock, and (in restaurant mode) brings its online orders to the restaurant
    /// (<see cref="SelveTorOnlineOrders"/>). One run at a time.
    /// </summary>
    public static class SelveTorSync
    {
        /// <summary>
        /// 1 while a run is going, 0 otherwise. Only the compare-exchange in RunAsync sets it, and
        /// RunAsync's finally block clears it.
        /// </summary>
        private static int running;

        /// <summary>The user id each store's sign-in gave, by server and store.</summary>
        private static readonly ConcurrentDictionary<string, string> userIds = new ConcurrentDictionary<string, string>();

        public static bool IsRunning => Volatile.Read(ref running) == 1;

        /// <summary>Every enabled store: products, stock, and the online orders of the restaurant stores. Null while a run is going.</summary>
        public static Task<List<SelveTorStoreResult>> SyncAllAsync(IProgress<string> progress)
        {
            // A full run over every store, with products and stock. The address and the store list
            // are read fresh on each call.
            return RunAsync(SelveTorSyncConfig.GetConfig(), SelveTorStore.GetAll(), true, progress);
        }

        /// <summary>Only the online orders of the stores given.</summary>
        public static Task<List<SelveTorStoreResult>> SyncOnlineOrdersAsync(SelveTorSyncConfig config, List<SelveTorStore> stores)
        {
            // An orders-only run: stores not in restaurant mode are filtered out, no products are
            // sent and no progress is reported.
            return RunAsync(config, stores, false, null);
        }

        public static string UserIdFor(string server, SelveTorStore store)
        {
            // Null until a sign-in for this server and store has succeeded in this process.
            // SignInAsync builds the key from the client's BaseAddress text, which ends with the
            // slash it added, so the server given here must be in that form.
            return userIds.TryGetValue(Key(server, store), out string id) ? id : null;
        }

        /// <summary>
        /// The user is compared without case, and a null user counts as empty. For example, server
        /// "srv/" and user "Shop1" give the key "srv/|shop1".
        /// </summary>
        private static string Key(string server, SelveTorStore store) => server + "|" + (store.User ?? "").ToLowerInvariant();

        private static async Task<List<SelveTorStoreResult>> RunAsync(SelveTorSyncConfig config, List<SelveTorStore> stores, bool all, IProgress<string> progress)
        {
            // A call made while another run is going returns null at once instead of waiting.
            if (Interlocked.CompareExchange(ref running, 1, 0) != 0)
                return null;
            try
            {
                List<SelveTorStoreResult> results = new List<SelveTorStoreResult>();
                // Disabled stores are never synced, and an orders-only run keeps just the
                // restaurant stores.
                foreach (SelveTorStore store in stores.Where(s => s.Enabled && (all || s.RestaurantMode)))
                {
                    progress?.Report(string.Format(Translator.GetString("Synchronizing the store \"{0}\"..."), store.Name));
                    SelveTorStoreResult result = new SelveTorStoreResult { Store = store.Name, RestaurantMode = store.RestaurantMode };
                    // Each store has its own try and a fresh signed-in client that is disposed
                    // when the store is done. A bad address, password or data therefore only sets
                    // that store's Error and leaves its Ok false, and the other stores still run.
                    try
                    {
                        using HttpClient http = await SignInAsync(config.BaseUrl, store);
                        // Products and stock go first, so on a full run the site knows the items
                        // before any orders are read back.
                        if (all)
                            await SendItemsAsync(http, store, result);
                        // Restaurant stores always hand their orders to SelveTorOnlineOrders.
                        // Other stores import orders only on a full run, and an orders-only run
                        // never includes them anyway.
                        if (store.RestaurantMode)
                            await SelveTorOnlineOrders.SyncAsync(http, store, result);
                        else if (all)
                            await ImportOrdersAsync(http, store, result);
                        result.Ok = true;
                    }
                    catch (Exception e)
                    {
                        result.Error = e.Message;
                    }
                    results.Add(result);
                    progress?.Report(result.ToString());
                }
                return results;
            }
            finally
            {
                // Cleared even when the loop throws, so a failed run never blocks the next one.
                Volatile.Write(ref running, 0);
            }
        }

        /// <summary>A client of the site signed in as the store's user (its token on every request).</summary>
        private static async Task<HttpClient> SignInAsync(string baseUrl, SelveTorStore store)
        {
            if (string.IsNullOrWhiteSpace(baseUrl))
                throw new Exception(Translator.GetString("Enter the SelveTor address."));
            // The trailing slash matters because relative paths such as "api/public/items" are
            // resolved against the base. Without it, the address's last segment would be replaced.
            // Requests time out after 60 seconds.
            HttpClient http = CloudHttp.CreateClient(baseUrl.EndsWith('/') ? baseUrl : baseUrl + "/", TimeSpan.FromSeconds(60));
            try
            {
                string body = await SendAsync(http, HttpMethod.Post, "api/public/auth/login", new MarketLoginRequest { User = store.User, Password = store.Password });
                MarketLoginResponse login = JsonConvert.DeserializeObject<MarketLoginResponse>(body);
                // Covers both a missing token and a body that deserializes to null.
                if (string.IsNullOrEmpty(login?.Token))
                    throw new Exception(Translator.GetString("SelveTor refused the user and password."));
                // Every later request made with this client carries the token.
                http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", login.Token);
                // Kept per server and lowercased user for UserIdFor; a later sign-in of the same
                // user overwrites it.
                userIds[Key(http.BaseAddress.ToString(), store)] = login.Id;
                return http;
            }
            catch
            {
                http.Dispose();
                throw;
            }
        }

        /// <summary>The products of the store's locations (only those in stock when asked) and their stock.</summary>
        private static async Task SendItemsAsync(HttpClient http, SelveTorStore store, SelveTorStoreResult result)
        {
            List<long> locations = store.AllStockLocations();
            // An empty list fails the store before an SQL query with an empty IN list could be
            // built.
            if (locations.Count == 0)
                throw new Exception(string.Format(Translator.GetString("Choose the location of the store \"{0}\"."), store.Name));

            // One named parameter per location, so ids never enter the SQL text. For example,
            // locations 4 and 9 give "@loc0, @loc1" in the IN list below.
            DbParam[] ids = locations.Select((id, i) => new DbParam("loc" + i, id)).ToArray();
            Dictionary<long, double> stock = new Dictionary<long, double>();
            // Quantities are summed per item over all of the store's locations. An item with no
            // row gets no entry and counts as 0 below.
            using (var reader = BusinessDomain.DataAccessProvider.ExecuteReader(
                $"SELECT GoodID, SUM(Qtty) FROM store WHERE ObjectID IN ({string.Join(", ", ids.Select(p => "@" + p.ParameterName))}) GROUP BY GoodID", ids))
                while (reader.Read())
                    stock[Convert.ToInt64(reader.GetValue(0))] = Convert.ToDouble(reader.GetValue(1));

            // With OnlyInStock set, items whose summed quantity is 0 or less are left out of both
            // the product list and the stock list.
            List<Item> items = Item.GetAll().Where(i => !store.OnlyInStock || stock.GetValueOrDefault(i.Id) > 0).ToList();
            MarketItemsRequest request = new MarketItemsRequest
            {
                data = items.Select(i => new MarketItem { Code = i.Code, Name = i.Name, Category = i.GroupName, Unit = i.MUnit, Price = (decimal)i.PriceOut }).ToList()
            };
            // The answer's Data list is taken as the items the site created; a null answer or list
            // counts as 0.
            MarketItemsResponse created = JsonConvert.DeserializeObject<MarketItemsResponse>(await SendAsync(http, HttpMethod.Put, "api/public/items", request));
            result.ItemsSent = request.data.Count;
            result.ItemsCreated = created?.Data?.Count ?? 0;

            MarketAvailabilityRequest availability = new MarketAvailabilityRequest();
            // A single entry holds the amounts summed over all the locations, reported under the
            // code of the store's LocationId. The code is empty when that location is not in the
            // cache.
            availability.LocationItemAvailabilities.Add(new MarketLocationAvailability
            {
                objectCode = Location.Cache.GetById(store.LocationId)?.Code ?? "",
                ItemsAvailability = items.Select(i => new MarketItemAvailability { Code = i.Code, Amount = stock.GetValueOrDefault(i.Id), Price = (decimal)i.PriceOut }).ToList()
            });
            await PutAsync(http, "api/public/availability", availability);
            result.StockSent = items.Count;
        }

        /// <summary>
        /// A store that is not a restaurant's: the orders the site delivered since the last one here enter as sales
        /// of the store's location, paid with its payment type in the current shift; one already here (by its note) is skipped.
        /// </summary>
        private static async Task ImportOrdersAsync(HttpClient http, SelveTorStore store, SelveTorStoreResult result)
        {
            // Starts from the last delivered time, or from two days back when none has been saved
            // yet. The time is sent as UTC in round-trip ("o") format and escaped so that its ':'
            // and '+' survive in the query.
            string from = Uri.EscapeDataString(AsUtc(store.LastDelivered == DateTime.MinValue ? DateTime.UtcNow.AddDays(-2) : store.LastDelivered).ToString("o"));
            MarketOperationsResponse response = JsonConvert.DeserializeObject<MarketOperationsResponse>(await GetAsync(http, "api/public/operations?from=" + from),
                new JsonSerializerSettings { DateTimeZoneHandling = DateTimeZoneHandling.Utc });
            // A null answer or a null list imports nothing.
            foreach (MarketOperation operation in response?.Operations ?? new List<MarketOperation>())
            {
                // The note is the only link between a sale and the site's operation, and the
                // duplicate check below depends on it.
                string note = "SelveTor #" + operation.OperationId;
                if (BusinessDomain.DataAccessProvider.ExecuteScalar<long>("SELECT COUNT(*) FROM operations WHERE OperType = @type AND Note = @note",
                    new DbParam("type", (int)OperationType.Sale), new DbParam("note", note)) > 0)
                {
                    // Orders already imported count as skipped and do not move LastDelivered.
                    result.OrdersSkipped++;
                    continue;
                }
                // The sale goes to the location whose code the order names, or else to the store's
                // location. The partner is always id 1.
                Sale sale = new Sale { LocationId = Location.Cache.GetByCode(operation.ObjectCode ?? "")?.Id ?? store.LocationId, PartnerId = 1, Note = note };
                foreach (MarketOperationItem line in operation.Items)
                {
                    Item item = Item.Cache.GetByCode(line.ItemCode);
                    if (item == null)
                    {
                        // An unknown code drops only that line, with a warning; the rest of the
                        // order is still imported.
                        result.Warnings.Add(string.Format(Translator.GetString("Order {0}: there is no product with the code {1}."), operation.InvoiceNumber, line.ItemCode));
                        continue;
                    }
                    SaleDetail detail = new SaleDetail();
                    detail.SetItem(item);
                    detail.Quantity = line.Qtty;
                    detail.PriceOut = line.Price;
                    sale.Details.Add(detail);
                }
                // An order with no known products is neither saved nor counted, and LastDelivered
                // is not moved past it.
                if (sale.Details.Count == 0)
                    continue;
                sale.Commit();
                // The sale is committed before this line so that its total exists; one payment in
                // the store's payment type covers all of it.
                sale.Payments.Add(new Payment { TypeId = store.PaymentTypeId, Quantity = sale.Total, Mode = PaymentMode.Cash, Sign = 1 });
                sale.CommitPayments();
                BusinessDomain.DataAccessProvider.UpdateShiftIdSaleOperationsAndPayments(sale.Id, Shift.CURRENT_SHIFTID);
                result.OrdersImported++;
                // Saved after each order, so a run that fails part-way resumes after the last
                // imported order. Orders already imported are then caught by the note check.
                SelveTorStore.SaveLastDelivered(store.Name, operation.DateIssued);
            }
        }

        public static async Task<string> GetAsync(HttpClient http, string path)
        {
            using HttpResponseMessage response = await http.GetAsync(path);
            return await ReadAsync(response);
        }

        public static Task<string> PutAsync(HttpClient http, string path, object body)
        {
            return SendAsync(http, HttpMethod.Put, path, body);
        }

        private static async Task<string> SendAsync(HttpClient http, HttpMethod method, string path, object body)
        {
            using HttpRequestMessage request = new HttpRequestMessage(method, path)
            {
                Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")
            };
            using HttpResponseMessage response = await http.SendAsync(request);
            return await ReadAsync(response);
        }

        private static async Task<string> ReadAsync(HttpResponseMessage response)
        {
            // The body is read before the status check so that the error message can include what
            // the site answered.
            string text = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
                throw new Exception(string.Format(Translator.GetString("SelveTor answered {0}: {1}"), (int)response.StatusCode, text));
            return text;
        }

        /// <summary>The time as UTC; a time of no kind is taken as UTC already.</summary>
        public static DateTime AsUtc(DateTime time)
        {
            // Local times are converted. Unspecified and Utc times keep their clock value and are
            // only labelled UTC, so an unspecified 10:00 stays 10:00 UTC.
            return time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : DateTime.SpecifyKind(time, DateTimeKind.Utc);
        }
    }
}
