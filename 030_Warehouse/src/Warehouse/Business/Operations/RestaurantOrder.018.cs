using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Warehouse.Business.Entities;
using Warehouse.Data;
using Warehouse.Data.Model;

// The restaurant's orders (018) in the one store the kitchen display (017) and the waiters' app (009) read: the
// table waiterorders, one row per line, the lines of a table, partner and waiter making its order.
namespace Warehouse.Business.Operations
{
	public partial class RestaurantOrder
	{
		internal const string DateFormat = "yyyy-MM-dd HH:mm:ss";

		/// <summary>The ids of the lines as read, so the lines dropped since are deleted on save (and lines others added are kept).</summary>
		private readonly HashSet<long> storedIds = new HashSet<long> ();

		private static DataProvider Db => BusinessDomain.DataAccessProvider;

		/// <summary>Changed, or holding a line not stored yet (a line merged in from another order is marked clean, yet not stored).</summary>
		public override bool IsDirty { get => base.IsDirty || details.Any (d => !storedIds.Contains (d.DetailId)); set => base.IsDirty = value; }

		/// <summary>The orders at the table of the partner (and the waiter, when given).</summary>
		public static LazyListModel<RestaurantOrder> Get (long locationId, long partnerId, long? userId = null)
		{
			return Get (null, null, userId, locationId, partnerId);
		}

		/// <summary>The open orders (the lines in waiterorders grouped by table, partner and waiter), each with its lines.</summary>
		internal static List<RestaurantOrder> LoadOpen (DateTime? from, DateTime? to, long? userId, long? locationId, long? partnerId)
		{
			Dictionary<(long, long, long), RestaurantOrder> orders = new Dictionary<(long, long, long), RestaurantOrder> ();
			using (IDataReader reader = Db.ExecuteReader ("SELECT ID, TableID, PartnerID, UserID, GoodID, Qtty, Price, Note, Date, Discount, Prepared FROM waiterorders " +
				"WHERE (@user IS NULL OR UserID = @user) AND (@loc IS NULL OR TableID = @loc) AND (@partner IS NULL OR PartnerID = @partner) ORDER BY TableID, ID",
				new DbParam ("user", userId), new DbParam ("loc", locationId), new DbParam ("partner", partnerId))) {
				while (reader.Read ()) {
					(long, long, long) key = (reader.GetInt64 (1), reader.GetInt64 (2), reader.GetInt64 (3));
					DateTime at = DateTime.ParseExact (reader.GetString (8), DateFormat, CultureInfo.InvariantCulture);
					if (!orders.TryGetValue (key, out RestaurantOrder order)) {
						orders [key] = order = new RestaurantOrder { Id = reader.GetInt64 (0), LocationId = key.Item1, PartnerId = key.Item2, UserId = key.Item3, Date = at.Date, TimeStamp = at };
						order.PartnerName = Partner.Cache.GetById (key.Item2)?.Name ?? string.Empty;
					}
					order.Details.Add (ReadLine (reader, key.Item1, at));
				}
			}
			List<RestaurantOrder> result = orders.Values.Where (o => (from == null || o.Date >= from) && (to == null || o.Date <= to)).ToList ();
			foreach (RestaurantOrder order in result)
				order.Stored ();
			return result;
		}

		private static RestaurantOrderDetail ReadLine (IDataReader reader, long locationId, DateTime at)
		{
			RestaurantOrderDetail detail = new RestaurantOrderDetail ();
			Item item = Item.Cache.GetById (reader.GetInt64 (4));
			if (item != null)
				detail.SetItem (item);
			detail.ItemId = reader.GetInt64 (4);
			detail.Quantity = reader.GetDouble (5);
			double price = reader.GetDouble (6), discount = reader.GetDouble (9);
			detail.OriginalPriceOut = discount > 0 && discount < 100 ? price * 100 / (100 - discount) : price;
			detail.PriceOut = price;
			detail.Discount = discount;
			detail.CalculateDiscountValue ();
			detail.Note = reader.GetString (7);
			detail.LocationId = locationId;
			detail.TimeStamp = at;
			detail.DetailId = reader.GetInt64 (0);
			detail.IsPicked = reader.GetInt64 (10) != 0;
			detail.IsDirty = false;
			return detail;
		}

