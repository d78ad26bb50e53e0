using System;
using System.Collections.Generic;
using Warehouse.Data;

namespace Warehouse.Business.Approvals
{
	public enum ApprovalStatus
	{
		Pending,
		Approved,
		Rejected,
		None
	}

	/// <summary>A request for approval of a document, kept in the table approvals.</summary>
	public class ApprovalRequest
	{
		[DbColumn ("ID")]
		public long Id { get; set; } = -1;

		[DbColumn ("Type")]
		public string Type { get; set; } = string.Empty;

		[DbColumn ("Acct")]
		public long DocumentId { get; set; }

		[DbColumn ("Description")]
		public string Description { get; set; } = string.Empty;

		[DbColumn ("Amount")]
		public double Amount { get; set; }

		[DbColumn ("UserID")]
		public long UserId { get; set; }

		[DbColumn ("Status")]
		public ApprovalStatus Status { get; set; }

		[DbColumn ("UserRealTime")]
		public DateTime TimeStamp { get; set; } = BusinessDomain.Now;
	}

	/// <summary>Asks for approvals and tells their state.</summary>
	public class ApprovalService
	{
		/// <summary>Files a pending request for the document; an open request of it is returned as it is.</summary>
		public ApprovalRequest Request (string type, long documentId, string description, double amount, long userId)
		{
			ApprovalRequest open = Find (type, documentId);
			if (open != null && open.Status == ApprovalStatus.Pending)
				return open;
			ApprovalRequest request = new ApprovalRequest { Type = type, DocumentId = documentId, Description = description, Amount = amount, UserId = userId };
			BusinessDomain.DataAccessProvider.AddUpdateObject ("approvals", request);
			return request;
		}

		/// <summary>The state of the last request of the document; None when it has none.</summary>
		public ApprovalStatus StatusOf (string type, long documentId)
		{
			return Find (type, documentId)?.Status ?? ApprovalStatus.None;
		}

		private static ApprovalRequest Find (string type, long documentId)
		{
			return BusinessDomain.DataAccessProvider.ExecuteObject<ApprovalRequest> ("SELECT * FROM approvals WHERE Type = @type AND Acct = @acct ORDER BY ID DESC LIMIT 1",
				new DbParam ("type", type), new DbParam ("acct", documentId));
		}
	}

	/// <summary>Decides requests: the decision is stored and handed to the applier of the request's type.</summary>
	public static class ApprovalDecisions
	{
		private static readonly Dictionary<string, Action<long, ApprovalStatus>> appliers = new Dictionary<string, Action<long, ApprovalStatus>> ();

		public static void RegisterApplier (string type, Action<long, ApprovalStatus> applier)
		{
			appliers [type] = applier;
		}

		public static void Decide (string type, long documentId, bool approved)
		{
			ApprovalStatus status = approved ? ApprovalStatus.Approved : ApprovalStatus.Rejected;
			BusinessDomain.DataAccessProvider.ExecuteNonQuery ("UPDATE approvals SET Status = @status WHERE Type = @type AND Acct = @acct AND Status = @pending",
				new DbParam ("status", status), new DbParam ("type", type), new DbParam ("acct", documentId), new DbParam ("pending", ApprovalStatus.Pending));
			if (appliers.TryGetValue (type, out Action<long, ApprovalStatus> applier))
				applier (documentId, status);
		}
	}
}
