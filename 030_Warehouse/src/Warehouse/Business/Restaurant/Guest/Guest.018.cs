using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Warehouse.Business.Entities;
using Warehouse.Data;

// What the restaurant screen (018) reads of the guests' requests: the pending ones of its tables, a table's
// requests closed as its order is paid, the guests' phone orders, the settings of a group of tables, the
// tables' pair codes and the online shops' customers.
namespace Warehouse.Business.Restaurant.Guest
{
	public partial class GuestRequestRow
	{
		/// <summary>What the guest wrote with the request (its text).</summary>
		public string Note {
			get => Text;
			set => Text = value;
		}
	}

	public partial class GuestRequestStore
	{
		/// <summary>How long a request waits before it is dropped as withdrawn.</summary>
		public static readonly TimeSpan MaxAge = TimeSpan.FromHours (12);

		/// <summary>Withdraws the pending requests older than <see cref="MaxAge"/>; how many.</summary>
		public int Sweep (DateTime now)
		{
			return Db.ExecuteNonQuery ("UPDATE guestrequests SET State = @withdrawn, HandledAt = @now WHERE State = @pending AND CreatedAt < @since",
				new DbParam ("withdrawn", (int) GuestRequestState.Withdrawn), new DbParam ("now", now),
				new DbParam ("pending", (int) GuestRequestState.Pending), new DbParam ("since", now - MaxAge));
		}

		/// <summary>The pending requests of the tables of the groups (of the kind, when given), oldest first.</summary>
		public List<GuestRequestRow> Pending (IEnumerable<long> locationGroups, GuestRequestKind? kind = null)
		{
			List<long> groups = (locationGroups ?? Enumerable.Empty<long> ()).Distinct ().ToList ();
			if (groups.Count == 0)
				return new List<GuestRequestRow> ();
			List<DbParam> parameters = new List<DbParam> { new DbParam ("pending", (int) GuestRequestState.Pending), new DbParam ("kind", (int) (kind ?? 0)) };
			for (int i = 0; i < groups.Count; i++)
				parameters.Add (new DbParam ("g" + i, groups [i]));
			string inGroups = string.Join (", ", groups.Select ((g, i) => "@g" + i));
			return Db.ExecuteList<GuestRequestRow> ("SELECT r.ID, r.LocationID, r.Kind, r.State, r.ClientRef, r.Text, r.Payload, r.Name, r.CreatedAt " +
				"FROM guestrequests r JOIN objects o ON o.ID = r.LocationID " +
				$"WHERE r.State = @pending AND (@kind = 0 OR r.Kind = @kind) AND ABS(o.GroupID) IN ({inGroups}) ORDER BY r.CreatedAt, r.ID",
				parameters.ToArray ());
		}

		/// <summary>
		/// Closes the pending requests of the table as handled by the user (its order was paid or cleared); with
		/// keepOrders the table still has an order, so only its calls (waiter, bill) are closed. Online orders stay until accepted or rejected.
		/// </summary>
		public int CloseForTable (long tableId, long userId, string reason, bool keepOrders, DateTime now)
		{
			return Db.ExecuteNonQuery ("UPDATE guestrequests SET State = @handled, HandledBy = @user, Reason = @reason, HandledAt = @now " +
				"WHERE LocationID = @table AND State = @pending AND (@keep = 0 OR Kind IN (@call, @bill)) AND Kind <> @online",
				new DbParam ("handled", (int) GuestRequestState.Handled), new DbParam ("user", userId), new DbParam ("reason", reason ?? string.Empty),
				new DbParam ("now", now), new DbParam ("table", tableId), new DbParam ("pending", (int) GuestRequestState.Pending),
				new DbParam ("keep", keepOrders ? 1 : 0), new DbParam ("call", (int) GuestRequestKind.CallWaiter), new DbParam ("bill", (int) GuestRequestKind.HandTheBill),
				// An online order waiting at the table is not closed with it: handled is accepted to 004, which would tell the shop Processing.
				new DbParam ("online", (int) GuestRequestKind.OnlineOrder));
		}
	}

	/// <summary>A line of a guest's phone order: the item, how many, its modifiers, note and combo options.</summary>
	public class GuestOrderLine
	{
		public long ItemId { get; set; }
		public string ItemName { get; set; } = string.Empty;
		public double Quantity { get; set; } = 1;
		public List<string> Modifiers { get; set; } = new List<string> ();
		public string Note { get; set; } = string.Empty;
		public List<long> ComboOptions { get; set; } = new List<long> ();

		/// <summary>The names of the combo's components as the guest picked them.</summary>
		public List<string> Components { get; set; } = new List<string> ();
	}

	/// <summary>A guest's phone order, as its request carries it (the payload, JSON).</summary>
	public class GuestOrderPayload
	{
		public List<GuestOrderLine> Lines { get; set; } = new List<GuestOrderLine> ();

