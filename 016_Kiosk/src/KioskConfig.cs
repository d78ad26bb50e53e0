using System.Collections.Generic;
using System.IO;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Kiosk
{
	/// <summary>
	/// The kiosk's own configuration - the screen's orientation, grid, locations, printing and timeouts -
	/// kept as a custom configuration per profile name.
	/// </summary>
	public class KioskConfig : XmlEntityBase<KioskConfig>
	{
		private string name = Translator.GetString("Self-Service Screen");
		private List<long> itemsGroupsToHide = new List<long>();
		private KeyValuePair<long, string> discountFromLocation;
		private KeyValuePair<long, string> orderLocation;
		// id 0 = none
		private KeyValuePair<long, string> orderLocationsGroup;
		private KeyValuePair<long, string> partnersGroupToShow;
		private int orientation;
		private int gridColumns;
		private bool showBanner = true;
		private string welcomeText = string.Empty;
		private bool askCustomerCard;
		private bool allowPayAtCounter = true;
		private bool printKitchenOrder = true;
		private bool printCustomerOrder = true;
		private bool useModifiers = true;
		private bool checkAvailability;
		private int idleTimeoutSeconds = 90;
		private int thanksSeconds = 8;
		private static KioskConfig[] entityCache;
		private static System.Timers.Timer commitTimer;
		private string entitiesFile;
		private KioskConfig current;
		private static readonly KioskConfig staticEntity = new KioskConfig();
		private static readonly System.Threading.Mutex fileLock = new System.Threading.Mutex(false);

		/// <summary>The category the kiosk's configurations are kept under.</summary>
		public const string Category = "kiosk";

		/// <summary>
		/// The defaults are taken from the caches at construction time. An unknown location or
		/// group leaves its name empty, but the id is kept.
		/// </summary>
		public KioskConfig()
		{
			// the root location and the second partners group (the first when there is only one)
			string location = Location.Cache.GetById(1)?.Name ?? string.Empty;
			discountFromLocation = new KeyValuePair<long, string>(1, location);
			orderLocation = new KeyValuePair<long, string>(1, location);
			orderLocationsGroup = new KeyValuePair<long, string>(0, string.Empty);

			var groups = PartnersGroup.GetAll();

			// With two or more partners groups the second one is used; otherwise id 1 is used
			// whether or not it exists.
			long group = groups.Length > 1 ? groups[1].Id : 1;
			partnersGroupToShow = new KeyValuePair<long, string>(
				group,
				PartnersGroup.Cache.GetById(group)?.Name ?? string.Empty);
		}

		protected override string EntitiesFile
		{
			get
			{
				if (string.IsNullOrEmpty(entitiesFile))
					entitiesFile = Path.Combine(StoragePaths.UserAppDataFolder, $"Kiosk{StoragePaths.ConfigFileSufix}{Resources.StringResources.GetString24()}");

				return entitiesFile;
			}
		}

		protected override System.Threading.Mutex FileLock { get { return fileLock; } }

		protected override KioskConfig[] EntityCache { get { return entityCache; } set { entityCache = value; } }

		/// <summary>
		/// With lazy commit, writes go through the commit timer rather than straight to the file.
		/// </summary>
		protected override bool LazyCommit { get { return true; } }

		protected override System.Timers.Timer CommitTimer { get { return commitTimer; } set { commitTimer = value; } }

		/// <summary>The screen's name - and the profile its configuration is kept under (see <see cref="LoadOrCreateProfile"/>).</summary>
		[DbColumn("Name")]
		public string Name
		{
			get { return name; }
			set { name = value; isDirty = true; }
		}

		/// <summary>The products in the groups with these ids are hidden from the screen.</summary>
		[DbColumn("ItemsGroupsToHide")]
		public List<long> ItemsGroupsToHide
		{
			get { return itemsGroupsToHide; }
			set { itemsGroupsToHide = value; isDirty = true; }
		}

		/// <summary>The location the discount is taken from.</summary>
		[DbColumn("DiscountFromLocation")]
		public KeyValuePair<long, string> DiscountFromLocation
		{
			get { return discountFromLocation; }
			set { discountFromLocation = value; isDirty = true; }
		}
		/// <summary>The location orders are recorded on.</summary>
		[DbColumn("OrderLocation")]
		public KeyValuePair<long, string> OrderLocation
		{
			get { return orderLocation; }
			set { orderLocation = value; isDirty = true; }
		}

		/// <summary>The locations group orders are recorded on; id 0 = none.</summary>
		[DbColumn("OrderLocationsGroup")]
		public KeyValuePair<long, string> OrderLocationsGroup
		{
			get { return orderLocationsGroup; }
			set { orderLocationsGroup = value; isDirty = true; }
		}

		/// <summary>The partners group the screen shows its customers from.</summary>
		[DbColumn("PartnersGroupToShow")]
		public KeyValuePair<long, string> PartnersGroupToShow
		{
			get { return partnersGroupToShow; }
			set { partnersGroupToShow = value; isDirty = true; }
		}

		/// <summary>The window's orientation - an <see cref="Kiosk.Orientation"/>.</summary>
		[DbColumn("Orientation")]
		public int Orientation
		{
			get { return orientation; }
			set { orientation = value; isDirty = true; }
		}

		/// <summary>The category grid's columns.</summary>
		[DbColumn("GridColumns")]
		public int GridColumns
		{
			get { return gridColumns; }
			set { gridColumns = value; isDirty = true; }
		}

		/// <summary>Whether the screen shows its banner strip; on by default.</summary>
		[DbColumn("ShowBanner")]
		public bool ShowBanner
		{
			get { return showBanner; }
			set { showBanner = value; isDirty = true; }
		}

		/// <summary>The banner's welcome text; empty by default.</summary>
		[DbColumn("WelcomeText")]
		public string WelcomeText
		{
			get { return welcomeText; }
			set { welcomeText = value; isDirty = true; }
		}

		/// <summary>Whether the customer's card is asked for; off by default.</summary>
		[DbColumn("AskCustomerCard")]
		public bool AskCustomerCard
		{
			get { return askCustomerCard; }
			set { askCustomerCard = value; isDirty = true; }
		}

		/// <summary>Whether an order can be paid at the counter; on by default.</summary>
		[DbColumn("AllowPayAtCounter")]
		public bool AllowPayAtCounter
		{
			get { return allowPayAtCounter; }
			set { allowPayAtCounter = value; isDirty = true; }
		}

		/// <summary>Print the kitchen order; on by default.</summary>
		[DbColumn("PrintKitchenOrder")]
		public bool PrintKitchenOrder
		{
			get { return printKitchenOrder; }
			set { printKitchenOrder = value; isDirty = true; }
		}

		/// <summary>Print the customer's order; on by default.</summary>
		[DbColumn("PrintCustomerOrder")]
		public bool PrintCustomerOrder
		{
			get { return printCustomerOrder; }
			set { printCustomerOrder = value; isDirty = true; }
		}

		/// <summary>Whether modifiers are offered; on by default.</summary>
		[DbColumn("UseModifiers")]
		public bool UseModifiers
		{
			get { return useModifiers; }
			set { useModifiers = value; isDirty = true; }
		}

		/// <summary>Whether the products' availability is checked; off by default.</summary>
		[DbColumn("CheckAvailability")]
		public bool CheckAvailability
		{
			get { return checkAvailability; }
			set { checkAvailability = value; isDirty = true; }
		}

		/// <summary>Seconds of no touching before the screen resets.</summary>
		[DbColumn("IdleTimeoutSeconds")]
		public int IdleTimeoutSeconds
		{
			get { return idleTimeoutSeconds; }
			set { idleTimeoutSeconds = value; isDirty = true; }
		}

		/// <summary>Seconds the thank-you screen stays after an order.</summary>
		[DbColumn("ThanksSeconds")]
		public int ThanksSeconds
		{
			get { return thanksSeconds; }
			set { thanksSeconds = value; isDirty = true; }
		}

		/// <summary>The window's orientation, as an <see cref="Kiosk.Orientation"/>.</summary>
		public Orientation OrientationKind
		{
			get { return (Orientation)orientation; }
		}

		/// <summary>
		/// Persists this configuration and removes any other one of the same name.
		/// </summary>
		public override KioskConfig CommitChanges()
		{
			// Saving happens before duplicates are removed, so this entry already has its id when
			// other entries with the same name are deleted.
			base.CommitChanges();

			// remove duplicates
			var staticEntity = KioskConfig.staticEntity;
			var parameters = new Dictionary<string, object>();
			parameters.Add(nameof(Name), this.name);

			// Entries are matched on name only, so after a commit only one configuration per name
			// is left.
			foreach (var e in staticEntity.GetEntities(parameters))
				if (e.id != this.id)
					KioskConfig.staticEntity.DeleteEntity(e.id);

			return this;
		}

		/// <summary>The configuration saved under <paramref name="name"/>, or a fresh one of that name when none is saved yet; kept as the current one.</summary>
		public KioskConfig LoadOrCreateProfile(string name)
		{
			var saved = CustomConfig.Get<KioskConfig>(Category, name);
			// Only the first saved entry is used. The result is also stored in current, so later
			// calls see this profile.
			return current = saved != null && saved.Length >= 1 ? saved[0] : new KioskConfig { Name = name };
		}

		/// <summary>The configuration of the default profile.</summary>
		public KioskConfig SelectDefaultProfile()
		{
			return LoadOrCreateProfile(GetDefaultProfileName());
		}

		/// <summary>The default profile's configuration, or a fresh one when it has not saved one yet.</summary>
		public static KioskConfig LoadDefaultProfile()
		{
			var saved = CustomConfig.Get<KioskConfig>(Category, KioskProfile.Default.DBProfileName);
			// Unlike LoadOrCreateProfile, the fresh configuration here keeps the translated
			// default name rather than the profile's name, and nothing is stored in current.
			return saved != null && saved.Length >= 1 ? saved[0] : new KioskConfig();
		}

		/// <summary>
        /// Persists this configuration under its <see cref="Name"/> and makes that name the default profile.
		/// </summary>
		public void SaveProfile()
		{
			// The configuration is saved under its own Name, and the default profile is then
			// pointed at that Name. Renaming before saving therefore changes which profile is the
			// default.
			CustomConfig.CommitChanges(new[] { this, null, null }, Category, Name);

			var settings = KioskProfile.Default;
			settings.DBProfileName = Name;
			settings.CommitChanges();
		}

		/// <summary>Saves the default profile's configuration, unless the database allows no extra tables.</summary>
		public void SaveCurrentProfile()
		{
			if (DataHelper.StandardDBNoExtraTables)
				return;

			// This saves the default profile as loaded, not this instance's fields, so unsaved
			// edits on this object are not written here.
			SelectDefaultProfile().SaveProfile();
		}

		/// <summary>Saves a default configuration under <paramref name="name"/>.</summary>
		public void SaveNamedProfile(string name)
		{
			// This always writes a brand-new default configuration with Id 1, replacing whatever
			// that profile held.
			var configuration = new KioskConfig { Id = 1, Name = name };
			CustomConfig.CommitChanges(new[] { configuration, null, null }, Category, name);
		}

		/// <summary>The profiles that have a configuration saved.</summary>
		public string[] GetProfileNames()
		{
			return CustomConfig.GetAllProfiles(Category);
		}

		/// <summary>The default profile's name.</summary>
		public string GetDefaultProfileName()
		{
			return KioskProfile.Default.DBProfileName;
		}
	}
}
