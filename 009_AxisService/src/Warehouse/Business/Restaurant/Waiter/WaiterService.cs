/*
 * Serves the waiter app from two tables. In waiterorders each ordered line is one row tagged with
 * its table, partner and waiter. Waitersoldout holds the ids of items that are not on sale. A
 * table's order is all of its rows, and its waiter is the highest user id among them. In Office
 * mode only that waiter may add to the table or hand it over. Save prices lines against current
 * items and sold-out ids, writes them in one transaction when asked, and reloads the order through
 * LoadOrders.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Business.Restaurant.Waiter
{
	/// <summary>
	/// The restaurant rules behind the waiter app: the open orders of the tables (table waiterorders, one
	/// row per ordered line) and the sold-out items (table waitersoldout).
	/// </summary>
	public static class WaiterService
	{
		private static DataProvider Db => BusinessDomain.DataAccessProvider;

		/// <summary>
		/// Returns one object with everything the app needs at start: the user, the mode's name,
		/// all items, tables and sold-out ids. The user's name is null when the id is unknown.
		/// </summary>
		public static object Bootstrap (long userId, WaiterOrderingMode mode)
		{
			User user = User.GetById (userId);
			return new {
				user = new { id = userId, name = user?.Name },
				mode = mode.ToString (),
				items = Item.GetAll ().Select (i => new { id = i.Id, code = i.Code, name = i.Name, price = i.PriceOut, groupId = i.GroupId }),
				tables = Tables (),
				soldOut = SoldOut ()
			};
		}

		public static WaiterOrdersResult OrdersAndTables (long userId, bool mine)
		{
			// With mine false, the id 0 selects the orders of every waiter.
			List<WaiterOrder> orders = LoadOrders (mine ? userId : 0);
			return new WaiterOrdersResult { Orders = orders, Tables = Tables (), SoldOut = SoldOut () };
		}

		public static List<object> SearchPartners (string query, int limit)
		{
			string text = (query ?? string.Empty).Trim ();
			// An empty query matches every partner. Otherwise the name must contain the text,
			// ignoring case, or the code or card number must equal it exactly. At most limit
			// partners are returned.
			return Partner.GetAll ()
				.Where (p => text.Length == 0 || p.Name.Contains (text, StringComparison.CurrentCultureIgnoreCase) || p.Code == text || p.CardNumber == text)
				.Take (limit).Select (p => (object) new { id = p.Id, code = p.Code, name = p.Name }).ToList ();
		}

		/// <summary>The sale price of each item for the partner.</summary>
		public static List<object> PricesFor (long partnerId)
		{
			return Item.GetAll ().Select (i => (object) new { itemId = i.Id, price = i.PriceOut }).ToList ();
		}

		public static List<object> Waiters (Func<long, bool> allowed)
		{
			return User.GetAll ().Where (u => allowed (u.Id)).Select (u => (object) new { id = u.Id, name = u.Name }).ToList ();
		}

		/// <summary>
		/// Runs the same checks and pricing as Save, without writing anything.
		/// </summary>
		public static WaiterSaveResult Quote (long userId, WaiterSaveRequest request, WaiterOrderingMode mode)
		{
			return Save (userId, request, false, mode);
		}

		/// <summary>Prices the request's lines; with save, adds them to the table's order and builds their printout.</summary>
		public static WaiterSaveResult Save (long userId, WaiterSaveRequest request, bool save, WaiterOrderingMode mode)
		{
			// Tables are locations, so the id must be an existing location.
			if (Location.GetById (request.TableId) == null)
				throw new WaiterException (Translator.GetString ("The table does not exist."));
			long owner = OwnerOf (request.TableId);
			// In Table mode, or when the table has no rows yet, any waiter may order.
			if (mode == WaiterOrderingMode.Office && owner > 0 && owner != userId)
				throw new WaiterException (Translator.GetString ("Another waiter serves this table."));

			WaiterSaveResult result = new WaiterSaveResult { Quote = new List<WaiterQuoteLine> () };
			HashSet<long> soldOut = new HashSet<long> (SoldOut ());
			foreach (WaiterLine line in request.Lines ?? new List<WaiterLine> ()) {
				Item item = Item.GetById (line.ItemId);
				// Unknown items, sold-out items and quantities of zero or less are not priced.
				// Their ids go to Missing, and the rest of the request continues.
				if (item == null || soldOut.Contains (line.ItemId) || line.Quantity <= 0) {
					result.Missing.Add (line.ItemId);
					continue;
				}
				// Lines are priced at the item's current sale price. For example, 2 at 1.50 gives
				// a total of 3.00.
				result.Quote.Add (new WaiterQuoteLine { ItemId = item.Id, Name = item.Name, Quantity = line.Quantity,
					Price = item.PriceOut, Total = line.Quantity * item.PriceOut, Note = line.Note ?? string.Empty });
			}
			result.Totals = new WaiterTotals { Quantity = result.Quote.Sum (l => l.Quantity), Total = result.Quote.Sum (l => l.Total) };
			if (!save)
				return result;
			// A quote may be empty, but saving an empty one is refused.
			if (result.Quote.Count == 0)
				throw new WaiterException (Translator.GetString ("The order has no items to save."));

			using (DbTransaction transaction = new DbTransaction (Db)) {
				// All lines are written or none are. Rows go under the table's existing waiter
				// when it has one, so the table keeps a single waiter even in Table mode. The date
				// is local time, stored as text.
				foreach (WaiterQuoteLine line in result.Quote)
					Db.ExecuteNonQuery ("INSERT INTO waiterorders (TableID, PartnerID, UserID, GoodID, Qtty, Price, Note, Date) " +
						"VALUES (@table, @partner, @user, @item, @qtty, @price, @note, @date)",
						new DbParam ("table", request.TableId), new DbParam ("partner", request.PartnerId), new DbParam ("user", owner > 0 ? owner : userId),
						new DbParam ("item", line.ItemId), new DbParam ("qtty", line.Quantity), new DbParam ("price", line.Price),
						new DbParam ("note", line.Note), new DbParam ("date", DateTime.Now.ToString ("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)));
				transaction.Complete ();
			}
			// This is the table's whole open order, including earlier lines, not only the ones
			// just added.
			result.Order = LoadOrders (0).FirstOrDefault (o => o.TableId == request.TableId);
			// A printout is built only when a device manager exists, and it lists only the lines
			// just added.
			if (BusinessDomain.DeviceManager != null)
				result.Print = new FinalizeOperationOptions { Title = result.Order?.Table, Text = Printout (result.Quote), SilentMode = true };
			return result;
		}

		/// <summary>Hands the table's order over to another waiter; in Office mode only its own waiter may.</summary>
		public static void Transfer (long userId, WaiterTransferRequest request, WaiterOrderingMode mode)
		{
			// The target must be an existing user, and the table must have open rows.
			if (User.GetById (request.ToUserId) == null)
				throw new WaiterException (Translator.GetString ("The waiter does not exist."));
			long owner = OwnerOf (request.TableId);
			if (owner == 0)
				throw new WaiterException (Translator.GetString ("The table has no open order."));
			if (mode == WaiterOrderingMode.Office && owner != userId)
				throw new WaiterException (Translator.GetString ("Another waiter serves this table."));
			// Every row of the table moves to the new waiter, which also makes that waiter the
			// owner that OwnerOf reports.
			Db.ExecuteNonQuery ("UPDATE waiterorders SET UserID = @to WHERE TableID = @table",
				new DbParam ("to", request.ToUserId), new DbParam ("table", request.TableId));
		}

		/// <summary>Marks the item sold out or back on sale; the ids of all sold-out items.</summary>
		public static List<long> SetSoldOut (long itemId, bool soldOut)
		{
			// Marking an item twice leaves one row, and unmarking an item that is not marked does
			// nothing. Either way the current list is returned.
			Db.ExecuteNonQuery (soldOut ? "INSERT OR IGNORE INTO waitersoldout (GoodID) VALUES (@item)" : "DELETE FROM waitersoldout WHERE GoodID = @item",
				new DbParam ("item", itemId));
			return SoldOut ();
		}

		/// <summary>The items the item is made of; the database keeps no recipes, so none.</summary>
		public static List<object> Ingredients (long itemId)
		{
			return new List<object> ();
		}

		/// <summary>The receipt of the table's order, to be printed.</summary>
		public static FinalizeOperationOptions PrintReceiptOptions (long userId, long tableId, long partnerId)
		{
			// Unlike Save's printout, the receipt lists every line of the table's open order.
			WaiterOrder order = LoadOrders (0).FirstOrDefault (o => o.TableId == tableId);
			if (order == null)
				throw new WaiterException (Translator.GetString ("The table has no open order."));
			return new FinalizeOperationOptions { Title = order.Table, Text = Printout (order.Lines), SilentMode = true };
		}

		private static string Printout (List<WaiterQuoteLine> lines)
		{
			StringBuilder text = new StringBuilder ();
			foreach (WaiterQuoteLine line in lines)
				text.AppendLine (string.Format (CultureInfo.CurrentCulture, "{0} x {1:0.###}  {2:0.00}", line.Name, line.Quantity, line.Total));
			text.AppendLine (string.Format (CultureInfo.CurrentCulture, "{0:0.00}", lines.Sum (l => l.Total)));
			return text.ToString ();
		}

		private static long OwnerOf (long tableId)
		{
			// Returns the highest user id among the table's rows, or 0 when it has none.
			return Db.ExecuteScalar<long> ("SELECT IFNULL(MAX(UserID), 0) FROM waiterorders WHERE TableID = @table", new DbParam ("table", tableId));
		}

		private static List<object> Tables ()
		{
			return Location.GetAll ().Select (l => (object) new { id = l.Id, name = l.Name }).ToList ();
		}

		private static List<long> SoldOut ()
		{
			// The ids come back sorted.
			return Db.ExecuteList<long> ("SELECT GoodID FROM waitersoldout ORDER BY GoodID");
		}

		/// <summary>The open orders by table, of one waiter or (userId 0) of all.</summary>
		private static List<WaiterOrder> LoadOrders (long userId)
		{
			// Orders are keyed by table. A userId of 0 makes the query's first condition true, so
			// every row is read.
			Dictionary<long, WaiterOrder> orders = new Dictionary<long, WaiterOrder> ();
			using IDataReader reader = Db.ExecuteReader ("SELECT TableID, PartnerID, UserID, GoodID, Qtty, Price, Note FROM waiterorders " +
				"WHERE @user = 0 OR UserID = @user ORDER BY TableID, ID", new DbParam ("user", userId));
			while (reader.Read ()) {
				long tableId = reader.GetInt64 (0);
				// The order's partner and waiter come from the table's first row in ID order.
				if (!orders.TryGetValue (tableId, out WaiterOrder order)) {
					long waiter = reader.GetInt64 (2);
					orders [tableId] = order = new WaiterOrder { TableId = tableId, Table = Location.GetById (tableId)?.Name,
						PartnerId = reader.GetInt64 (1), UserId = waiter, Waiter = User.GetById (waiter)?.Name };
				}
				// A line whose item no longer exists keeps its id, with a null name.
				Item item = Item.GetById (reader.GetInt64 (3));
				double quantity = reader.GetDouble (4), price = reader.GetDouble (5);
				order.Lines.Add (new WaiterQuoteLine { ItemId = reader.GetInt64 (3), Name = item?.Name, Quantity = quantity,
					Price = price, Total = quantity * price, Note = reader.GetString (6) });
				// The order total is the sum of quantity times price over all of its rows.
				order.Total += quantity * price;
			}
			return orders.Values.ToList ();
		}
	}
}
