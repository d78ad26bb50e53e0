using System;
using Newtonsoft.Json;
using Warehouse.Data;

namespace Warehouse.Business.RsGe
{
	/// <summary>
	/// What the waybill form confirmed for a document: the parties, the transport, the waybill type,
	/// whether it is activated, a note. Kept as JSON in rsgewaybilldetails.
	/// </summary>
	public class RsGeWaybillDetails
	{
		public string FromName { get; set; } = string.Empty;

		public string FromTin { get; set; } = string.Empty;

		public string FromAddress { get; set; } = string.Empty;

		public string ToName { get; set; } = string.Empty;

		public string ToTin { get; set; } = string.Empty;

		public string ToAddress { get; set; } = string.Empty;

		public int TransportTypeId { get; set; }

		public string CarNumber { get; set; } = string.Empty;

		public string DriverTin { get; set; } = string.Empty;

		public string DriverName { get; set; } = string.Empty;

		public DateTime? TransportDate { get; set; }

		public int WaybillType { get; set; }

		/// <summary>The waybill is activated on RS.GE, not only saved as a draft.</summary>
		public bool Activate { get; set; } = true;

		public string Note { get; set; } = string.Empty;

		/// <summary>The details confirmed for the document; null when none were.</summary>
		public static RsGeWaybillDetails Load (OperationType type, long acct)
		{
			string data = RsGeWaybill.Db.ExecuteScalar<string> ("SELECT Data FROM rsgewaybilldetails WHERE OperType = @type AND Acct = @acct",
				new DbParam ("type", type), new DbParam ("acct", acct));
			return string.IsNullOrEmpty (data) ? null : JsonConvert.DeserializeObject<RsGeWaybillDetails> (data);
		}

		public void Save (OperationType type, long acct)
		{
			RsGeWaybill.Db.ExecuteNonQuery ("INSERT OR REPLACE INTO rsgewaybilldetails (OperType, Acct, Data) VALUES (@type, @acct, @data)",
				new DbParam ("type", type), new DbParam ("acct", acct), new DbParam ("data", JsonConvert.SerializeObject (this)));
		}
	}
}
