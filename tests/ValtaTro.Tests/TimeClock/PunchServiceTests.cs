using System;
using System.IO;
using System.Linq;
using TimeClock;
using Warehouse.Business;
using Warehouse.Business.Hr;
using Warehouse.Data;
using Xunit;

namespace ValtaTro.Tests.TimeClock
{
	/// <summary>The time clock's punches over a database of its own, with this terminal bound to a punch point.</summary>
	public class PunchServiceTests : DatabaseTest
	{
		private readonly PunchPoint point;
		private readonly Employee employee;

		public PunchServiceTests ()
		{
			point = new PunchPoint { Name = "Door" }.CommitChanges ();
			TimeClockConfiguration.Current.PointId = point.Id;
			// A code of its own per test, as the lockout counts failures by code for the whole run.
			employee = new Employee { Code = "E" + Guid.NewGuid ().ToString ("N"), FirstName = "Ann", LastName = "Lee" }.CommitChanges ();
			EmployeePin.Set (employee.Id, "2468");
		}

		private PunchResult Punch (out string reason)
		{
			PunchClaim claim = PunchService.AuthenticatePunch (PunchService.FindCurrentPunchPoint (), employee.Code, "2468", out reason);
			Assert.True (claim != null, reason);
			return PunchService.CompleteClaimedPunch (claim, out reason);
		}

		/// <summary>Moves the employee's punches back, as if they were made minutes ago.</summary>
		private static void MoveBack (TimeSpan by)
		{
			foreach (Warehouse.Business.Hr.Punch punch in Warehouse.Business.Hr.Punch.Get (DateTime.Now.AddHours (-1), DateTime.Now))
				BusinessDomain.DataAccessProvider.ExecuteNonQuery ("UPDATE punches SET Moment = @moment WHERE ID = @id",
					new DbParam ("moment", punch.Moment - by), new DbParam ("id", punch.Id));
		}

		[Fact]
		public void PunchInThenOutIsRecordedAsEntryThenExit ()
		{
			Assert.Equal (PunchDirection.Entry, Punch (out _).Direction);
			MoveBack (TimeSpan.FromMinutes (30));

			PunchResult exit = Punch (out string reason);

			Assert.True (exit != null, reason);
			Assert.Equal (PunchDirection.Exit, exit.Direction);
			// Today's hours are the day's own pairs: an entry moved back before midnight is yesterday's.
			Assert.Equal (exit.Moment.AddMinutes (-30).Date == exit.Moment.Date ? 0.5 : 0, exit.HoursToday.Value, 2);
			Assert.Equal (new [] { PunchDirection.Entry, PunchDirection.Exit },
				Warehouse.Business.Hr.Punch.GetForEmployee (employee.Id, DateTime.Today.AddDays (-1), DateTime.Now).Select (p => p.Direction));
			Assert.Empty (PunchService.GetCurrentlyInside ());
		}

		[Fact]
		public void WrongPinIsRefusedAndFiveFailuresLockTheCode ()
		{
			for (int i = 0; i < 5; i++) {
				Assert.Null (PunchService.AuthenticatePunch (point, employee.Code, "1111", out string reason));
				Assert.Equal (PunchService.WrongCodeOrPin, reason);
			}

			Assert.Null (PunchService.AuthenticatePunch (point, employee.Code.ToLowerInvariant (), "2468", out string locked));
			Assert.Equal (PunchService.WrongCodeOrPin, locked);
		}

		[Fact]
		public void SecondPunchWithinAMinuteIsRefused ()
		{
			Assert.Equal (PunchDirection.Entry, Punch (out _).Direction);

			Assert.Null (Punch (out string reason));
			Assert.StartsWith ("You were registered at", reason);
			Assert.Single (Warehouse.Business.Hr.Punch.GetForEmployee (employee.Id, DateTime.Today.AddDays (-1), DateTime.Now));
		}
	}
}