		/// <summary>The order as saved: what it holds is what is stored.</summary>
		private void Stored ()
		{
			storedIds.Clear ();
			foreach (RestaurantOrderDetail detail in details.Where (d => d.DetailId > 0))
				storedIds.Add (detail.DetailId);
			foreach (RestaurantOrderDetail detail in details)
				detail.IsDirty = false;
			IsDirty = false;
		}

		/// <summary>Reads the order's lines again (those of its table, partner and waiter).</summary>
		protected override void LoadDetails (bool usePriceIn)
		{
			details.Clear ();
			RestaurantOrder stored = LoadOpen (null, null, UserId, LocationId, PartnerId).FirstOrDefault ();
			if (stored != null) {
				details.AddRange (stored.details);
				if (Id <= 0)
					Id = stored.Id;
			}
			Stored ();
		}

		/// <summary>Drops the lines; the stored ones are deleted when the order is saved (the flag, the sales' undo, changes nothing here).</summary>
		public void ClearDetails (bool undo = true)
		{
			details.Clear ();
			IsDirty = true;
		}

		public void RemoveDetail (int index)
		{
			details.RemoveAt (index);
			IsDirty = true;
		}

		/// <summary>
		/// Saves the order in waiterorders: new lines are added (stamped with their time, the page's save stamps them now, so
		/// the kitchen sees them as a course; a line moved from another order keeps its time and its prepared mark), changed
		/// ones updated, lines at zero or dropped deleted; every line takes the order's table, partner and waiter.
		/// </summary>
		public override void Commit ()
		{
			string now = BusinessDomain.Now.ToString (DateFormat, CultureInfo.InvariantCulture);
			using (DbTransaction transaction = new DbTransaction (Db)) {
				HashSet<long> kept = new HashSet<long> ();
				foreach (RestaurantOrderDetail detail in details) {
					if (Number.IsZero (detail.Quantity))
						continue;
					DbParam [] values = {
						new DbParam ("table", LocationId), new DbParam ("partner", PartnerId), new DbParam ("user", UserId),
						new DbParam ("item", detail.ItemId), new DbParam ("qtty", detail.Quantity), new DbParam ("price", detail.PriceOut),
						new DbParam ("note", detail.Note ?? string.Empty), new DbParam ("discount", detail.Discount), new DbParam ("id", detail.DetailId),
						new DbParam ("date", detail.TimeStamp > DateTime.MinValue ? detail.TimeStamp.ToString (DateFormat, CultureInfo.InvariantCulture) : now),
						new DbParam ("prepared", detail.IsPicked ? 1 : 0)
					};
					if (detail.DetailId > 0 && storedIds.Contains (detail.DetailId))
						Db.ExecuteNonQuery ("UPDATE waiterorders SET TableID = @table, PartnerID = @partner, UserID = @user, GoodID = @item, Qtty = @qtty, " +
							"Price = @price, Note = @note, Discount = @discount WHERE ID = @id", values);
					else {
						detail.DetailId = Db.ExecuteScalar<long> ("INSERT INTO waiterorders (TableID, PartnerID, UserID, GoodID, Qtty, Price, Note, Date, Discount, Prepared) " +
							"VALUES (@table, @partner, @user, @item, @qtty, @price, @note, @date, @discount, @prepared); SELECT last_insert_rowid()", values);
						if (detail.TimeStamp == DateTime.MinValue)
							detail.TimeStamp = BusinessDomain.Now;
					}
					kept.Add (detail.DetailId);
				}
				foreach (long id in storedIds.Where (id => !kept.Contains (id)))
					Db.ExecuteNonQuery ("DELETE FROM waiterorders WHERE ID = @id", new DbParam ("id", id));
				transaction.Complete ();
			}
			details.RemoveAll (d => Number.IsZero (d.Quantity));
			if (Id <= 0 && details.Count > 0)
				Id = details.Min (d => d.DetailId);
			Stored ();
		}

		/// <summary>Saves the order; logChanges writes the save to the log.</summary>
		public void CommitChanges (bool logChanges = false, bool logDetails = false)
		{
			Commit ();
			if (logChanges)
				ApplicationLogEntry.AddNew (string.Format (Translator.GetString ("Order of {0} saved"), Location));
		}
	}
}
