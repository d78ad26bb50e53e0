using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Data;
using Warehouse.Business.Entities;
using Warehouse.Data.Model;

namespace Warehouse.Business.Entities
{
	public enum ShiftStatus
	{
		OPEN = 0,
		CLOSED = 1
	}

	/// <summary>A line of a shift's cash book: an entry of the cash-book location written while the shift was open.</summary>
	public class ShiftDetail
	{
		/// <summary>The type of the line of a shift's cash sales (<see cref="DataProvider.LoadDetailsShift{T}"/>), which its reports read as its cash.</summary>
		public const long SalesCashType = 8;

		[DbColumn ("ID")]
		public long CashbookID { get; set; }

		[DbColumn ("Description")]
		public string Description { get; set; } = string.Empty;

		[DbColumn ("UserRealTime")]
		public DateTime TimeStamp { get; set; }

		/// <summary>The cash-book type of the entry (cashbooktypes, 0 for a built-in one), never <see cref="SalesCashType"/>.</summary>
		[DbColumn ("SubType")]
		public long TypeId { get; set; }

		/// <summary>Money in: the amount of an income entry.</summary>
		public double Profit => Direction == TurnoverDirection.Income ? Amount : 0;

		/// <summary>Money out: the amount of an expense entry.</summary>
		public double Expense => Direction == TurnoverDirection.Expense ? Amount : 0;

		[DbColumn ("Amount")]
		public double Amount { get; set; }

		[DbColumn ("Direction")]
		public TurnoverDirection Direction { get; set; }
	}
}

namespace Warehouse.Business
{
	/// <summary>
	/// A cashier's work shift at a cash-book location: opened with a count, closed with a count per
	/// currency (kept as JSON in <see cref="Details"/>) and the cash withdrawn.
	/// </summary>
	public partial class Shift
	{
		/// <summary>The open shift the sales pages work in; null and 0 while none is open.</summary>
		public static Shift CURRENT_SHIFT;
		public static long CURRENT_SHIFTID;

		/// <summary>The property names the shift lists sort and search by.</summary>
		public static class ColumnNames
		{
			public const string COL_OPENING_DATE_TIME = nameof (DateTimeOpen);
			public const string COL_CLOSING_DATE_TIME = nameof (DateTimeClose);
		}

		[DbColumn ("ID")]
		public long Id { get; set; } = -1;

		[DbColumn ("UserID")]
		public long UserId { get; set; }

		/// <summary>The cash-book location.</summary>
		[DbColumn ("ObjectID")]
		public long LocationId { get; set; }

		/// <summary>The location the shift's sales are made at.</summary>
		[DbColumn ("DiscountObjectID")]
		public long DiscountLocationId { get; set; }

		[DbColumn ("BeginDate")]
		public DateTime DateTimeOpen { get; set; }

		/// <summary>DateTime.MaxValue while open.</summary>
		[DbColumn ("EndDate")]
		public DateTime DateTimeClose { get; set; } = DateTime.MaxValue;

		[DbColumn ("Status")]
		public ShiftStatus Status { get; set; }

		[DbColumn ("TotalOpen")]
		public double TotalOpen { get; set; }

		[DbColumn ("TotalFinal")]
		public double TotalFinal { get; set; }

		[DbColumn ("TotalWithdrawal")]
		public double TotalWithdrawal { get; set; }

		/// <summary>What was pending against what was counted at close.</summary>
		[DbColumn ("DiffClose")]
		public double DiffClose { get; set; }

		/// <summary>The count at close, as JSON.</summary>
		[DbColumn ("Details")]
		public string Details { get; set; } = string.Empty;

		public string Name => Id + " " + DateTimeOpen.ToString ("g");

		public bool IsOpen => Status == ShiftStatus.OPEN;

		public bool IsClosed => Status == ShiftStatus.CLOSED;

		/// <summary>The lines read by the last <see cref="LoadDetails"/>.</summary>
		public List<ShiftDetail> ShiftDetails { get; private set; } = new List<ShiftDetail> ();

		public void CommitChanges ()
		{
			BusinessDomain.DataAccessProvider.AddUpdateObject ("shift", this);
		}

		/// <summary>The last shift of the cash-book location; null when it never had one.</summary>
		public static Shift GetLastShiftByLocationId (long locationId)
		{
			return BusinessDomain.DataAccessProvider.ExecuteObject<Shift> ("SELECT * FROM shift WHERE ObjectID = @loc ORDER BY ID DESC LIMIT 1",
				new DbParam ("loc", locationId));
		}

		/// <summary>Whether the cash-book location has an open shift; it becomes the current one.</summary>
		public static bool IsShiftReadyForWork (long locationId)
		{
			Shift last = GetLastShiftByLocationId (locationId);
			if (last == null || last.IsClosed)
				return false;
			CURRENT_SHIFT = last;
			CURRENT_SHIFTID = last.Id;
			return true;
		}

		/// <summary>The cash-book entries of the location while the shift was open, but the cash-book types ignored.</summary>
		public static LazyListModel<T> LoadDetails<T> (Shift shift, IEnumerable<long> ignoredTypes)
		{
			List<long> ignored = (ignoredTypes ?? Enumerable.Empty<long> ()).ToList ();
			return new LazyListModel<T> (() => BusinessDomain.DataAccessProvider.ExecuteList<ShiftDetail> (
				"SELECT * FROM cashbook WHERE ObjectID = @loc AND UserRealTime >= @open AND UserRealTime <= @close ORDER BY ID",
				new DbParam ("loc", shift.LocationId), new DbParam ("open", shift.DateTimeOpen), new DbParam ("close", shift.DateTimeClose))
				.Where (d => !ignored.Contains (d.TypeId)).Cast<T> ().ToList ());
		}

		/// <summary>Reads the shift's cash-book lines into <see cref="ShiftDetails"/>.</summary>
		public LazyListModel<ShiftDetail> LoadDetails (bool fillPendingQty)
		{
			ShiftDetails = LoadDetails<ShiftDetail> (this, null).ToList ();
			return new LazyListModel<ShiftDetail> (() => ShiftDetails);
		}

		/// <summary>The money out of the cash book during the shift.</summary>
		public double Expenses ()
		{
			return LoadDetails<ShiftDetail> (this, null).Sum (d => d.Expense);
		}

		/// <summary>
		/// The cash pending in the drawer: the opening count, plus the shift's cash payments and other income, less
		/// expenses, less the final count once the shift is closed (what the withdrawal should then take; the shift
		/// dialog shows the difference as missing or over, as the close count did).
		/// </summary>
		public double Pending ()
		{
			return TotalOpen + CashPayments () + LoadDetails<ShiftDetail> (this, null).Sum (d => d.Profit - d.Expense) - TotalFinal;
		}

		/// <summary>The cash paid in the shift.</summary>
		public double CashPayments ()
		{
			return BusinessDomain.DataAccessProvider.ExecuteScalar<double> ("SELECT IFNULL(SUM(p.Qtty), 0) FROM payments p JOIN paymenttypes t ON t.ID = p.Type " +
				"WHERE p.ShiftID = @shift AND p.Mode = 1 AND t.PaymentMethod = 1", new DbParam ("shift", Id));
		}
	}
}
