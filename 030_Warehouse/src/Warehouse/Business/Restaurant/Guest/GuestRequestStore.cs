using System;
using System.Collections.Generic;
using Warehouse.Data;

namespace Warehouse.Business.Restaurant.Guest
{
	/// <summary>What a guest (or an online shop) asks a table of the restaurant for.</summary>
	public enum GuestRequestKind
	{
		CallWaiter = 1,
		HandTheBill = 2,
		Order = 3,
		/// <summary>An order from an online shop (004's sync); the restaurant screen (018) calls it ready at the partner.</summary>
		PartnerReady = 4,
		OnlineOrder = PartnerReady
	}

	public enum GuestRequestState
	{
		Pending = 0,
		/// <summary>Taken by the staff (018 marks it handled, 004 pushes an accepted order's status).</summary>
		Accepted = 1,
		Handled = Accepted,
		Rejected = 2,
		/// <summary>Called off by whoever made it.</summary>
		Withdrawn = 3
	}

	/// <summary>A request, as the table guestrequests keeps it.</summary>
	public partial class GuestRequestRow
	{
		[DbColumn ("ID")]
		public long Id { get; set; }

		[DbColumn ("LocationID")]
		public long LocationId { get; set; }

		[DbColumn ("Kind")]
		public GuestRequestKind Kind { get; set; }

		[DbColumn ("State")]
		public GuestRequestState State { get; set; }

		[DbColumn ("ClientRef")]
		public string ClientRef { get; set; }

		[DbColumn ("Text")]
		public string Text { get; set; }

		/// <summary>The request's data as JSON (e.g. an <see cref="OnlineOrderPayload"/>).</summary>
		[DbColumn ("Payload")]
		public string Payload { get; set; }

		[DbColumn ("Name")]
		public string Name { get; set; }

		[DbColumn ("CreatedAt")]
		public DateTime CreatedAt { get; set; }
	}

	/// <summary>The guests' requests to the tables (table guestrequests).</summary>
	public partial class GuestRequestStore
	{
		private readonly DataProvider provider;

		/// <summary>The store of the database given, or of the program's when null.</summary>
		public GuestRequestStore (DataProvider provider = null)
		{
			this.provider = provider;
		}

		private DataProvider Db => provider ?? BusinessDomain.DataAccessProvider;

		private const string Columns = "ID, LocationID, Kind, State, ClientRef, Text, Payload, Name, CreatedAt";

		public long Create (long locationId, GuestRequestKind kind, string clientRef, string text, string payload, string name, DateTime now)
		{
			return Db.ExecuteScalar<long> ("INSERT INTO guestrequests (LocationID, Kind, State, ClientRef, Text, Payload, Name, CreatedAt) " +
				"VALUES (@loc, @kind, @state, @ref, @text, @payload, @name, @now); SELECT last_insert_rowid()",
				new DbParam ("loc", locationId), new DbParam ("kind", (int) kind), new DbParam ("state", (int) GuestRequestState.Pending),
				new DbParam ("ref", clientRef ?? string.Empty), new DbParam ("text", text ?? string.Empty),
				new DbParam ("payload", payload ?? string.Empty), new DbParam ("name", name ?? string.Empty), new DbParam ("now", now));
		}

		/// <summary>The request of the kind made for the client's reference, or null.</summary>
		public GuestRequestRow FindByClientRef (GuestRequestKind kind, string clientRef)
		{
			return Db.ExecuteObject<GuestRequestRow> ($"SELECT {Columns} FROM guestrequests WHERE Kind = @kind AND ClientRef = @ref ORDER BY ID DESC LIMIT 1",
				new DbParam ("kind", (int) kind), new DbParam ("ref", clientRef));
		}

		/// <summary>The requests of the kind made since the time, oldest first.</summary>
		public List<GuestRequestRow> ForKind (GuestRequestKind kind, DateTime since)
		{
			return Db.ExecuteList<GuestRequestRow> ($"SELECT {Columns} FROM guestrequests WHERE Kind = @kind AND CreatedAt >= @since ORDER BY CreatedAt, ID",
				new DbParam ("kind", (int) kind), new DbParam ("since", since));
		}

		/// <summary>Closes a pending request in the state given; false when it was no longer pending.</summary>
		public bool Handle (long id, GuestRequestState state, long userId, string reason, DateTime now)
		{
			return Db.ExecuteNonQuery ("UPDATE guestrequests SET State = @state, HandledBy = @user, Reason = @reason, HandledAt = @now WHERE ID = @id AND State = @pending",
				new DbParam ("state", (int) state), new DbParam ("user", userId), new DbParam ("reason", reason ?? string.Empty),
				new DbParam ("now", now), new DbParam ("id", id), new DbParam ("pending", (int) GuestRequestState.Pending)) > 0;
		}

		public void UpdatePayload (long id, string payload)
		{
			Db.ExecuteNonQuery ("UPDATE guestrequests SET Payload = @payload WHERE ID = @id", new DbParam ("payload", payload ?? string.Empty), new DbParam ("id", id));
		}
	}
}
