using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Business.Biometrics
{
	/// <summary>What a reader's readings are for.</summary>
	public enum BiometricPurpose
	{
		Passive,
		Punch,
		Standalone,
		/// <summary>The gym's entrance: members' readings are check-ins and check-outs.</summary>
		GymEntrance
	}

	/// <summary>A biometric reader that registered with the web server (table biometricdevices).</summary>
	public class BiometricDevice : DbEntity<BiometricDevice>
	{
		protected override string TableName => "biometricdevices";

		[DbColumn ("Name")]
		public string Name { get; set; } = string.Empty;

		[DbColumn ("Serial")]
		public string Serial { get; set; } = string.Empty;

		[DbColumn ("LastIP")]
		public string LastIp { get; set; } = string.Empty;

		[DbColumn ("Info")]
		public string Info { get; set; } = string.Empty;

		[DbColumn ("Purpose")]
		public int PurposeValue { get; set; }

		public BiometricPurpose Purpose
		{
			get => (BiometricPurpose) PurposeValue;
			set => PurposeValue = (int) value;
		}

		[DbColumn ("PointID")]
		public long PointId { get; set; }

		[DbColumn ("DirectionMode")]
		public int DirectionModeValue { get; set; }

		[DbColumn ("Enabled")]
		public bool Enabled { get; set; } = true;

		[DbColumn ("SyncUsers")]
		public bool SyncUsers { get; set; }

		[DbColumn ("LastSeen")]
		public DateTime? LastSeen { get; set; }

		/// <summary>The name, or the serial number when the device has no name.</summary>
		public string DisplayName => string.IsNullOrEmpty (Name) ? Serial : Name;

		public bool IsActive => Enabled && !Deleted;

		public static List<BiometricDevice> GetAll ()
		{
			return Load ("1 = 1");
		}

		/// <summary>Whether an active reader is set for that purpose.</summary>
		public static bool AnyFor (BiometricPurpose purpose)
		{
			return GetAll ().Any (d => d.IsActive && d.Purpose == purpose);
		}

		public void Save ()
		{
			CommitChanges ();
		}

		public static void Delete (long id)
		{
			BusinessDomain.DataAccessProvider.ExecuteNonQuery ("UPDATE biometricdevices SET Deleted = 1 WHERE ID = @id", new DbParam ("id", id));
			Cache.Remove (id);
		}
	}
}
