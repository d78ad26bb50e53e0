using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business;
using Warehouse.Business.Hr;

namespace TimeClock;

/// <summary>
/// The result of a successful name + PIN check: one employee, identified, whose punch is not
/// recorded until the claim is completed.
/// </summary>
public sealed class PunchClaim
{
	public long EmployeeId { get; set; }
	public string FullName { get; set; }
	public long PointId { get; set; }

	/// <summary>Whether the recorded punch will come out as an exit.</summary>
	public bool Inside { get; set; }

	/// <summary>When the employee went in.</summary>
	public DateTime? InsideSince { get; set; }

	/// <summary>The claim times out; an expired claim must not punch later.</summary>
	public DateTime ExpiresAt { get; set; }

	/// <summary>
	/// Only a claim whose last recent punch was an entry turns into an exit.
	/// </summary>
	public PunchDirection NextDirection => Inside ? PunchDirection.Exit : PunchDirection.Entry;
}

/// <summary>What the kiosk shows after a clock event is recorded.</summary>
public sealed class PunchResult
{
	public PunchDirection Direction { get; set; }
	public DateTime Moment { get; set; }

	/// <summary>The day's total once an exit has been recorded; null after an entry.</summary>
	public double? HoursToday { get; set; }
}

/// <summary>One employee currently registered as inside.</summary>
public sealed class InsideEmployee
{
	public long EmployeeId { get; set; }
	public string FullName { get; set; }
	public DateTime Since { get; set; }
}

public static class PunchService
{
	/// <summary>
	/// Five tries inside five minutes and the next one is refused without even looking the PIN at
	/// it. The failure says exactly the same thing as "wrong code", so the counter doubles as the
	/// delay against guessing with valid employee numbers.
	/// </summary>
	private const int MaxFailuresBeforeLockout = 5;
	/// <summary>
	/// The window counts from the first failure, not the latest, so five failures at any point
	/// within it lock the name until it ends.
	/// </summary>
	private static readonly TimeSpan LockoutWindow = TimeSpan.FromMinutes(5);

	/// <summary>A claim not completed within this is discarded, not punched late.</summary>
	private static readonly TimeSpan ClaimLifetime = TimeSpan.FromSeconds(45);

	/// <summary>The same deliberately worded refusal for a wrong number and a wrong PIN.</summary>
	public static string WrongCodeOrPin => Translator.GetString("Wrong code or PIN");

	/// <summary>The point this machine registers as, or null when it is not registered as one.</summary>
	public static PunchPoint FindCurrentPunchPoint()
	{
		long id = TimeClockConfiguration.Current.PointId;

		// A non-positive id means unconfigured; an inactive point is treated as not found.
		return id <= 0 ? null : PunchPoint.GetAll().FirstOrDefault(p => p.Id == id && p.IsActive);
	}

	/// <summary>Why this point cannot register punches; null when it can take names and PINs.</summary>
	public static string ValidatePointAvailability(PunchPoint point)
	{
		if(point == null)
			return Translator.GetString("This machine is not registered as a time clock");

		if(!point.IsActive)
			return Translator.GetString("This time clock is deactivated");

		if(point.RequireLocation)
			return Translator.GetString("This time clock cannot verify a location");

		if(point.RequirePhoto)
			return Translator.GetString("Registered employees cannot use this time clock");

		return null;
	}

	public static PunchClaim AuthenticatePunch(PunchPoint point, string staffName, string pin, out string reason)
	{
		reason = ValidatePointAvailability(point);

		if(reason != null)
			return null;

		// Trimmed so the lockout counter and the PIN check see the same name.
		staffName = staffName?.Trim();

		if(string.IsNullOrEmpty(staffName) || string.IsNullOrEmpty(pin))
		{
			reason = WrongCodeOrPin;
			return null;
		}

		// A locked name is refused before the PIN is checked, with the same message as a wrong
		// PIN.
		if(IsLockedOut(staffName))
		{
			reason = WrongCodeOrPin;
			return null;
		}

		if(!EmployeePin.Verify(staffName, pin, out long employeeId, out string fullName))
		{
			RecordFailedTry(staffName);
			reason = WrongCodeOrPin;
			return null;
		}

		// A correct PIN clears the failure count for the name.
		lock(failures)
			failures.Remove(staffName);

		// An entry-only point never reads the last punch, so its claims always stand for an entry.
		Punch last = point.EntryOnly ? null : Punch.GetLastRecent(employeeId);
		bool inside = last?.Direction == PunchDirection.Entry;

		return new PunchClaim
		{
			EmployeeId = employeeId,
			FullName = fullName,
			PointId = point.Id,
			Inside = inside,
			InsideSince = inside ? last.Moment : (DateTime?)null,
			ExpiresAt = DateTime.UtcNow.Add(ClaimLifetime)
		};
	}

