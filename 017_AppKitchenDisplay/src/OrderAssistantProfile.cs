/*
 * Persists kitchen display profiles and per-terminal settings as XML entities through
 * XmlEntityBase, each type with its own static cache, commit timer, file lock and query instance.
 * TerminalSettings.Default holds the database profile name the terminal uses, and the profile's
 * load, reset and save methods read and write the profile under that name through CustomConfig.
 * The hand-written setters mark the entity dirty, and each CommitChanges override then deletes
 * other stored entries that match the same name.
 */
using System;
using System.Collections.Generic;
using Warehouse.Business.Entities;
using Warehouse.Business;
using Warehouse.Data;
using Localization;

namespace App.KitchenDisplay
{
	public class OrderAssistantProfile : XmlEntityBase<OrderAssistantProfile>
	{
		public OrderAssistantProfile()
		{
		}

		private static OrderAssistantProfile _def;
		private static OrderAssistantProfile[] entityCache;
		private static System.Timers.Timer commitTimer;
		private string entitiesFile;

		/// <summary>
		/// Resolved on first read and cached per instance. It is built from the same parts as
		/// TerminalSettings.EntitiesFile, so both types name the same path.
		/// </summary>
		protected override string EntitiesFile
		{
			get
			{
				if (string.IsNullOrEmpty(entitiesFile))
					entitiesFile = System.IO.Path.Combine(StoragePaths.UserAppDataFolder, StringDecoder.GetString185() + StoragePaths.ConfigFileSufix + StringDecoder.GetString186());
				return entitiesFile;
			}
		}

		/// <summary>
		/// Backed by a static field, so every instance shares one cache.
		/// </summary>
		protected override OrderAssistantProfile[] EntityCache
		{
			get { return entityCache; }
			set { entityCache = value; }
		}

		protected override System.Threading.Mutex FileLock
		{
			get { return fileLock; }
		}

		protected override bool LazyCommit
		{
			get { return true; }
		}

		protected override System.Timers.Timer CommitTimer
		{
			get { return commitTimer; }
			set { commitTimer = value; }
		}

		private const string NameField = "Name";
		/// <summary>
		/// Translated when each instance is built; CommitChanges compares the current name against
		/// it.
		/// </summary>
		private string DefaultProfileName = Translator.GetString(StringDecoder.GetString187());
		private string name = Translator.GetString(StringDecoder.GetString187());

		[DbColumn(NameField)]
		public string Name
		{
			get { return name; }
			set { name = value; isDirty = true; }
		}

		private const string RTimerField = "RTimer";
		private int rtimer = 1;

		[DbColumn(RTimerField)]
		public int RefreshTimerIndex
		{
			get { return rtimer; }
			set { rtimer = value; isDirty = true; }
		}

		private const string ETimerField = "ETimer";
		private int etimer = 12;

		[DbColumn(ETimerField)]
		public int ElaborationTimer
		{
			get { return etimer; }
			set { etimer = value; isDirty = true; }
		}

		private const string ShowPreparedField = "ShowPrepared";
		private bool showPrepared = false;

		[DbColumn(ShowPreparedField)]
		public bool ShowPrepared
		{
			get { return showPrepared; }
			set { showPrepared = value; isDirty = true; }
		}

		private const string UseDiplayField = "UseDisplay";
		private bool useDisplay = false;

		[DbColumn(UseDiplayField)]
		public bool UseExtendedDisplay
		{
			get { return useDisplay; }
			set { useDisplay = value; isDirty = true; }
		}

		private const string ExtendedDiplayField = "Display";
		private int extendedDisplay = 0;

		[DbColumn(ExtendedDiplayField)]
		public int ExtendedDisplay
		{
			get { return extendedDisplay; }
			set { extendedDisplay = value; isDirty = true; }
		}

		private const string GoodsGroupsField = "GoodsGroups";
		/// <summary>
		/// Starts empty rather than null, so a new profile's GoodsGroups can be read without a null
		/// check. Edits made through the returned dictionary do not set isDirty; only assigning a
		/// new dictionary does.
		/// </summary>
		private Dictionary<long, string> ggroups = new Dictionary<long, string>();

		[DbColumn(GoodsGroupsField)]
		public Dictionary<long, string> GoodsGroups
		{
			get { return ggroups; }
			set { ggroups = value; isDirty = true; }
		}

		private const string PlaySoundField = "Sound";
		private bool sound = false;

		[DbColumn(PlaySoundField)]
		public bool PlaySound
		{
			get { return sound; }
			set { sound = value; isDirty = true; }
		}

