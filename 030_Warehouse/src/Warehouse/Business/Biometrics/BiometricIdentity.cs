using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Business.Biometrics
{
	public enum BiometricPersonKind
	{
		None,
		Employee,
		Partner,
		/// <summary>A gym member: a partner.</summary>
		Member = Partner
	}

	/// <summary>Who a device user id stands for (table biometricidentities).</summary>
	public class BiometricIdentity : DbEntity<BiometricIdentity>
	{
		protected override string TableName => "biometricidentities";

		/// <summary>The most digits a device user id has.</summary>
		public const int MaxUserIdLength = 9;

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

		public static BiometricIdentity GetByPerson (BiometricPersonKind kind, long personId)
		{
			return Load ("PersonKind = @kind AND PersonID = @person", new DbParam ("kind", kind), new DbParam ("person", personId)).FirstOrDefault ();
		}

		/// <summary>A device user id for a person of that code: its digits, else the next free number.</summary>
		public static string SuggestUserId (string code)
		{
			string digits = new string ((code ?? string.Empty).Where (char.IsDigit).ToArray ()).TrimStart ('0');
			if (digits.Length is > 0 and <= MaxUserIdLength && GetAll ().All (i => i.DeviceUserId != digits))
				return digits;
			return (GetAll ().Select (i => long.TryParse (i.DeviceUserId, out long n) ? n : 0).DefaultIfEmpty ().Max () + 1).ToString ();
		}

		/// <summary>Why the device user id cannot be the person's; null when it can (an empty one removes it).</summary>
		public static string Validate (string userId, BiometricPersonKind kind, long personId)
		{
			userId = userId?.Trim () ?? string.Empty;
			if (userId.Length == 0)
				return null;
			if (userId.Length > MaxUserIdLength || !userId.All (char.IsDigit))
				return string.Format (Translator.GetString ("The reader number must be up to {0} digits."), MaxUserIdLength);
			BiometricIdentity other = GetAll ().FirstOrDefault (i => i.DeviceUserId == userId);
			if (other != null && (other.PersonKind != kind || other.PersonId != personId))
				return Translator.GetString ("This reader number belongs to someone else.");
			return null;
		}

		/// <summary>
		/// Sets the person's device user id (an empty one removes it) and asks the readers that keep their
		/// users in step for a sync; returns why it could not, or null.
		/// </summary>
		public static string SetNumber (string userId, BiometricPersonKind kind, long personId, long byUserId)
		{
			string error = Validate (userId, kind, personId);
			if (error != null)
				return error;

			userId = userId.Trim ();
			BiometricIdentity identity = GetByPerson (kind, personId);
			if ((identity?.DeviceUserId ?? string.Empty) == userId)
				return null;
			if (userId.Length == 0)
				BusinessDomain.DataAccessProvider.ExecuteNonQuery ("UPDATE biometricidentities SET Deleted = 1 WHERE ID = @id", new DbParam ("id", identity.Id));
			else {
				identity ??= new BiometricIdentity { PersonKind = kind, PersonId = personId };
				identity.DeviceUserId = userId;
				identity.CommitChanges ();
			}
			foreach (BiometricDevice device in BiometricDevice.GetAll ().Where (d => d.IsActive && d.SyncUsers))
				BiometricUserSync.RequestSync (device.Id);
			return null;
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
		/// <summary>A reading was recorded as a movement of a known person.</summary>
		public static event EventHandler<BiometricMovement> Recorded;

		/// <summary>Tells the listeners of <see cref="Recorded"/> about a movement.</summary>
		public static void OnRecorded (BiometricMovement movement)
		{
			Recorded?.Invoke (null, movement);
		}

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