	/// <summary>
	/// Records what the verified claim stands for: an exit when the employee is inside at an
	/// entrance-and-exit point, otherwise an entry.
	/// </summary>
	public static PunchResult CompleteClaimedPunch(PunchClaim claim, out string reason)
	{
		// A completed claim has ExpiresAt set to MinValue, so presenting it again is refused as
		// timed out.
		if(claim == null || claim.ExpiresAt < DateTime.UtcNow)
		{
			reason = Translator.GetString("The verification timed out. Start over.");
			return null;
		}

		PunchPoint point = PunchPoint.GetAll().FirstOrDefault(p => p.Id == claim.PointId);

		reason = ValidatePointAvailability(point);

		if(reason != null)
			return null;

		// Read again here rather than taken from the claim, since punches may have been recorded
		// since authentication.
		Punch last = Punch.GetLastRecent(claim.EmployeeId);

		// Double punch: a second punch within a minute is refused with a message instead of
		// becoming an exit right after the entry it just opened.
		if(last != null && (BusinessDomain.Now - last.Moment).TotalSeconds < 60)
		{
			reason = string.Format(Translator.GetString("You were registered at {0} a moment ago"), last.Moment.ToString("HH:mm"));
			return null;
		}

		// Decided again from the fresh last punch; the claim's Inside flag is only what was shown
		// to the employee.
		PunchDirection direction = !point.EntryOnly && last?.Direction == PunchDirection.Entry
			? PunchDirection.Exit
			: PunchDirection.Entry;

		Punch punch = Punch.Record(claim.EmployeeId, point.Id, direction, null, "Time clock: " + Environment.MachineName);

		// Marks the claim spent so it cannot record a second punch.
		claim.ExpiresAt = DateTime.MinValue;

		double? hoursToday = direction == PunchDirection.Exit
			? Attendance.GetForDay(claim.EmployeeId, punch.Moment.Date)?.Hours
			: null;

		return new PunchResult { Direction = direction, Moment = punch.Moment, HoursToday = hoursToday };
	}

	/// <summary>
	/// Everyone currently registered as inside: their last punch is an entry and it is not from an
	/// entry-only reader, which has no exit and so cannot reset them.
	/// </summary>
	public static List<InsideEmployee> GetCurrentlyInside()
	{
		DateTime to = BusinessDomain.Now;

		var entryOnly = new HashSet<long>(PunchPoint.GetAll().Where(p => p.EntryOnly).Select(p => p.Id));
		var names = Employee.GetAll().ToDictionary(e => e.Id, e => e.FullName);

		// Only the last 16 hours are scanned, so an entry older than that drops off the list even
		// without an exit.
		return Punch.Get(to.AddHours(-16), to)
			.GroupBy(p => p.EmployeeId)
			.Select(g => g.OrderBy(p => p.Moment).ThenBy(p => p.Id).Last())
			.Where(p => p.Direction == PunchDirection.Entry && !entryOnly.Contains(p.PointId))
			.Select(p => new InsideEmployee
			{
				EmployeeId = p.EmployeeId,
				FullName = names.TryGetValue(p.EmployeeId, out string name) ? name : p.EmployeeId.ToString(),
				Since = p.Moment
			})
			.OrderBy(p => p.Since)
			.ToList();
	}

	/// <summary>
	/// Recalculates registered time from the punches for the open punched days of the last 45 days.
	/// </summary>
	public static void RecomputeRecentAttendance()
	{
		// The list is materialised before recomputing, so recalculation does not run while the
		// query is still being read.
		foreach(Attendance attendance in Attendance.Get(DateTime.Today.AddDays(-45), DateTime.Today).Where(a => a.OpenDay && a.Origin == AttendanceOrigin.Punched).ToList())
			Punch.RecomputeDay(attendance.EmployeeId, attendance.Date);
	}

	private static bool IsLockedOut(string name)
	{
		lock(failures)
			return failures.TryGetValue(name, out FailureRecord state)
				&& state.Count >= MaxFailuresBeforeLockout
				&& state.WindowStart.Add(LockoutWindow) > DateTime.UtcNow;
	}

	private static void RecordFailedTry(string name)
	{
		lock(failures)
		{
			// An expired window restarts the count at 1 instead of adding to old failures.
			if(!failures.TryGetValue(name, out FailureRecord state) || state.WindowStart.Add(LockoutWindow) < DateTime.UtcNow)
			{
				failures[name] = new FailureRecord { Count = 1, WindowStart = DateTime.UtcNow };
				return;
			}

			state.Count++;
		}
	}

	/// <summary>The locked-out name is remembered, never the PIN that was typed at it.</summary>
	private sealed class FailureRecord
	{
		public int Count;
		public DateTime WindowStart;
	}

	/// <summary>
	/// Case-insensitive, so varying the capitalisation of a name does not get around the lockout.
	/// </summary>
	private static readonly Dictionary<string, FailureRecord> failures = new(StringComparer.OrdinalIgnoreCase);
}
