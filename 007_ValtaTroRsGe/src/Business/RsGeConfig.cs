/*
 * Holds the database's waybill-service settings and the lists fetched from the service, loaded as
 * one custom-config row and saved back under the same category and profile. Current reads that row
 * lazily and caches it until Reset is called. Editors take copies through the Get methods and hand
 * values back through the Set methods. Only CommitChanges writes anything. RememberVehicle keeps a
 * short, newest-first history of vehicles and drivers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business.Entities;

namespace Warehouse.Business.RsGe
{
	/// <summary>
	/// The RS.GE settings of the database: the service user, what is declared and how, the
	/// transport proposed, the locations' addresses, the unit map and the lists loaded from the
	/// service. Kept as one settings row (customconfig "rsge"/"config").
	/// </summary>
	public class RsGeConfig : XmlEntityBase<RsGeConfig>
	{
		/// <summary>
		/// Category and profile together name the single row that Current reads and CommitChanges
		/// writes.
		/// </summary>
		private const string Category = "rsge";
		private const string Profile = "config";
		/// <summary>
		/// The vehicle history never holds more than this many entries.
		/// </summary>
		private const int MaxVehicles = 10;
		private static RsGeConfig current;

		public static RsGeConfig Current
		{
			get {
				// The first stored row wins. When none exists yet, defaults are used until
				// CommitChanges saves them.
				if (current == null)
					current = CustomConfig.Get<RsGeConfig> (Category, Profile).FirstOrDefault () ?? new RsGeConfig ();
				return current;
			}
		}

		/// <summary>Drops the settings read, e.g. when another database is connected.</summary>
		public static void Reset ()
		{
			// The next read of Current loads the row again.
			current = null;
		}

		public string ServiceUser { get; set; } = string.Empty;

		public string Password { get; set; } = string.Empty;

		public long SellerUnId { get; set; }

		public bool AutoSales { get; set; }

		public bool AutoTransfers { get; set; }

		public bool CloseWithoutTransport { get; set; }

		public int SaleWaybillType { get; set; } = 3;

		public int TransferWaybillType { get; set; } = 1;

		public int TransportTypeId { get; set; }

		public string CarNumber { get; set; } = string.Empty;

		public string DriverTin { get; set; } = string.Empty;

		public Dictionary<long, string> LocationAddresses { get; set; } = new Dictionary<long, string> ();

		public Dictionary<string, int> UnitMap { get; set; } = new Dictionary<string, int> ();

		public List<KeyValuePair<int, string>> ServiceUnits { get; set; } = new List<KeyValuePair<int, string>> ();

		public List<KeyValuePair<int, string>> WaybillTypes { get; set; } = new List<KeyValuePair<int, string>> ();

		public List<KeyValuePair<int, string>> TransportTypes { get; set; } = new List<KeyValuePair<int, string>> ();

		/// <summary>The vehicles used last, newest first: number, driver's id and name.</summary>
		public List<string []> Vehicles { get; set; } = new List<string []> ();

		public bool HasCredentials ()
		{
			// Both the user and the password must be non-empty.
			return !string.IsNullOrEmpty (ServiceUser) && !string.IsNullOrEmpty (Password);
		}

		public string GetPassword ()
		{
			return Password ?? string.Empty;
		}

		public void SetPassword (string password)
		{
			Password = password ?? string.Empty;
		}

		public RsGeClient CreateClient ()
		{
			return new RsGeClient (ServiceUser, GetPassword ());
		}

		public void CommitChanges ()
		{
			CustomConfig.CommitChanges (this, Category, Profile);
		}

		/// <summary>
		/// Returns a copy, so edits to it change nothing here until SetLocationAddresses is called.
		/// </summary>
		public Dictionary<long, string> GetLocationAddresses () => new Dictionary<long, string> (LocationAddresses);

		public void SetLocationAddresses (Dictionary<long, string> addresses) => LocationAddresses = addresses;

		/// <summary>
		/// The copy matches units ignoring case under the current culture, so "kg" and "KG" find
		/// the same entry.
		/// </summary>
		public Dictionary<string, int> GetUnitMap () => new Dictionary<string, int> (UnitMap, StringComparer.CurrentCultureIgnoreCase);

		public void SetUnitMap (Dictionary<string, int> map) => UnitMap = map;

		/// <summary>
		/// These getters also return copies. The setters keep the list they are given, not a copy.
		/// </summary>
		public List<KeyValuePair<int, string>> GetServiceUnits () => ServiceUnits.ToList ();

		public void SetServiceUnits (List<KeyValuePair<int, string>> units) => ServiceUnits = units;

		public List<KeyValuePair<int, string>> GetWaybillTypes () => WaybillTypes.ToList ();

		public void SetWaybillTypes (List<KeyValuePair<int, string>> types) => WaybillTypes = types;

		public List<KeyValuePair<int, string>> GetTransportTypes () => TransportTypes.ToList ();

		public void SetTransportTypes (List<KeyValuePair<int, string>> types) => TransportTypes = types;

		/// <summary>Puts the vehicle first in the history, once; an empty number is not kept.</summary>
		public void RememberVehicle (string car, string driverTin, string driverName)
		{
			if (string.IsNullOrWhiteSpace (car))
				return;
			// An entry with the same number and driver id is removed first, so each vehicle
			// appears once. A null driver id is stored as empty.
			Vehicles.RemoveAll (v => v [0] == car && v [1] == (driverTin ?? string.Empty));
			Vehicles.Insert (0, new [] { car, driverTin ?? string.Empty, driverName ?? string.Empty });
			// For example, with 10 entries a new one makes 11, and the oldest entry, at index 10,
			// is dropped.
			if (Vehicles.Count > MaxVehicles)
				Vehicles.RemoveRange (MaxVehicles, Vehicles.Count - MaxVehicles);
		}

		public List<(string, string, string)> GetRecentVehicles ()
		{
			// Each stored entry is expected to hold number, driver id and name at indexes 0 to 2.
			return Vehicles.Select (v => (v [0], v [1], v [2])).ToList ();
		}
	}
}
