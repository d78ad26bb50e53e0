using System.Collections.Generic;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Business.Biometrics
{
	public enum BiometricPersonKind
	{
		None,
		Employee,
		Partner
	}

	/// <summary>Who a device user id stands for (table biometricidentities).</summary>
	public class BiometricIdentity : DbEntity<BiometricIdentity>
	{
		protected override string TableName => "biometricidentities";

		[DbColumn ("DeviceUserID")]
		public string DeviceUserId { get; set; } = string.Empty;

		[DbColumn ("PersonKind")]
		public BiometricPersonKind PersonKind { get; set; }

		[DbColumn ("PersonID")]
		public long PersonId { get; set; }

		public static List<BiometricIdentity> GetAll ()
		{
			return Load ("1 = 1");
		}
	}

	/// <summary>The users known to be stored on each reader (table biometricdeviceusers).</summary>
	public static class BiometricDeviceUser
	{
		/// <summary>Forgets which users the reader holds, so all of them are sent to it again.</summary>
		public static void ForgetDevice (long deviceId)
		{
			BusinessDomain.DataAccessProvider.ExecuteNonQuery ("DELETE FROM biometricdeviceusers WHERE DeviceID = @device", new DbParam ("device", deviceId));
		}
	}

	/// <summary>Marks a reader for a user sync on its next contact.</summary>
	public static class BiometricUserSync
	{
		public static void RequestSync (long deviceId)
		{
			BusinessDomain.DataAccessProvider.ExecuteNonQuery ("UPDATE biometricdevices SET SyncRequested = 1 WHERE ID = @device", new DbParam ("device", deviceId));
		}
	}

	/// <summary>The commands queued for the readers (table biometriccommands).</summary>
	public static class BiometricCommand
	{
		/// <summary>The commands not yet delivered to the reader.</summary>
		public static int CountPending (long deviceId)
		{
			return (int) BusinessDomain.DataAccessProvider.ExecuteScalar<long> (
				"SELECT COUNT(*) FROM biometriccommands WHERE DeviceID = @device AND Delivered = 0", new DbParam ("device", deviceId));
		}
	}

	/// <summary>Routes queued commands to the readers.</summary>
	public static class BiometricRouter
	{
		/// <summary>
		/// Queues the reader's failed commands again, on behalf of the user; the reader fetches them on its
		/// next contact. Returns how many were queued again.
		/// </summary>
		public static int Retry (long userId, long deviceId)
		{
			return BusinessDomain.DataAccessProvider.ExecuteNonQuery (
				"UPDATE biometriccommands SET Failed = 0, UserID = @user WHERE DeviceID = @device AND Delivered = 0 AND Failed = 1",
				new DbParam ("user", userId), new DbParam ("device", deviceId));
		}
	}
}