		/// <summary>
		/// Commits through the base class, then finds every stored entry matching this name and
		/// deletes those with another id, so saving under an existing name leaves this entry as the
		/// only one.
		/// </summary>
		public override OrderAssistantProfile CommitChanges()
		{
			if (isDirty && name == DefaultProfileName)
				_def = null;
			base.CommitChanges();
			Dictionary<string, object> filt = new Dictionary<string, object>();
			filt.Add(StringDecoder.GetString188(), name);
			foreach (var rp in staticEntity.GetEntities(filt))
				if (rp.id != this.id)
					staticEntity.DeleteEntity(rp.id);
			return this;
		}

		private const string ChooseLocationsGroup = "LocationGroup";
		private int locationGroup = 1;

		[DbColumn(ChooseLocationsGroup)]
		public int LocationGroup
		{
			get { return locationGroup; }
			set { locationGroup = value; isDirty = true; }
		}

		// PrintServer
		private bool usePrintServer = false;

		[DbColumn("UsePrintServer")]
		public bool UsePrintServer
		{
			get { return usePrintServer; }
			set { usePrintServer = value; isDirty = true; }
		}

		private int printServer = 1;

		[DbColumn("PrintServer")]
		public int PrintServer
		{
			get { return printServer; }
			set { printServer = value; isDirty = true; }
		}
		// PrintServer

		public OrderAssistantProfile LoadProfile(string name)
		{
			// Takes the first entry CustomConfig returns for the name, or a fresh profile with the
			// field defaults when there is none. Both results are kept in instance fields, which
			// SaveTimersAndDisplay later writes through.
			profiles = CustomConfig.Get<OrderAssistantProfile>(StringDecoder.GetString189(), name, string.Empty, null);
			if (profiles == null || profiles.Length < 1)
			{
				orderassistantProfile = new OrderAssistantProfile();
			}
			else
			{
				orderassistantProfile = profiles[0];
			}
			return orderassistantProfile;
		}

		public OrderAssistantProfile LoadDefaultProfile()
		{
			return LoadProfile(GetDbProfileName());
		}

		public void ResetDefaultProfile()
		{
			// Works on the profile named by TerminalSettings.Default, or on a fresh one. Its Name
			// then becomes the terminal's DBProfileName, so with nothing stored both end up as the
			// translated default name.
			OrderAssistantProfile prof = LoadDefaultProfile();
			prof.ElaborationTimer = 15;
			prof.RefreshTimerIndex = 1;
			prof.UseExtendedDisplay = false;
			CustomConfig.CommitChanges<OrderAssistantProfile>(new OrderAssistantProfile[] { prof, null, null }, StringDecoder.GetString189(), prof.Name, null, null);
			TerminalSettings def = TerminalSettings.Default;
			def.DBProfileName = prof.Name;
			def.CommitChanges();
		}

		public void CreateProfile(string databaseProfile)
		{
			OrderAssistantProfile prof = new OrderAssistantProfile();
			// The id is fixed at 1, and the name is translated both here and as the CustomConfig
			// key, so the stored name and the key match.
			prof.Id = 1;
			prof.Name = Translator.GetString(databaseProfile);
			CustomConfig.CommitChanges<OrderAssistantProfile>(new OrderAssistantProfile[] { prof, null, null }, StringDecoder.GetString189(), Translator.GetString(databaseProfile), null, null);
		}

		/// <summary>
		/// LoadProfile or LoadDefaultProfile must run on this instance first, since this method
		/// edits the profile they stored. It saves under the terminal's current DBProfileName
		/// rather than the profile's own Name, and it returns true whenever it completes.
		/// </summary>
		public bool SaveTimersAndDisplay(int elaborationTimer, int refreshTimer, bool extendedDisplay)
		{
			orderassistantProfile.ElaborationTimer = elaborationTimer;
			orderassistantProfile.RefreshTimerIndex = refreshTimer;
			orderassistantProfile.UseExtendedDisplay = extendedDisplay;
			CustomConfig.CommitChanges<OrderAssistantProfile>(new OrderAssistantProfile[] { orderassistantProfile, null, null }, StringDecoder.GetString189(), GetDbProfileName(), null, null);
			return true;
		}

		public string[] GetProfileNames()
		{
			return CustomConfig.GetAllProfiles(StringDecoder.GetString189());
		}

		public string GetDbProfileName()
		{
			return TerminalSettings.Default.DBProfileName;
		}

		OrderAssistantProfile[] profiles;
		OrderAssistantProfile orderassistantProfile;

