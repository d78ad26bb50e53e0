using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace ValtaTro.ePayment.SelveTor
{
	/// <summary>
	/// One e-commerce store to pull orders from. Several profiles can be
	/// configured, each fetched in turn.
	/// </summary>
	public class SelveTorStore : XmlEntityBase<SelveTorStore>
	{
		public const string PROFILE = "stores";

		private string name = "";
		private string user = "";
		private string password = "";
		private long locationId = 0;
		private long paymentTypeId = 0;
		private bool restaurantMode = false;
		private long ordersTableId = 0;
		private bool onlyInStock = false;
		private bool enabled = true;
		private DateTime lastDelivered = DateTime.MinValue;

		// Every catalog the order's products may live in, besides the store's
		// own one.
		public List<long> StockLocationIds { get; set; } = new List<long>();

		/// <summary>
		/// As in the sync config, these overrides only satisfy the base class; file and lock access
		/// throw.
		/// </summary>
		private SelveTorStore[] entities;
		protected override SelveTorStore[] EntityCache { get => entities; set => entities = value; }
		protected override string EntitiesFile => throw new System.NotSupportedException();
		protected override System.Threading.Mutex FileLock => throw new System.NotSupportedException();

		// Save/load can happen from several threads at once; one lock keeps the
		// load-modify-save round trips (LastDelivered) consistent.
		private static readonly object storesLock = new object();

		public static List<SelveTorStore> GetAll()
		{
			lock (storesLock)
			{
				// A failed read yields an empty list, which callers cannot tell apart from no
				// stores configured.
				try
				{
					return CustomConfig.Get<SelveTorStore>(SelveTorSyncConfig.CATEGORY_NAME, PROFILE)
						.ToList();
				}
				catch
				{
					return new List<SelveTorStore>();
				}
			}
		}

		public static void SaveAll(IEnumerable<SelveTorStore> stores)
		{
			lock (storesLock)
			{
				CustomConfig.CommitChanges(stores.ToArray(), SelveTorSyncConfig.CATEGORY_NAME, PROFILE);
			}

			// Rescheduling runs outside the lock so the launcher is not called while the lock is
			// held.
			SelveTorSyncLauncher.Reschedule();
		}

		/// <summary>
		/// Record the newest order a store has delivered.
		///
		/// Deliberately narrower than SaveAll: it reloads and changes one field,
		/// and only ever moves the timestamp forward.
		/// </summary>
		public static void SaveLastDelivered(string storeName, DateTime lastDelivered)
		{
			lock (storesLock)
			{
				// Reloading inside the lock means a save made between the caller's own load and
				// this one is not overwritten with stale values.
				var all = GetAll();
				// Store names match case-insensitively, so "Shop" and "shop" are treated as the
				// same profile.
				var store = all.FirstOrDefault(s => string.Equals(s.Name, storeName, StringComparison.OrdinalIgnoreCase));

				// Both sides go through AsUtc before comparing, so local and UTC values compare on
				// one scale; an older or equal time, or an unknown store, changes nothing.
				if (store == null || SelveTorSync.AsUtc(store.LastDelivered) >= SelveTorSync.AsUtc(lastDelivered))
					return;

				store.LastDelivered = lastDelivered;
				// The lock is re-entrant for the same thread, so the nested GetAll and SaveAll
				// calls take it again without blocking.
				SaveAll(all);
			}
		}

		[DbColumn("Name")]
		public string Name
		{ get => name; set { name = value; isDirty = true; } }

		[DbColumn("User")]
		public string User
		{ get => user; set { user = value; isDirty = true; } }

		[DbColumn("Password")]
		public string Password
		{ get => password; set { password = value; isDirty = true; } }

		// The catalog the site is set up on.
		[DbColumn("LocationId")]
		public long LocationId
		{ get => locationId; set { locationId = value; isDirty = true; } }

		[DbColumn("PaymentTypeId")]
		public long PaymentTypeId
		{ get => paymentTypeId; set { paymentTypeId = value; isDirty = true; } }

		[DbColumn("Enabled")]
		public bool Enabled
		{ get => enabled; set { enabled = value; isDirty = true; } }

		[DbColumn("LastDelivered")]
		public DateTime LastDelivered
		{ get => lastDelivered; set { lastDelivered = value; isDirty = true; } }

		[DbColumn("RestaurantMode")]
		public bool RestaurantMode
		{ get => restaurantMode; set { restaurantMode = value; isDirty = true; } }

		[DbColumn("OrdersTableId")]
		public long OrdersTableId
		{ get => ordersTableId; set { ordersTableId = value; isDirty = true; } }

		[DbColumn("OnlyInStock")]
		public bool OnlyInStock
		{ get => onlyInStock; set { onlyInStock = value; isDirty = true; } }

		/// <summary>
		/// The stock catalogs to search, the store's own first. Falls back to
		/// the store's own catalog when no others are listed.
		/// </summary>
		public List<long> AllStockLocations()
		{
			// The main catalog is put first so Distinct keeps it in front; ids of zero or less and
			// ids missing from the cache are dropped. For example main 3 with extras [5, 3, 0]
			// gives [3, 5].
			return new[] { locationId }
				.Concat(StockLocationIds ?? new List<long>())
				.Where(id => id > 0 && Location.Cache.GetById(id) != null)
				.Distinct()
				.ToList();
		}

		// The extra catalogs, without the main one.
		[JsonIgnore]
		public string StockLocationsText
		{
			get
			{
				// Ids whose catalog is gone or has no name are left out rather than shown as
				// blanks.
				return string.Join(", ", (StockLocationIds ?? new List<long>())
					.Where(id => id != locationId)
					.Select(id => Location.Cache.GetById(id)?.Name)
					.Where(n => !string.IsNullOrEmpty(n)));
			}
		}

		[JsonIgnore]
		public string LocationName => Location.Cache.GetById(locationId)?.Name ?? "";

		[JsonIgnore]
		public string OrdersTableName
		{
			get
			{
				// Zero or less means no table is set, so no lookup is made.
				if (ordersTableId <= 0)
					return "";
				return Location.Cache.GetById(ordersTableId)?.Name ?? "";
			}
		}

		[JsonIgnore]
		public string ModeText => RestaurantMode ? Translator.GetString("Restaurant") : Translator.GetString("Sales");

		[JsonIgnore]
		public string PaymentTypeName
		{
			get
			{
				if (paymentTypeId <= 0)
					return "";
				return PaymentType.Cache.GetById(paymentTypeId)?.Name ?? "";
			}
		}

		[JsonIgnore]
		public string EnabledText => Enabled ? Translator.GetString("Yes") : Translator.GetString("No");
	}
}
