using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Business.Hr
{
	/// <summary>Where a day's hours come from.</summary>
	public enum AttendanceOrigin
	{
		Punched,
		Automatic
	}

	/// <summary>The hours an employee worked on one day (table attendance).</summary>
	public class Attendance : DbEntity<Attendance>
	{
		/// <summary>The hours of a working day; the rest counts as overtime.</summary>
		public const double WorkingDayHours = 8;

		protected override string TableName => "attendance";

		[DbColumn ("EmployeeID")]
		public long EmployeeId { get; set; }

		[DbColumn ("Date")]
		public DateTime Date { get; set; }

		[DbColumn ("Hours")]
		public double Hours { get; set; }

		[DbColumn ("OvertimeHours")]
		public double OvertimeHours { get; set; }

		/// <summary>The day's last entry has no exit yet.</summary>
		[DbColumn ("OpenDay")]
		public bool OpenDay { get; set; }

		[DbColumn ("MinutesLate")]
		public int MinutesLate { get; set; }

		[DbColumn ("Origin")]
		public AttendanceOrigin Origin { get; set; }

		/// <summary>The days from one date to another, both included.</summary>
		public static List<Attendance> Get (DateTime from, DateTime to)
		{
			return Load ("Date >= @from AND Date <= @to", new DbParam ("from", from.Date), new DbParam ("to", to.Date));
		}

		public static Attendance GetForDay (long employeeId, DateTime date)
		{
			return Load ("EmployeeID = @employee AND Date = @date", new DbParam ("employee", employeeId), new DbParam ("date", date.Date)).FirstOrDefault ();
		}

		/// <summary>Stores the day's hours worked out from the punches; a day with no punches has no row.</summary>
		internal static void SavePunched (long employeeId, DateTime date, bool punched, double hours, bool open)
		{
			Attendance day = GetForDay (employeeId, date);
			if (!punched) {
				if (day != null)
					BusinessDomain.DataAccessProvider.ExecuteNonQuery ("UPDATE attendance SET Deleted = 1 WHERE ID = @id", new DbParam ("id", day.Id));
				return;
			}

			day ??= new Attendance { EmployeeId = employeeId, Date = date };
			day.Hours = Math.Round (hours, 4);
			day.OvertimeHours = Math.Max (0, day.Hours - WorkingDayHours);
			day.OpenDay = open;
			day.Origin = AttendanceOrigin.Punched;
			day.CommitChanges ();
		}
	}
}
