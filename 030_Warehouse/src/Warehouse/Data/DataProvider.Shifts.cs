using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data.Model;

namespace Warehouse.Data
{
	/// <summary>The shift queries the front office calls.</summary>
	public partial class DataProvider
	{
		/// <summary>The shifts opened in the date range (null: open-ended), newest first.</summary>
		public LazyListModel<T> GetAllShift<T> (DateTime? from, DateTime? to)
		{
			return ExecuteLazyModel<T> ("SELECT * FROM shift WHERE (@from IS NULL OR BeginDate >= @from) AND (@to IS NULL OR BeginDate < @to) ORDER BY BeginDate DESC",
				new DbParam ("from", from?.Date), new DbParam ("to", to?.Date.AddDays (1)));
		}

		/// <summary>
		/// The cash-book lines of the shift, but those of the cash-book types ignored; with showPending first the line
		/// of its cash sales (<see cref="ShiftDetail.SalesCashType"/>), what they put in the drawer.
		/// </summary>
		public LazyListModel<T> LoadDetailsShift<T> (long shiftId, long locationId, List<long> ignoredTypes, bool showPending)
		{
			Shift shift = ExecuteObject<Shift> ("SELECT * FROM shift WHERE ID = @id", new DbParam ("id", shiftId));
			if (shift == null)
				return new LazyListModel<T> (() => new List<T> ());
			shift.LocationId = locationId;
			LazyListModel<T> details = Shift.LoadDetails<T> (shift, ignoredTypes);
			if (!showPending)
				return details;
			ShiftDetail sales = new ShiftDetail { TypeId = ShiftDetail.SalesCashType, Direction = TurnoverDirection.Income, Amount = shift.CashPayments () };
			return new LazyListModel<T> (() => new object [] { sales }.Cast<T> ().Concat (details).ToList ());
		}
	}
}
