using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Warehouse.Business.Entities;

namespace Warehouse.Business
{
	/// <summary>
	/// The settings of the export and import (026): what this installation is for (<see cref="Mode"/>),
	/// the cloud's address and sign-in, and the options of the XML exchange. Kept as JSON in
	/// <see cref="CustomConfig"/> under <see cref="EXPORT_IMPORT_CATEGORY"/>.
	/// </summary>
	public class ExportImportConfig
	{
		public const string EXPORT_IMPORT_CATEGORY = "ExportImportConfig";
		public const string EXPORT_IMPORT_PROFILE = "ExportImport";
		public const string EXPORT_IMPORT_SETTINGS = "Settings";

		public long Id { get; set; }

		/// <summary>0 station XML files, 1 server XML files and backup, 2 online accounting, 3 online shop, 4 JSON files, 5 stock-taking files.</summary>
		public int Mode { get; set; }

		/// <summary>The cloud service's base address.</summary>
		public string UrlCloud { get; set; } = string.Empty;

		public string UrlCloudUser { get; set; } = string.Empty;

		public string UrlCloudPassword { get; set; } = string.Empty;

		public bool DeleteAfterExport { get; set; }

		public bool IncludeItemsOnExport { get; set; }

		public bool IncludeAllOperationsOnExport { get; set; }

		public bool IgnoreInternalPurchaseOnImport { get; set; }

		public bool UpdatePricesOnImport { get; set; }

		/// <summary>The code of this station's location in the exchange.</summary>
		public string EntityCodeOnImortExport { get; set; } = string.Empty;

		public bool IsStationFileXML () => Mode == 0;

		public bool IsServerFileXML () => Mode == 1;

		public bool IsStationOnlineAccountingJSON () => Mode == 2;

		public bool IsStationOnlineShopJSON () => Mode == 3;

		public bool IsStationFileJSON () => Mode == 4;

		public bool IsStationFileVersat () => Mode == 5;

		/// <summary>The stored settings; new ones when none are stored.</summary>
		internal static ExportImportConfig Load ()
		{
			CustomConfig row = BusinessDomain.DataAccessProvider == null ? null
				: CustomConfig.Get (EXPORT_IMPORT_CATEGORY, EXPORT_IMPORT_PROFILE, EXPORT_IMPORT_SETTINGS).FirstOrDefault ();
			ExportImportConfig config = row?.Data == null ? null : JsonConvert.DeserializeObject<ExportImportConfig> (Encoding.UTF8.GetString (row.Data));
			return config ?? new ExportImportConfig ();
		}
	}
}

namespace Warehouse.Business
{
	public static partial class BusinessDomain
	{
		private static ExportImportConfig exportImportConfig;

		/// <summary>The export and import settings, read again from the database when asked or not read yet.</summary>
		public static ExportImportConfig GetExportImportConfig (bool reload = false)
		{
			if (reload || exportImportConfig == null)
				exportImportConfig = ExportImportConfig.Load ();
			return exportImportConfig;
		}
	}
}
