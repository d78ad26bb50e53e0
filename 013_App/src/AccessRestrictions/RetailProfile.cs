/*
 * Holds retail screen settings as named profiles: grid size, hidden item groups, discount
 * location, partner group and several confirmation flags. Each change through a property setter
 * sets isDirty. Profiles are read and written through CustomConfig under one section key.
 * ActiveProfile.Default.DBProfileName decides which profile counts as current. LoadProfile or
 * LoadCurrentProfile stores the loaded profile in an instance field, and SaveProfile writes
 * through that field, so one of them must run first. CommitChanges on the entity itself
 * deduplicates by name the same way ActiveProfile does.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Timers;
using App.Resources;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace AccessRestrictions
{
	public class RetailProfile : XmlEntityBase<RetailProfile>
	{
		/// <summary>
		/// Handle for base-class queries and deletes in CommitChanges; its own settings are not
		/// used.
		/// </summary>
		private static readonly RetailProfile staticEntity = new RetailProfile();

		private List<long> itemsGroupsToHide;

		private string name = Translator.GetString(StringTable.GetString411());

		private KeyValuePair<long, string> discountFromLocation;

		private KeyValuePair<long, string> partnersGroupToShow;

		/// <summary>
		/// The constructor leaves the grid at 3x9, while ResetToDefaults writes 2x12.
		/// </summary>
		private int itemsGridWidth = 3;

		private int itemsGridHeight = 9;

		private int infoToShowOnItemButton;

		private bool autoLogout;

		private bool combineOperationDetailsOnFinish = true;

		private bool checkAvailability;

		private bool printPartialCustomerReceipts;

		private bool askBeforeSaving = true;

		private bool askDateBeforeSaving;

		private bool showChooseItemOnWrong = true;

		private bool disableAutoComplete;

		private bool hideItemPanel;

		private bool openPartnerDialog;

		private static readonly Mutex fileLock = new Mutex();

		private static RetailProfile[] entityCache;

		private static System.Timers.Timer commitTimer;

		private string entitiesFile;

		/// <summary>
		/// Last CustomConfig result from LoadProfile; only its first element is used.
		/// </summary>
		private RetailProfile[] profiles;

		/// <summary>
		/// Profile that LoadProfile returned. SaveProfile modifies and commits this object, so it
		/// stays null until a load has run.
		/// </summary>
		private RetailProfile retailProfile;

		protected override string EntitiesFile
		{
			get
			{
				if (string.IsNullOrEmpty(entitiesFile))
				{
					entitiesFile = Path.Combine(StoragePaths.UserAppDataFolder, StringTable.GetString0() + StoragePaths.ConfigFileSufix + StringTable.GetString1());
				}
				return entitiesFile;
			}
		}

		protected override Mutex FileLock => fileLock;

		protected override RetailProfile[] EntityCache
		{
			get
			{
				return entityCache;
			}
			set
			{
				entityCache = value;
			}
		}

		/// <summary>
		/// Unlike ActiveProfile, commits for this type use the lazy path with CommitTimer.
		/// </summary>
		protected override bool LazyCommit => true;

		protected override System.Timers.Timer CommitTimer
		{
			get
			{
				return commitTimer;
			}
			set
			{
				commitTimer = value;
			}
		}

		[DbColumn("Name")]
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
				isDirty = true;
			}
		}

		[DbColumn("ItemsGroupsToHide")]
		public List<long> ItemsGroupsToHide
		{
			get
			{
				return itemsGroupsToHide;
			}
			set
			{
				itemsGroupsToHide = value;
				isDirty = true;
			}
		}

		[DbColumn("DiscountFromLocation")]
		public KeyValuePair<long, string> DiscountFromLocation
		{
			get
			{
				return discountFromLocation;
			}
			set
			{
				discountFromLocation = value;
				isDirty = true;
			}
		}

		[DbColumn("PartnersGroupToShow")]
		public KeyValuePair<long, string> PartnersGroupToShow
		{
			get
			{
				return partnersGroupToShow;
			}
			set
			{
				partnersGroupToShow = value;
				isDirty = true;
			}
		}

		[DbColumn("ItemsGridWidth")]
		public int ItemsGridWidth
		{
			get
			{
				return itemsGridWidth;
			}
			set
			{
				itemsGridWidth = value;
				isDirty = true;
			}
		}

		[DbColumn("ItemsGridHeight")]
		public int ItemsGridHeight
		{
			get
			{
				return itemsGridHeight;
			}
			set
			{
				itemsGridHeight = value;
				isDirty = true;
			}
		}

		[DbColumn("InfoToShowOnItemButton")]
		public int InfoToShowOnItemButton
		{
			get
			{
				return infoToShowOnItemButton;
			}
			set
			{
				infoToShowOnItemButton = value;
				isDirty = true;
			}
		}

		[DbColumn("AutoLogout")]
		public bool AutoLogout
		{
			get
			{
				return autoLogout;
			}
			set
			{
				autoLogout = value;
				isDirty = true;
			}
		}

		[DbColumn("CombineOperationDetailsOnFinish")]
		public bool CombineOperationDetailsOnFinish
		{
			get
			{
				return combineOperationDetailsOnFinish;
			}
			set
			{
				combineOperationDetailsOnFinish = value;
				isDirty = true;
			}
		}

		[DbColumn("CheckAvailability")]
		public bool CheckAvailability
		{
			get
			{
				return checkAvailability;
			}
			set
			{
				checkAvailability = value;
				isDirty = true;
			}
		}

		[DbColumn("PrintPartialCustomerReceipts")]
		public bool PrintPartialCustomerReceipts
		{
			get
			{
				return printPartialCustomerReceipts;
			}
			set
			{
				printPartialCustomerReceipts = value;
				isDirty = true;
			}
		}

		[DbColumn("AskBeforeSaving")]
		public bool AskBeforeSaving
		{
			get
			{
				return askBeforeSaving;
			}
			set
			{
				askBeforeSaving = value;
				isDirty = true;
			}
		}

		[DbColumn("AskForDateInDraft")]
		public bool AskDateBeforeSaving
		{
			get
			{
				return askDateBeforeSaving;
			}
			set
			{
				askDateBeforeSaving = value;
				isDirty = true;
			}
		}

		[DbColumn("ShowChooseItemOnWrongCode")]
		public bool ShowChooseItemOnWrongCode
		{
			get
			{
				return showChooseItemOnWrong;
			}
			set
			{
				showChooseItemOnWrong = value;
				isDirty = true;
			}
		}

		[DbColumn("DisableAutoComplete")]
		public bool DisableAutoComplete
		{
			get
			{
				return disableAutoComplete;
			}
			set
			{
				disableAutoComplete = value;
				isDirty = true;
			}
		}

		[DbColumn("HideItemPanel")]
		public bool HideItemPanel
		{
			get
			{
				return hideItemPanel;
			}
			set
			{
				hideItemPanel = value;
				isDirty = true;
			}
		}

		/// <summary>
		/// The stored column key differs from the property name, so renaming either changes which
		/// stored value this property reads.
		/// </summary>
		[DbColumn("PrintBillBeforePayment")]
		public bool OpenPartnerDialog
		{
			get
			{
				return openPartnerDialog;
			}
			set
			{
				openPartnerDialog = value;
				isDirty = true;
			}
		}

		/// <summary>
		/// Builds defaults from cached data. The discount location is id 1 with its cached name.
		/// The partner group is the second entry of PartnersGroup.GetAll when more than one exists,
		/// otherwise id 1. For example, groups with ids [1, 5, 9] give 5. Both lookups expect those
		/// ids to exist in the caches.
		/// </summary>
		public RetailProfile()
		{
			PaymentType cash = PaymentType.GetAll().Find((PaymentType x) => x.BaseType == BasePaymentType.Cash);
			itemsGroupsToHide = new List<long>();
			string name = Location.Cache.GetById(1L).Name;
			discountFromLocation = new KeyValuePair<long, string>(1L, name);
			PartnersGroup[] all = PartnersGroup.GetAll();
			long num = ((all.Length > 1) ? all[1].Id : 1);
			name = PartnersGroup.Cache.GetById(num).Name;
			partnersGroupToShow = new KeyValuePair<long, string>(num, name);
		}

		/// <summary>
		/// Same dedup as ActiveProfile: after the base save, stored entities with this name but
		/// another id are deleted.
		/// </summary>
		public override RetailProfile CommitChanges()
		{
			base.CommitChanges();
			RetailProfile retailProfile = staticEntity;
			Dictionary<string, object> filters = new Dictionary<string, object> { 
			{
				StringTable.GetString412(),
				(object)name
			} };
			foreach (RetailProfile entity in retailProfile.GetEntities(filters))
			{
				if (entity.id != id)
				{
					staticEntity.DeleteEntity(entity.id);
				}
			}
			return this;
		}

		/// <summary>
		/// Falls back to a fresh default-constructed profile when CustomConfig returns null or an
		/// empty array. The fallback is not saved. The result is also kept in the retailProfile
		/// field for SaveProfile.
		/// </summary>
		public RetailProfile LoadProfile(string name)
		{
			profiles = CustomConfig.Get<RetailProfile>(StringTable.GetString468(), name, string.Empty, null);
			if (profiles == null || profiles.Length < 1)
			{
				retailProfile = new RetailProfile();
			}
			else
			{
				retailProfile = profiles[0];
			}
			return retailProfile;
		}

		public RetailProfile LoadCurrentProfile()
		{
			return LoadProfile(GetActiveProfileName());
		}

		/// <summary>
		/// Static counterpart of LoadCurrentProfile. It uses the same lookup and fallback but
		/// leaves no instance fields set.
		/// </summary>
		public static RetailProfile LoadDefaultProfile()
		{
			RetailProfile retailProfile2;
			string dBProfileName = ActiveProfile.Default.DBProfileName;
			RetailProfile[] array = CustomConfig.Get<RetailProfile>(StringTable.GetString468(), dBProfileName, string.Empty, null);
			if (array == null || array.Length == 0)
			{
				retailProfile2 = new RetailProfile();
			}
			else
			{
				retailProfile2 = array[0];
			}
			return retailProfile2;
		}

		/// <summary>
		/// Does nothing on a database flagged StandardDBNoExtraTables. Otherwise it overwrites the
		/// current profile's settings with fixed values, commits it under that profile's own Name,
		/// and then points the active-profile record at that name. HideItemPanel is left as loaded.
		/// </summary>
		public void ResetToDefaults()
		{
			if (DataHelper.StandardDBNoExtraTables)
			{
				return;
			}
			RetailProfile retailProfile = LoadCurrentProfile();
			// The same list instance is assigned both to this object's field and to the loaded
			// profile.
			itemsGroupsToHide = new List<long>();
			retailProfile.ItemsGroupsToHide = itemsGroupsToHide;
			string name = Location.Cache.GetById(1L).Name;
			retailProfile.DiscountFromLocation = new KeyValuePair<long, string>(1L, name);
			PartnersGroup[] all = PartnersGroup.GetAll();
			long num = ((all.Length > 1) ? all[1].Id : 1);
			name = PartnersGroup.Cache.GetById(num).Name;
			// Same partner-group choice as the constructor: the second group if there is more than
			// one, otherwise id 1.
			retailProfile.PartnersGroupToShow = new KeyValuePair<long, string>(num, name);
			retailProfile.ItemsGridWidth = 2;
			retailProfile.ItemsGridHeight = 12;
			retailProfile.InfoToShowOnItemButton = 0;
			retailProfile.AutoLogout = false;
			retailProfile.CombineOperationDetailsOnFinish = true;
			retailProfile.CheckAvailability = false;
			retailProfile.PrintPartialCustomerReceipts = false;
			retailProfile.AskBeforeSaving = true;
			retailProfile.AskDateBeforeSaving = false;
			retailProfile.OpenPartnerDialog = false;
			retailProfile.ShowChooseItemOnWrongCode = true;
			retailProfile.DisableAutoComplete = false;
			CustomConfig.CommitChanges(retailProfile, StringTable.GetString468(), retailProfile.Name);
			// The profile is committed first, so the active-profile record never names a profile
			// that failed to save before this point.
			ActiveProfile configurator = ActiveProfile.Default;
			configurator.DBProfileName = retailProfile.Name;
			configurator.CommitChanges();
		}

		/// <summary>
		/// Saves a new profile with Id 1 and no hidden groups under the given name. The active
		/// profile is not changed.
		/// </summary>
		public void CreateProfile(string name)
		{
			RetailProfile retailProfile = new RetailProfile
			{
				Id = 1L,
				Name = name
			};
			itemsGroupsToHide = new List<long>();
			retailProfile.ItemsGroupsToHide = itemsGroupsToHide;
			CustomConfig.CommitChanges(retailProfile, StringTable.GetString468(), name);
		}

		/// <summary>
		/// Applies the given values to the profile from the last LoadProfile call. It commits under
		/// the active profile's name rather than that profile's Name, so loading one profile and
		/// saving writes to the active one. Always returns true.
		/// </summary>
		public bool SaveProfile(List<long> itemsGroupsToHide, KeyValuePair<long, string> zone, KeyValuePair<long, string> partnersGroup, KeyValuePair<long, string> partnerDiscountGroup, int itemsGridWidth, int itemsGridHeight, int barCodeValidityLengthDays, int infoToShowOnItemButton, bool autoLogout, bool combineOperationDetailsOnFinish, bool checkAvailability, bool printPartialCustomerReceipts, bool askBeforeSaving, bool askDateBeforeSaving, bool openPartnerDialog, bool extraOption)
		{
			retailProfile.ItemsGroupsToHide = itemsGroupsToHide;
			retailProfile.DiscountFromLocation = zone;
			retailProfile.PartnersGroupToShow = partnersGroup;
			retailProfile.ItemsGridWidth = itemsGridWidth;
			retailProfile.ItemsGridHeight = itemsGridHeight;
			retailProfile.InfoToShowOnItemButton = infoToShowOnItemButton;
			retailProfile.AutoLogout = autoLogout;
			retailProfile.CombineOperationDetailsOnFinish = combineOperationDetailsOnFinish;
			retailProfile.CheckAvailability = checkAvailability;
			retailProfile.PrintPartialCustomerReceipts = printPartialCustomerReceipts;
			retailProfile.AskBeforeSaving = askBeforeSaving;
			retailProfile.AskDateBeforeSaving = askDateBeforeSaving;
			retailProfile.OpenPartnerDialog = openPartnerDialog;
			CustomConfig.CommitChanges(retailProfile, StringTable.GetString468(), GetActiveProfileName());
			return true;
		}

		/// <summary>
		/// Lists the profile names CustomConfig holds under the retail-profile section key.
		/// </summary>
		public string[] GetProfileNames()
		{
			return CustomConfig.GetAllProfiles(StringTable.GetString468());
		}

		/// <summary>
		/// Reads from ActiveProfile.Default. If no record is stored, that is an unsaved instance,
		/// and its initial DBProfileName is returned.
		/// </summary>
		public string GetActiveProfileName()
		{
			return ActiveProfile.Default.DBProfileName;
		}

		private int GetBarCodeValidityLengthDays()
		{
			return 0;
		}
	}
}
