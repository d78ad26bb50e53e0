using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Business.Hr
{
	public enum PunchDirection
	{
		Entry,
		Exit
	}

	/// <summary>One punch of an employee at a punch point (table punches).</summary>
	public class Punch : DbEntity<Punch>
	{
		/// <summary>How far back the last punch counts for whether the employee is inside.</summary>
		public const int RecentHours = 16;

		protected override string TableName => "punches";

		[DbColumn ("EmployeeID")]
		public long EmployeeId { get; set; }

		[DbColumn ("PointID")]
		public long PointId { get; set; }

		[DbColumn ("Direction")]
		public PunchDirection Direction { get; set; }

		[DbColumn ("Moment")]
		public DateTime Moment { get; set; }

		/// <summary>The biometric reader the punch came from; none for a punch typed at a time clock.</summary>
		[DbColumn ("DeviceID")]
		public long? DeviceId { get; set; }

		[DbColumn ("Note")]
		public string Note { get; set; } = string.Empty;

		/// <summary>Records a punch now and recomputes the employee's hours of the day.</summary>
		public static Punch Record (long employeeId, long pointId, PunchDirection direction, long? deviceId, string note)
		{
			DateTime now = BusinessDomain.Now;
			Punch punch = new Punch {
				EmployeeId = employeeId,
				PointId = pointId,
				Direction = direction,
				// Whole seconds, as the dates are stored.
				Moment = now.AddTicks (-(now.Ticks % TimeSpan.TicksPerSecond)),
				DeviceId = deviceId,
				Note = note ?? string.Empty
			}.CommitChanges ();
			RecomputeDay (employeeId, punch.Moment.Date);
			return punch;
		}

		/// <summary>The employee's last punch of the last <see cref="RecentHours"/> hours; null when there is none.</summary>
		public static Punch GetLastRecent (long employeeId)
		{
			DateTime now = BusinessDomain.Now;
			return GetForEmployee (employeeId, now.AddHours (-RecentHours), now).LastOrDefault ();
		}

		/// <summary>The punches of all employees from one moment to another, in order.</summary>
		public static List<Punch> Get (DateTime from, DateTime to)
		{
			return Load ("Moment >= @from AND Moment <= @to", new DbParam ("from", from), new DbParam ("to", to))
				.OrderBy (p => p.Moment).ThenBy (p => p.Id).ToList ();
		}

		public static List<Punch> GetForEmployee (long employeeId, DateTime from, DateTime to)
		{
			return Load ("EmployeeID = @employee AND Moment >= @from AND Moment <= @to",
					new DbParam ("employee", employeeId), new DbParam ("from", from), new DbParam ("to", to))
				.OrderBy (p => p.Moment).ThenBy (p => p.Id).ToList ();
		}

		/// <summary>
		/// Works out the employee's hours of the day from the day's punches: each entry runs to the exit after
		/// it; an entry with no exit leaves the day open.
		/// </summary>
		public static void RecomputeDay (long employeeId, DateTime date)
		{
			date = date.Date;
			double hours = 0;
			DateTime? open = null;
			List<Punch> punches = GetForEmployee (employeeId, date, date.AddDays (1).AddTicks (-1));
			foreach (Punch punch in punches)
				if (punch.Direction == PunchDirection.Entry)
					open ??= punch.Moment;
				else if (open != null) {
					hours += (punch.Moment - open.Value).TotalHours;
					open = null;
				}

			Attendance.SavePunched (employeeId, date, punches.Count > 0, hours, open != null);
		}
	}
}
