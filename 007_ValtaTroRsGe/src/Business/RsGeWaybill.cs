using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Data;

namespace Warehouse.Business.RsGe
{
	/// <summary>
	/// The RS.GE waybill of a document (table rsgewaybills, one row per document type and number):
	/// the waybill's id, number and state on RS.GE, and what the queue still has to do with it.
	/// Purchases imported from a supplier's waybill have a row too, to confirm the waybill.
	/// </summary>
	public class RsGeWaybill
	{
		private const string Columns = "ID, OperType, Acct, LocationID, WaybillID, WaybillNumber, State, Action, Failed, Attempts, LastError, CreatedAt, NextAttempt";
		private static DataProvider checkedProvider;

		[DbColumn ("ID")]
		public long Id { get; set; }

		[DbColumn ("OperType")]
		public OperationType OperationType { get; set; }

		[DbColumn ("Acct")]
		public long Acct { get; set; }

		[DbColumn ("LocationID")]
		public long LocationId { get; set; }

		[DbColumn ("WaybillID")]
		public long WaybillId { get; set; }

		[DbColumn ("WaybillNumber")]
		public string WaybillNumber { get; set; }

		[DbColumn ("State")]
		public RsGeState State { get; set; }

		[DbColumn ("Action")]
		public RsGeAction Action { get; set; }

		[DbColumn ("Failed")]
		public bool Failed { get; set; }

		[DbColumn ("Attempts")]
		public int Attempts { get; set; }

		[DbColumn ("LastError")]
		public string LastError { get; set; }

		[DbColumn ("CreatedAt")]
		public DateTime? CreatedAt { get; set; }

		[DbColumn ("NextAttempt")]
		public DateTime? NextAttempt { get; set; }

		/// <summary>The queue still has something to do with the waybill.</summary>
		public bool Pending => Action != RsGeAction.None;

		/// <summary>Makes the tables of the waybills in the connected database unless it has them.</summary>
		internal static DataProvider Db
		{
			get {
				DataProvider provider = BusinessDomain.DataAccessProvider;
				if (provider != checkedProvider) {
					provider.ExecuteNonQuery ("CREATE TABLE IF NOT EXISTS rsgewaybills (ID INTEGER PRIMARY KEY AUTOINCREMENT, OperType INTEGER NOT NULL, " +
						"Acct INTEGER NOT NULL, LocationID INTEGER NOT NULL DEFAULT 0, WaybillID INTEGER NOT NULL DEFAULT 0, WaybillNumber TEXT, " +
						"State INTEGER NOT NULL DEFAULT 0, Action INTEGER NOT NULL DEFAULT 0, Failed INTEGER NOT NULL DEFAULT 0, " +
						"Attempts INTEGER NOT NULL DEFAULT 0, LastError TEXT, CreatedAt TEXT, NextAttempt TEXT, UNIQUE (OperType, Acct))");
					provider.ExecuteNonQuery ("CREATE TABLE IF NOT EXISTS rsgewaybilldetails (OperType INTEGER NOT NULL, Acct INTEGER NOT NULL, " +
						"Data TEXT NOT NULL, PRIMARY KEY (OperType, Acct))");
					checkedProvider = provider;
				}
				return provider;
			}
		}

		public static RsGeWaybill Get (OperationType type, long acct)
		{
			return Db.ExecuteObject<RsGeWaybill> ($"SELECT {Columns} FROM rsgewaybills WHERE OperType = @type AND Acct = @acct",
				new DbParam ("type", type), new DbParam ("acct", acct));
		}

		/// <summary>The waybills made in the period, newest first; only those pending or failed when asked.</summary>
		public static List<RsGeWaybill> GetList (DateTime from, DateTime to, bool problemsOnly)
		{
			return Db.ExecuteList<RsGeWaybill> ($"SELECT {Columns} FROM rsgewaybills WHERE CreatedAt >= @from AND CreatedAt < @to " +
				"AND (@all = 1 OR Action <> 0 OR Failed <> 0) ORDER BY CreatedAt DESC, ID DESC",
				new DbParam ("from", from), new DbParam ("to", to), new DbParam ("all", problemsOnly ? 0 : 1));
		}

		/// <summary>The rows the queue has to work on now.</summary>
		internal static List<RsGeWaybill> GetDue (DateTime now)
		{
			return Db.ExecuteList<RsGeWaybill> ($"SELECT {Columns} FROM rsgewaybills WHERE Action <> 0 AND (NextAttempt IS NULL OR NextAttempt <= @now) ORDER BY ID",
				new DbParam ("now", now));
		}

		/// <summary>The supplier waybills imported so far: waybill id to the number of its purchase.</summary>
		public static Dictionary<long, long> GetImported ()
		{
			return Db.ExecuteList<RsGeWaybill> ($"SELECT {Columns} FROM rsgewaybills WHERE OperType = @type AND WaybillID > 0",
				new DbParam ("type", OperationType.Purchase)).GroupBy (w => w.WaybillId).ToDictionary (g => g.Key, g => g.First ().Acct);
		}

		/// <summary>Links the purchase to the supplier's waybill it came from, and queues the waybill's confirmation.</summary>
		public static void RecordImport (long purchaseId, long locationId, long waybillId, string number)
		{
			RsGeWaybill row = Get (OperationType.Purchase, purchaseId) ?? new RsGeWaybill {
				OperationType = OperationType.Purchase, Acct = purchaseId, CreatedAt = BusinessDomain.Now
			};
			row.LocationId = locationId;
			row.WaybillId = waybillId;
			row.WaybillNumber = number;
			row.State = RsGeState.Active;
			row.Action = RsGeAction.Send;
			row.NextAttempt = null;
			row.Save ();
		}

		/// <summary>Queues the action on the document's waybill, due now; a row is made for a document without one.</summary>
		public static void Request (OperationType type, long acct, long locationId, RsGeAction action)
		{
			RsGeWaybill row = Get (type, acct) ?? new RsGeWaybill { OperationType = type, Acct = acct, CreatedAt = BusinessDomain.Now };
			row.LocationId = locationId;
			row.Action = action;
			row.Failed = false;
			row.Attempts = 0;
			row.NextAttempt = null;
			row.Save ();
		}

		internal void Save ()
		{
			Db.AddUpdateObject ("rsgewaybills", this);
		}
	}
}
