/*
 * Keeps one sync settings record (API base url, automatic sync switch, interval) under the "sync"
 * profile of CustomConfig. GetConfig returns the first saved record, or an unsaved one seeded from
 * the XML config's base url. CommitChanges writes this record back and then calls
 * SelveTorSyncLauncher.Reschedule.
 */
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace ValtaTro.ePayment.SelveTor
{
	/// <summary>
	/// Sync configuration: API base url, the automatic sync switch and the
	/// interval. Stored through CustomConfig.
	/// </summary>
	public class SelveTorSyncConfig : XmlEntityBase<SelveTorSyncConfig>
	{
		/// <summary>
		/// SelveTorStore saves under this same category, told apart by its "stores" profile.
		/// </summary>
		public const string CATEGORY_NAME = "market";
		public const string PROFILE = "sync";

		private string baseUrl = "";
		private bool autoSync = false;
		private int intervalMinutes = 15;

		private SelveTorSyncConfig[] entities;
		protected override SelveTorSyncConfig[] EntityCache { get => entities; set => entities = value; }
		/// <summary>
		/// Storage goes through CustomConfig, so these throw if the base class tries file storage.
		/// </summary>
		protected override string EntitiesFile => throw new System.NotSupportedException();
		protected override System.Threading.Mutex FileLock => throw new System.NotSupportedException();

		[DbColumn("BaseUrl")]
		public string BaseUrl
		{ get => baseUrl; set { baseUrl = value; isDirty = true; } }

		[DbColumn("AutoSync")]
		public bool AutoSync
		{ get => autoSync; set { autoSync = value; isDirty = true; } }

		[DbColumn("IntervalMinutes")]
		public int IntervalMinutes
		{ get => intervalMinutes; set { intervalMinutes = value; isDirty = true; } }

		/// <summary>
		/// When nothing is saved yet, seed the base url from the existing
		/// config.
		/// </summary>
		public static SelveTorSyncConfig GetConfig()
		{
			try
			{
				var all = CustomConfig.Get<SelveTorSyncConfig>(CATEGORY_NAME, PROFILE);
				// Only the first saved record is used; any others are ignored.
				if (all.Length > 0)
					return all[0];
			}
			catch
			{
			}

			// Reached on an empty result or a swallowed read error; this record stays unsaved
			// until CommitChanges, and ?? "" keeps BaseUrl non-null.
			return new SelveTorSyncConfig
			{
				BaseUrl = SelveTorXmlConfig.GetConfig().BaseUrl ?? "",
			};
		}

		public override SelveTorSyncConfig CommitChanges()
		{
			CustomConfig.CommitChanges<SelveTorSyncConfig>(new[] { this }, CATEGORY_NAME, PROFILE);
			SelveTorSyncLauncher.Reschedule();
			return this;
		}
	}
}