		public string ToJson ()
		{
			return JsonConvert.SerializeObject (this);
		}

		/// <summary>The order of the text, or null when it is not one.</summary>
		public static GuestOrderPayload FromJson (string json)
		{
			if (string.IsNullOrWhiteSpace (json))
				return null;
			try {
				return JsonConvert.DeserializeObject<GuestOrderPayload> (json);
			} catch (JsonException) {
				return null;
			}
		}
	}

	/// <summary>Whether a group of tables takes the guests' requests, and whether a guest must give the table's pair code.</summary>
	public class GuestSettings
	{
		[DbColumn ("GroupID")]
		public long GroupId { get; set; }

		[DbColumn ("Enabled")]
		public bool Enabled { get; set; } = true;

		[DbColumn ("RequirePairCode")]
		public bool RequirePairCode { get; set; }
	}

	/// <summary>The guest settings of the groups of tables (table guestsettings); a group not set takes requests without a code.</summary>
	public static class GuestSettingsStore
	{
		public static GuestSettings Load (long groupId)
		{
			return BusinessDomain.DataAccessProvider.ExecuteObject<GuestSettings> ("SELECT GroupID, Enabled, RequirePairCode FROM guestsettings WHERE GroupID = @group",
				new DbParam ("group", groupId)) ?? new GuestSettings { GroupId = groupId };
		}

		public static void Save (GuestSettings settings)
		{
			BusinessDomain.DataAccessProvider.ExecuteNonQuery ("INSERT OR REPLACE INTO guestsettings (GroupID, Enabled, RequirePairCode) VALUES (@group, @enabled, @code)",
				new DbParam ("group", settings.GroupId), new DbParam ("enabled", settings.Enabled ? 1 : 0), new DbParam ("code", settings.RequirePairCode ? 1 : 0));
		}
	}

	/// <summary>What the tables have ordered so far: the open lines of a table (table waiterorders).</summary>
	public static class GuestBoard
	{
		public static List<long> TableLines (long tableId)
		{
			return BusinessDomain.DataAccessProvider.ExecuteList<long> ("SELECT ID FROM waiterorders WHERE TableID = @table AND Qtty <> 0 ORDER BY ID",
				new DbParam ("table", tableId));
		}
	}

	/// <summary>The code a guest's phone pairs with a table (table guesttables): kept until the table is cleared, then a new one.</summary>
	public static class GuestTables
	{
		public static string EnsurePairCode (long tableId, DateTime now)
		{
			string code = BusinessDomain.DataAccessProvider.ExecuteScalar<string> ("SELECT PairCode FROM guesttables WHERE LocationID = @table",
				new DbParam ("table", tableId));
			return string.IsNullOrEmpty (code) ? RotatePairCode (tableId, now) : code;
		}

		public static string RotatePairCode (long tableId, DateTime now)
		{
			string code = System.Security.Cryptography.RandomNumberGenerator.GetInt32 (0, 10000).ToString ("0000");
			BusinessDomain.DataAccessProvider.ExecuteNonQuery ("INSERT OR REPLACE INTO guesttables (LocationID, PairCode, ChangedAt) VALUES (@table, @code, @now)",
				new DbParam ("table", tableId), new DbParam ("code", code), new DbParam ("now", now));
			return code;
		}
	}

	/// <summary>The customers of the online orders: found by phone (or name), else made; and the item delivery is charged as.</summary>
	public static class OnlineCustomers
	{
		public const string DeliveryItemCode = "DELIVERY";

		public static Partner FindOrCreate (OnlineOrderCustomer customer, bool delivery)
		{
			if (customer == null || (string.IsNullOrWhiteSpace (customer.Name) && string.IsNullOrWhiteSpace (customer.Phone)))
				return null;
			Partner partner = Partner.GetAll ().FirstOrDefault (p => !string.IsNullOrWhiteSpace (customer.Phone) && p.Telephone == customer.Phone)
				?? Partner.GetAll ().FirstOrDefault (p => string.Equals (p.Name, customer.Name, StringComparison.CurrentCultureIgnoreCase));
			if (partner != null)
				return partner;
			partner = new Partner { Name = string.IsNullOrWhiteSpace (customer.Name) ? customer.Phone : customer.Name, Telephone = customer.Phone ?? string.Empty };
			if (delivery && !string.IsNullOrWhiteSpace (customer.Address))
				partner.Address = customer.Address;
			return partner.CommitChanges ();
		}

		/// <summary>The delivery item (code DELIVERY), made at no price the first time.</summary>
		public static Item DeliveryItem ()
		{
			return Item.GetByCode (DeliveryItemCode) ?? new Item { Code = DeliveryItemCode, Name = Translator.GetString ("Delivery") }.CommitChanges ();
		}
	}
}
