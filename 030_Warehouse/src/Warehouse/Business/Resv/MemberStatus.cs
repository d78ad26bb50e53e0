using System;
using System.Globalization;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Business.Resv
{
	/// <summary>What a member holds on a day (see <see cref="GymService.GetStatus"/>) and whether it lets them in.</summary>
	public class MemberStatus
	{
		public Partner Partner { get; set; }

		public MemberStatusKind Kind { get; set; }

		/// <summary>The membership the desk works on, when the member has one.</summary>
		public Membership Membership { get; set; }

		/// <summary>The pass an entry uses, when the member holds one with sessions left.</summary>
		public SessionPass Pass { get; set; }

		public bool MayEnter { get; set; }

		public bool HasMembership => Membership != null;

		public bool IsFrozen => Membership?.Status == MembershipStatus.Frozen;

		/// <summary>The days from the day to the last paid one.</summary>
		public int DaysLeft { get; set; }

		/// <summary>The days since the paid period ended.</summary>
		public int DaysOverdue { get; set; }

		public int PassRemaining => Pass?.Remaining ?? 0;
	}

	/// <summary>A locker held by a member: the booking that holds it and the locker.</summary>
	public class LockerAssignment
	{
		public Booking Booking { get; set; }

		public Resource Locker { get; set; }

		public bool HasEnd => Booking != null && Booking.EndDate < Booking.OpenEnd;

		public DateTime Until => Booking?.EndDate ?? Booking.OpenEnd;
	}

	/// <summary>
	/// Whether the desk records exits, and after how many minutes an entry without an exit counts as
	/// gone (0: never). Kept in the configuration table.
	/// </summary>
	public class GymExitPolicy
	{
		private const string TrackExitsKey = "GymTrackExits";
		private const string AutoExitKey = "GymAutoExitMinutes";

		public bool TrackExits { get; set; }

		public int AutoExitMinutes { get; set; }

		/// <summary>Whether the count of members inside means anything.</summary>
		public bool ShowsInside => TrackExits || AutoExitMinutes > 0;

		public static GymExitPolicy Load ()
		{
			return new GymExitPolicy {
				TrackExits = ReadValue (TrackExitsKey) == "1",
				AutoExitMinutes = int.TryParse (ReadValue (AutoExitKey), out int minutes) ? minutes : 0
			};
		}

		public void Save ()
		{
			WriteValue (TrackExitsKey, TrackExits ? "1" : "0");
			WriteValue (AutoExitKey, Math.Max (0, AutoExitMinutes).ToString (CultureInfo.InvariantCulture));
		}

		internal static string ReadValue (string key)
		{
			return BusinessDomain.DataAccessProvider.ExecuteScalar<string> ("SELECT Value FROM configuration WHERE Key = @key AND UserID = 0", new DbParam ("key", key));
		}

		internal static void WriteValue (string key, string value)
		{
			BusinessDomain.DataAccessProvider.ExecuteNonQuery ("INSERT INTO configuration (Key, Value, UserID) VALUES (@key, @value, 0) " +
				"ON CONFLICT (Key, UserID) DO UPDATE SET Value = @value", new DbParam ("key", key), new DbParam ("value", value));
		}
	}
}
