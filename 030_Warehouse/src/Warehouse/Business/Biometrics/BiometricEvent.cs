/*
 * Maps one reading from a reader to a row of biometricevents through DbEntity, and runs two
 * queries over that table. GetRecent returns the newest rows that are not deleted. GetUnknownUsers
 * groups the readings that are not deleted by device user id, keeps only the ids with no identity
 * row that is not deleted, and pairs each id with the time of its latest reading.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Business.Biometrics
{
	public enum BiometricEventResult
	{
		/// <summary>
		/// Registered is the first member, so it is the default value, and a reading whose result
		/// is never set is stored as Registered.
		/// </summary>
		Registered,
		Failed,
		Unauthorized,
		Rejected
	}

	/// <summary>One reading sent by a reader (table biometricevents).</summary>
	public class BiometricEvent : DbEntity<BiometricEvent>
	{
		protected override string TableName => "biometricevents";

		[DbColumn ("At")]
		public DateTime At { get; set; }

		[DbColumn ("DeviceUserID")]
		public string DeviceUserId { get; set; } = string.Empty;

		[DbColumn ("DeviceID")]
		public long DeviceId { get; set; }

		[DbColumn ("Result")]
		public BiometricEventResult Result { get; set; }

		[DbColumn ("Message")]
		public string Message { get; set; } = string.Empty;

		/// <summary>The newest readings, newest first.</summary>
		public static List<BiometricEvent> GetRecent (int count)
		{
			// ID DESC orders readings that share the same moment, so the newest row comes first.
			// LIMIT @count caps how many rows are returned.
			return BusinessDomain.DataAccessProvider.ExecuteList<BiometricEvent> (
				"SELECT * FROM biometricevents WHERE Deleted = 0 ORDER BY At DESC, ID DESC LIMIT @count", new DbParam ("count", count));
		}

		/// <summary>The device user ids read with no identity in the database, with their last reading, newest first.</summary>
		public static List<KeyValuePair<string, DateTime>> GetUnknownUsers ()
		{
			List<KeyValuePair<string, DateTime>> unknown = new List<KeyValuePair<string, DateTime>> ();
			using IDataReader reader = BusinessDomain.DataAccessProvider.ExecuteReader (
				"SELECT e.DeviceUserID, MAX(e.At) FROM biometricevents e " +
				"WHERE e.Deleted = 0 AND NOT EXISTS (SELECT 1 FROM biometricidentities i WHERE i.Deleted = 0 AND i.DeviceUserID = e.DeviceUserID) " +
				"GROUP BY e.DeviceUserID ORDER BY MAX(e.At) DESC");
			// MAX(e.At) is read as a plain value and turned into a DateTime by
			// DataProvider.ConvertValue, rather than read with a typed getter.
			while (reader.Read ())
				unknown.Add (new KeyValuePair<string, DateTime> (reader.GetString (0),
					(DateTime) DataProvider.ConvertValue (reader.GetValue (1), typeof (DateTime))));
			return unknown;
		}
	}
}