		/// <summary>
		/// Static query handle used to find and delete stored entries of this type.
		/// </summary>
		private static readonly OrderAssistantProfile staticEntity = new OrderAssistantProfile();
		/// <summary>
		/// Unnamed and not initially owned, so it orders access within this process only; FileLock
		/// hands it to the base class.
		/// </summary>
		private static readonly System.Threading.Mutex fileLock = new System.Threading.Mutex(false);
	}

	public class TerminalSettings : XmlEntityBase<TerminalSettings>
	{
		public const string DefaultProfileName = "OrderAssistantProfile";
		private const string NameField = "Name";

		private static TerminalSettings[] entityCache;
		private static System.Timers.Timer commitTimer;
		private string entitiesFile;

		protected override string EntitiesFile
		{
			get
			{
				if (string.IsNullOrEmpty(entitiesFile))
					entitiesFile = System.IO.Path.Combine(StoragePaths.UserAppDataFolder, StringDecoder.GetString185() + StoragePaths.ConfigFileSufix + StringDecoder.GetString186());
				return entitiesFile;
			}
		}

		protected override TerminalSettings[] EntityCache
		{
			get { return entityCache; }
			set { entityCache = value; }
		}

		protected override System.Threading.Mutex FileLock
		{
			get { return fileLock; }
		}

		protected override bool LazyCommit
		{
			get { return false; }
		}

		protected override System.Timers.Timer CommitTimer
		{
			get { return commitTimer; }
			set { commitTimer = value; }
		}

		private string name = StringDecoder.GetString190();

		[DbColumn(NameField)]
		public string Name
		{
			get { return name; }
			set { name = value; isDirty = true; }
		}


		private const string DBProfileNameField = "DBPrfile";
		/// <summary>
		/// Starts with the same translated default as a new profile's Name, so a terminal with no
		/// stored settings points at the default profile.
		/// </summary>
		private string dbname = Translator.GetString(StringDecoder.GetString187());

		[DbColumn(DBProfileNameField)]
		public string DBProfileName
		{
			get { return dbname; }
			set { dbname = value; isDirty = true; }
		}

		/// <summary>
		/// Gets or sets the TerminalId
		/// </summary>
		/// <value>The terminal id.</value>
		[DbColumn("TerminalId")]
		public string TerminalId {
			get;
			set;
		}

		/// <summary>
		/// Generates and commits an id only when the default entry has none, then returns that
		/// entry's id.
		/// </summary>
		public static string EnsureTerminalId ()
		{
			var defProfile = Default;

			if (string.IsNullOrEmpty (defProfile.TerminalId)) {
				defProfile.TerminalId = StringDecoder.GetString191 () + Guid.NewGuid ().ToString (StringDecoder.GetString192 ());
				// The auto-property setter does not mark the entity dirty, so the flag is set by
				// hand before committing.
				defProfile.isDirty = true;
				// Because the name matches the default, this commit also clears the cached
				// Default. The next read then looks the entry up again, while the return below
				// still uses the local reference.
				defProfile.CommitChanges ();
				
			}

			return defProfile.TerminalId;
		}

		/// <summary>
		/// Cached after the first read. It looks the entry up by the fixed name and, if none is
		/// stored, creates an unsaved entry with that name.
		/// </summary>
		public static TerminalSettings Default {
			get { 
				if (def == null)
					def = FindByName (StringDecoder.GetString190 ());

				if (def == null)
					def = new TerminalSettings () { Name = StringDecoder.GetString190 () };

				return def;
			}
		}

		private static TerminalSettings def = null;

		public override TerminalSettings CommitChanges()
		{
			// Dropping the cache when the default entry changes makes the next Default read fetch
			// the committed copy.
			if (isDirty && name == StringDecoder.GetString190())
				def = null;
			base.CommitChanges();
			Dictionary<string, object> filt = new Dictionary<string, object>();
			filt.Add(StringDecoder.GetString188(), name);
			foreach (var rp in staticEntity.GetEntities(filt))
				if (rp.id != this.id)
					staticEntity.DeleteEntity(rp.id);
			return this;
		}

		public static TerminalSettings FindByName(string name)
		{
			// Uses the same filter key that CommitChanges uses for duplicates; Default treats a
			// null result as no stored entry.
			return staticEntity.GetSingleEntity(new Dictionary<string, object> { { StringDecoder.GetString188(), name } });
		}

		private static readonly TerminalSettings staticEntity = new TerminalSettings();
		private static readonly System.Threading.Mutex fileLock = new System.Threading.Mutex(false);
	}
}
