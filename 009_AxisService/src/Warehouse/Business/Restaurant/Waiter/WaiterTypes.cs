using System;
using System.Collections.Generic;

namespace Warehouse.Business.Restaurant.Waiter
{
	/// <summary>Office: each waiter works on their own orders; Table: every waiter serves every table.</summary>
	public enum WaiterOrderingMode
	{
		Office,
		Table
	}

	/// <summary>A rule of the waiter app broken by a request; its message is shown to the waiter.</summary>
	public class WaiterException : Exception
	{
		public WaiterException (string message) : base (message)
		{
		}
	}

	public class WaiterLine
	{
		public long ItemId { get; set; }
		public double Quantity { get; set; }
		public string Note { get; set; } = string.Empty;
	}

	/// <summary>An order sent by the waiter app: new lines for a table.</summary>
	public class WaiterSaveRequest
	{
		public long TableId { get; set; }
		public long PartnerId { get; set; }
		public List<WaiterLine> Lines { get; set; } = new List<WaiterLine> ();
	}

	public class WaiterTransferRequest
	{
		public long TableId { get; set; }
		public long ToUserId { get; set; }
	}

	public class WaiterSoldOutRequest
	{
		public long ItemId { get; set; }
		public bool SoldOut { get; set; }
	}

	public class WaiterQuoteLine
	{
		public long ItemId { get; set; }
		public string Name { get; set; }
		public double Quantity { get; set; }
		public double Price { get; set; }
		public double Total { get; set; }
		public string Note { get; set; }
	}

	public class WaiterTotals
	{
		public double Quantity { get; set; }
		public double Total { get; set; }
	}

	public class WaiterOrder
	{
		public long TableId { get; set; }
		public string Table { get; set; }
		public long PartnerId { get; set; }
		public long UserId { get; set; }
		public string Waiter { get; set; }
		public double Total { get; set; }
		public List<WaiterQuoteLine> Lines { get; set; } = new List<WaiterQuoteLine> ();
	}

	public class WaiterSaveResult
	{
		public List<WaiterQuoteLine> Quote { get; set; }
		public WaiterTotals Totals { get; set; }
		public WaiterOrder Order { get; set; }
		/// <summary>The printout of the saved lines; null when there is nothing to print on.</summary>
		public FinalizeOperationOptions Print { get; set; }
		public bool PrintFailed { get; set; }
		/// <summary>The ids of the requested items that are sold out or unknown, left out of the order.</summary>
		public List<long> Missing { get; set; } = new List<long> ();
	}

	public class WaiterOrdersResult
	{
		public List<WaiterOrder> Orders { get; set; }
		public List<object> Tables { get; set; }
		public List<long> SoldOut { get; set; }
	}
}
