/*
 * Stores restaurant settings as XML entities. RestaurantProfile holds the options for the
 * restaurant screens, and each setter marks the object dirty. Whole profiles are read and written
 * through CustomConfig under one key and the profile's name. RestaurantConfig is a single record
 * whose DBProfileName names the profile currently in use; LoadCurrentProfile, GetDefaultProfile,
 * SaveProfile and ResetToDefaults all go through it. Both classes keep their cache, file lock and
 * commit timer in static fields shared by every instance. Both CommitChanges methods clear the
 * cached default record when it changed. They then delete every other stored entry with the same
 * name, so each name keeps one entry.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using App.Resources;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data;
using Timer = System.Timers.Timer;

namespace AccessRestrictions
{
	public class RestaurantProfile : XmlEntityBase<RestaurantProfile>
	{
		private const string NameField = "Name";

	    /// <summary>
	    /// Holds the same translated text as the initial name; CommitChanges compares the name
	    /// against it to decide whether to clear cachedDefault.
	    /// </summary>
	    private readonly string DefaultSettingsProfile = Translator.GetString(StringTable.GetString411());

		// Fields
		protected string name = Translator.GetString(StringTable.GetString411());
        protected int deleteReservationsAfterOrder;
		protected int locationsStatusRefresh = 1;
		protected int minutesBeforeReservation = 2;
		protected int minutesAfterReservation = 1;
	    protected List<long> itemsGroupsToHide;
        protected KeyValuePair<long, string> locationsGroupToShow;
        protected KeyValuePair<long, string> discountFromLocation;
        protected KeyValuePair<long, string> partnersGroupToShow;
	    protected int itemsGridWidth = 5;
		protected int itemsGridHeight = 7;
        protected int infoToShowOnItemButton;
        protected bool autoLogout = false;
	    protected bool combineOperationDetailsWhileOrdering = true;
		protected bool combineOperationDetailsOnFinish = true;
		protected bool printOnlyNewItems = true;
        protected bool checkAvailability = false;
        protected bool printPartialCustomerReceipts = false;
        protected bool askBeforeSaving = false;
        protected bool askBeforePrinting = false;
	    protected bool printBillBeforePayment = false;
        protected bool autoSelectDefaultTable = false;

        private string entitiesFile;
        /// <summary>
        /// profiles and restaurantProfile keep the result of the last LoadProfile call on this
        /// instance.
        /// </summary>
        private RestaurantProfile[] profiles;
        private RestaurantProfile restaurantProfile;

		// Static
	    protected static RestaurantProfile cachedDefault = null;

	    private static RestaurantProfile[] entityCache;

		/// <summary>
		/// A shared instance used only as a handle for querying and deleting stored entries.
		/// </summary>
		private static readonly RestaurantProfile staticEntity = new RestaurantProfile();
        /// <summary>
        /// Created unowned and shared by all instances, so every RestaurantProfile serializes its
        /// file access on one lock.
        /// </summary>
        private static readonly Mutex fileLock = new Mutex(false);
        private static Timer commitTimer;

		// Properties
		protected override string EntitiesFile
		{
			get
			{
				// The path is built once per instance from the user app-data folder, a fixed
				// prefix, the config suffix and an extension. RestaurantConfig builds the same
				// path from the same pieces.
				if (string.IsNullOrEmpty(entitiesFile))
					entitiesFile = Path.Combine(StoragePaths.UserAppDataFolder,
					                            StringTable.GetString2() +
					                            StoragePaths.ConfigFileSufix + StringTable.GetString1());
				return entitiesFile;
			}
		}

	    protected override RestaurantProfile[] EntityCache
	    {
	        get { return entityCache; }
	        set { entityCache = value; }
	    }

        protected override Mutex FileLock
        {
            get { return fileLock; }
        }

        /// <summary>
        /// RestaurantProfile returns true here, while RestaurantConfig returns false; commitTimer
        /// backs the timer slot the base class reads and writes.
        /// </summary>
        protected override bool LazyCommit
        {
            get { return true; }
        }

    protected override Timer CommitTimer
        {
            get { return commitTimer; }
            set { commitTimer = value; }
        }


        [DbColumn(NameField)]
		public string Name
		{
			get { return name; }
			// Every setter sets isDirty, which CommitChanges checks before clearing the cached
			// default.
			set { name = value; isDirty = true;	}
		}

		[DbColumn("LocationsStatusRefresh")]
		public int LocationsStatusRefresh
		{
			get { return locationsStatusRefresh; }
			set { locationsStatusRefresh = value; isDirty = true; }
		}

		[DbColumn("DeleteReservationsAfterOrder")]
		public int DeleteReservationsAfterOrder
		{
            get { return deleteReservationsAfterOrder; }
            set { deleteReservationsAfterOrder = value; isDirty = true; }
		}

		[DbColumn("MinutesBeforeReservation")]
		public int MinutesBeforeReservation
		{
			get { return minutesBeforeReservation; }
			set { minutesBeforeReservation = value; isDirty = true; }
		}

		[DbColumn("MinutesAfterReservation")]
		public int MinutesAfterReservation
		{
			get { return minutesAfterReservation; }
			set { minutesAfterReservation = value; isDirty = true; }
		}

        [DbColumn("ItemsGroupsToHide")]
        public List<long> ItemsGroupsToHide
        {
            get { return itemsGroupsToHide; }
            set { itemsGroupsToHide = value; isDirty = true; }
        }

        [DbColumn("LocationsGroupToShow")]
        public KeyValuePair<long, string> LocationsGroupToShow
        {
            get { return locationsGroupToShow; }
            set { locationsGroupToShow = value; isDirty = true; }
        }

        [DbColumn("DiscountFromLocation")]
        public KeyValuePair<long, string> DiscountFromLocation
        {
            get { return discountFromLocation; }
            set { discountFromLocation = value; isDirty = true; }
        }

        [DbColumn("PartnersGroupToShow")]
        public KeyValuePair<long, string> PartnersGroupToShow
        {
            get { return partnersGroupToShow; }
            set { partnersGroupToShow = value; isDirty = true; }
        }

		[DbColumn("ItemsGridWidth")]
		public int ItemsGridWidth
		{
			get { return itemsGridWidth; }
			set { itemsGridWidth = value; isDirty = true;	}
		}

		[DbColumn("ItemsGridHeight")]
		public int ItemsGridHeight
		{
			get { return itemsGridHeight; }
			set { itemsGridHeight = value; isDirty = true; }
		}

	    [DbColumn("InfoToShowOnItemButton")]
	    public int InfoToShowOnItemButton
	    {
            get { return infoToShowOnItemButton; }
	        set { infoToShowOnItemButton = value; isDirty = true; }
	    }

        [DbColumn("AutoLogout")]
        public bool AutoLogout
        {
            get { return autoLogout; }
            set { autoLogout = value; isDirty = true; }
        }

		[DbColumn("CombineOperationDetailsWhileOrdering")]
		public bool CombineOperationDetailsWhileOrdering
		{
			get { return combineOperationDetailsWhileOrdering; }
			set { combineOperationDetailsWhileOrdering = value; isDirty = true; }
		}

		[DbColumn("CombineOperationDetailsOnFinish")]
		public bool CombineOperationDetailsOnFinish
		{
			get { return combineOperationDetailsOnFinish; }
			set { combineOperationDetailsOnFinish = value; isDirty = true; }
		}

        [DbColumn("CheckAvailability")]
        public bool CheckAvailability
        {
            get { return checkAvailability; }
            set { checkAvailability = value; isDirty = true; }
        }

        [DbColumn("PrintPartialCustomerReceipts")]
        public bool PrintPartialCustomerReceipts
        {
            get { return printPartialCustomerReceipts; }
            set { printPartialCustomerReceipts = value; isDirty = true; }
        }

		[DbColumn("PrintOnlyNewItems")]
		public bool PrintOnlyNewItems
		{
			get { return printOnlyNewItems; }
			set { printOnlyNewItems = value; isDirty = true; }
		}

        [DbColumn("AskBeforeSaving")]
        public bool AskBeforeSaving
        {
            get { return askBeforeSaving; }
            set { askBeforeSaving = value; isDirty = true; }
        }

        [DbColumn("AskBeforePrinting")]
        public bool AskBeforePrinting
        {
            get { return askBeforePrinting; }
            set { askBeforePrinting = value; isDirty = true; }
        }

        [DbColumn("PrintBillBeforePayment")]
        public bool PrintBillBeforePayment
        {
            get { return printBillBeforePayment; }
            set { printBillBeforePayment = value; isDirty = true; }
        }

        /// <summary>
        /// The stored column name differs from the property name, so stored data is keyed by the
        /// column text.
        /// </summary>
        [DbColumn("AutoSelectFirstTable")]
        public bool AutoSelectDefaulTable
        {
            get { return autoSelectDefaultTable; }
            set { autoSelectDefaultTable = value; isDirty = true; }
        }


        // Constructores
		public RestaurantProfile()
		{
            PaymentType.GetAll().Find(x => x.BaseType == BasePaymentType.Cash);

            itemsGroupsToHide = new List<long>();

            var locationsGroups = LocationsGroup.GetAll();
            // Uses the second group's id when more than one group exists, otherwise id 1. For
            // example, groups with ids 1 and 5 give 5, and a single group gives 1. The cache must
            // hold that id for the name lookup.
            var defaultLocationsGroupId = locationsGroups.Length > 1 ? locationsGroups[1].Id : 1;
            var defaultLocationsGroupName = LocationsGroup.Cache.GetById(defaultLocationsGroupId).Name;
            locationsGroupToShow = new KeyValuePair<long, string>(defaultLocationsGroupId, defaultLocationsGroupName);

            var defaultLocationName = Location.Cache.GetById(1).Name;
            // The discount location defaults to location id 1 and its cached name.
            discountFromLocation = new KeyValuePair<long, string>(1, defaultLocationName);

            var partnersGroups = PartnersGroup.GetAll();
            // Same rule as locations: the second partners group if there are two or more,
            // otherwise id 1.
            var defaultPartnersGroupId = partnersGroups.Length > 1 ? partnersGroups[1].Id : 1;
            var defaultPartnersGroupName = PartnersGroup.Cache.GetById(defaultPartnersGroupId).Name;
            partnersGroupToShow = new KeyValuePair<long, string>(defaultPartnersGroupId, defaultPartnersGroupName);
		}

	    public override RestaurantProfile CommitChanges()
		{
			// the following line clears the cache
			if (isDirty && name == DefaultSettingsProfile)
				cachedDefault = null;

			// commit this copy first
			base.CommitChanges();

			// search for all entries (profiles) that have the same name; if found, delete all other
			RestaurantProfile entity = RestaurantProfile.staticEntity;
			var filter = new Dictionary<string, object>();
			filter.Add(StringTable.GetString412(), name);
			// For example, if entries 3 and 7 share this name and this object is 7, entry 3 is
			// deleted.
			foreach (RestaurantProfile i in entity.GetEntities(filter))
				if (i.id != id)
					staticEntity.DeleteEntity(i.id);

			return this;
		}

		public RestaurantProfile LoadProfile(string profile)
		{
            // Returns the first stored profile under that name, or a new profile with constructor
            // defaults when nothing is stored.
            profiles = CustomConfig.Get<RestaurantProfile>(StringTable.GetString413(), profile, string.Empty);
			if (profiles == null || profiles.Length < 1)
				restaurantProfile = new RestaurantProfile();
			else
				restaurantProfile = profiles[0];

			return restaurantProfile;
		}

		public RestaurantProfile LoadCurrentProfile()
		{
			return LoadProfile(GetCurrentProfileName());
		}

    	/// <summary>
    	/// Reads the profile named by RestaurantConfig.DefaultName, like LoadCurrentProfile, but is
    	/// static and leaves no instance fields set.
    	/// </summary>
    	public static RestaurantProfile GetDefaultProfile()
		{
            RestaurantProfile restaurantProfile;

            string restaurantDBProfileName = RestaurantConfig.DefaultName.DBProfileName;
            RestaurantProfile[] profiles = CustomConfig.Get<RestaurantProfile>(StringTable.GetString413(), restaurantDBProfileName, string.Empty);
            if (profiles == null || profiles.Length == 0)
                restaurantProfile = new RestaurantProfile();
            else
                restaurantProfile = profiles[0];

            return restaurantProfile;
		}

		public void ResetToDefaults()
		{
		    // The values below are written to the loaded current profile, not to this instance.
		    RestaurantProfile profile = LoadCurrentProfile();

		    profile.LocationsStatusRefresh = 2;
            profile.DeleteReservationsAfterOrder = 0;
            profile.MinutesBeforeReservation = 2;
            profile.MinutesAfterReservation = 1;

		    // The same new list is assigned to this instance's field and to the loaded profile, so
		    // both refer to one list.
		    itemsGroupsToHide = new List<long>();
            profile.ItemsGroupsToHide = itemsGroupsToHide;

            var locationsGroups = LocationsGroup.GetAll();
            var defaultLocationsGroupId = locationsGroups.Length > 1 ? locationsGroups[1].Id : 1;
            var defaultLocationsGroupName = LocationsGroup.Cache.GetById(defaultLocationsGroupId).Name;
            profile.LocationsGroupToShow = new KeyValuePair<long, string>(defaultLocationsGroupId, defaultLocationsGroupName);

            var defaultLocationName = Location.Cache.GetById(1).Name;
            profile.DiscountFromLocation = new KeyValuePair<long, string>(1, defaultLocationName);

            var partnersGroups = PartnersGroup.GetAll();
            var defaultPartnersGroupId = partnersGroups.Length > 1 ? partnersGroups[1].Id : 1;
            var defaultPartnersGroupName = PartnersGroup.Cache.GetById(defaultPartnersGroupId).Name;
            profile.PartnersGroupToShow = new KeyValuePair<long, string>(defaultPartnersGroupId, defaultPartnersGroupName);

            profile.ItemsGridWidth = 5;
            profile.ItemsGridHeight = 7;
            profile.InfoToShowOnItemButton = 0;
            profile.AutoLogout = false;
            profile.CombineOperationDetailsWhileOrdering = true;
			profile.CombineOperationDetailsOnFinish = true;
            profile.CheckAvailability = false;
            profile.PrintPartialCustomerReceipts = false;
            profile.PrintOnlyNewItems = true;
            profile.AskBeforeSaving = false;
            profile.AskBeforePrinting = false;
		    profile.PrintBillBeforePayment = false;
		    // This assigns the field directly, so only the earlier property setters mark the
		    // profile dirty.
		    profile.autoSelectDefaultTable = false;

			// The reset profile is stored under its own Name.
			CustomConfig.CommitChanges(new [] { profile }, StringTable.GetString413(), profile.Name);

            // set a selected profile as that default so it gets loaded each time the user logs in
		    var selectedProfileName = RestaurantConfig.DefaultName;
            // Records that name as the current profile and commits the config record right away.
            selectedProfileName.DBProfileName = profile.Name;
            selectedProfileName.CommitChanges();
		}

		public void SaveNewProfile(string newProfile)
		{
			// The new profile gets id 1, the given name and constructor defaults. Saving it does
			// not change which profile is current.
			RestaurantProfile profile = new RestaurantProfile();
			profile.Id = 1;
			profile.Name = newProfile;

            itemsGroupsToHide = new List<long>();
            profile.ItemsGroupsToHide = itemsGroupsToHide;

			CustomConfig.CommitChanges(new [] { profile }, StringTable.GetString413(), newProfile);
		}

		public RestaurantProfile SaveProfile()
		{
			// Saves under the current profile name from RestaurantConfig rather than this object's
			// Name.
			CustomConfig.CommitChanges(new[] { this }, StringTable.GetString413(), GetCurrentProfileName());
			return this;
		}

		public string[] GetProfileNames()
		{
			return CustomConfig.GetAllProfiles(StringTable.GetString413());
		}

		public string GetCurrentProfileName ()
		{
		    return RestaurantConfig.DefaultName.DBProfileName;
		}
	}

	/// <summary>
	/// A single settings record whose DBProfileName tells the profile code which RestaurantProfile
	/// to load.
	/// </summary>
	public class RestaurantConfig : XmlEntityBase<RestaurantConfig>
	{
		public const string DefaultProfileName = "RestaurantProfile";
		protected const string NameField = "Name";
		protected const string DBProfileNameField = "RestaurantDBProfile";

		// Fields
		protected string name = StringTable.GetString414();
		/// <summary>
		/// Defaults to the same translated text as a new RestaurantProfile's name. With no stored
		/// record, the current profile name therefore matches a freshly created profile.
		/// </summary>
		protected string dbname = Translator.GetString(StringTable.GetString411());

		// Static
		protected static RestaurantConfig cachedDefault;

		protected static RestaurantConfig[] entityCache;

		protected static readonly RestaurantConfig staticEntity = new RestaurantConfig();
		protected static readonly Mutex fileLock = new Mutex(false);
		protected static Timer commitTimer;

		protected string entitiesFile;

		// Properties
		protected override string EntitiesFile
		{
			get
			{
				if (string.IsNullOrEmpty(entitiesFile))
					entitiesFile = Path.Combine(StoragePaths.UserAppDataFolder, StringTable.GetString2() + StoragePaths.ConfigFileSufix + StringTable.GetString1());
				return entitiesFile;
			}
		}

		protected override RestaurantConfig[] EntityCache
		{
			get { return entityCache; }
			set { entityCache = value; }
		}

		protected override Mutex FileLock
		{
			get { return fileLock; }
		}

		protected override bool LazyCommit
		{
			// RestaurantConfig returns false here, unlike RestaurantProfile.
			get { return false; }
		}

		protected override Timer CommitTimer
		{
			get { return commitTimer; }
			set { commitTimer = value; }
		}


		[DbColumn(NameField)]
		public string Name
		{
			get { return name; }
			set { name = value; isDirty = true; }
		}

		[DbColumn(DBProfileNameField)]
		public string DBProfileName
		{
			get { return dbname; }
			set { dbname = value; isDirty = true; }
		}

		public static RestaurantConfig DefaultName
		{
			get
			{
				// Looks the record up only while the cache is empty. After CommitChanges clears
				// the cache, the next read goes back to storage.
				if (cachedDefault == null)
					cachedDefault = FindByDbProfileName(StringTable.GetString414());
				RestaurantConfig c = cachedDefault;
				if (c == null)
				{
					// When nothing is stored, an unsaved record with the default name and default
					// DBProfileName is cached. Repeated calls then return that same object until
					// it is committed.
					c = new RestaurantConfig();
					c.Name = StringTable.GetString414();
					cachedDefault = c;
				}
				return c;
			}
		}

		#region Methods

		public override RestaurantConfig CommitChanges()
		{
			// the following line clears the cache
			if (isDirty && name == StringTable.GetString414())
				cachedDefault = null;

			// commit this copy first
			base.CommitChanges();

			// search for all entries (profiles) that have the same name; if found, delete all other
			RestaurantConfig entity = RestaurantConfig.staticEntity;
			var filter = new Dictionary<string, object>();
			filter.Add(StringTable.GetString412(), name);
			foreach (RestaurantConfig i in entity.GetEntities(filter))
				if (i.id != id)
					staticEntity.DeleteEntity(i.id);

			return this;
		}

		public static RestaurantConfig FindByDbProfileName(string name)
		{
			var filter = new Dictionary<string, object>();
			filter.Add(StringTable.GetString412(), name);
			// Filters on the same key CommitChanges uses to match names. DefaultName treats a null
			// result as no stored record.
			return staticEntity.GetSingleEntity(filter);
		}

		#endregion
	}
}
