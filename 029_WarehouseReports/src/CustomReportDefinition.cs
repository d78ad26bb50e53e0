using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data;
using Warehouse.Presentation.Visualization;

namespace Warehouse.Reports
{
	/// <summary>
	/// A user defined report: a base report (which contributes the stored procedure,
	/// the columns and the filters) with a saved filter set preset, a saved visualizer
	/// (columns, sorting and grouping) and the captions the base ones are given. It is
	/// loaded as a normal report and the print template edited in the report itself is
	/// saved per definition.
	/// </summary>
	public class CustomReportDefinition
	{
		/// <summary>
		/// Used as the configuration category in the database and as the fallback file name, so
		/// renaming it orphans every saved definition.
		/// </summary>
		public const string Category = "customreports";

		/// <summary>
		/// The information node the definition is shown and run from ("mnuRepCustom_<see cref="Id"/>").
		/// </summary>
		public const string MenuPrefix = "mnuRepCustom_";

		public long Id { get; set; }
		public string Name { get; set; } = string.Empty;

		/// <summary>
		/// The menu node of the base report in the reports tree ("Menu.Name").
		/// </summary>
		public string BaseMenuName { get; set; }
		/// <summary>
		/// The type of the base <see cref="ReportQueryBase"/>.
		/// </summary>
		public string BaseReportType { get; set; }
		/// <summary>
		/// When set, the base report is created with Arg as its single constructor argument;
		/// otherwise with no arguments.
		/// </summary>
		public bool HasArg { get; set; }
		public long Arg { get; set; }

		/// <summary>
		/// The filters preset on the report.
		/// </summary>
		public DataQuery Query { get; set; }
		/// <summary>
		/// Ask for the filters when running, with those as the defaults.
		/// </summary>
		public bool AskFilters { get; set; } = true;

		public VisualizerSettingsCollection Visualizer { get; set; } = new VisualizerSettingsCollection();

		/// <summary>
		/// The query designed from scratch when <see cref="BaseMenuName"/> is empty.
		/// </summary>
		public CustomQueryDefinition CustomQuery { get; set; }

		public bool IsCustomQuery
		{
			// Compared by prefix up to the comma, so a definition keeps matching when the assembly
			// part of the qualified name changes.
			get { return BaseReportType != null && BaseReportType.StartsWith(typeof(CustomQueryReport).FullName + ","); }
		}

		public string MenuName
		{
			get { return MenuPrefix + Id.ToString(); }
		}
		public string FormName
		{
			get { return "CustomReport_" + Id.ToString(); }
		}

		public CustomReportDefinition Clone()
		{
			// MemberwiseClone shares the DataQuery, so only the visualizer and the designed query
			// are copied deeply here.
			CustomReportDefinition result = (CustomReportDefinition)MemberwiseClone();
			result.Visualizer = (VisualizerSettingsCollection)Visualizer.Clone();
			result.CustomQuery = CustomQuery != null ? CustomQuery.Clone() : null;
			return result;
		}

		#region Storage

		private static readonly XmlSerializer serializer = new XmlSerializer(typeof(CustomReportDefinition));

		private static List<CustomReportDefinition> cache;

		private static bool fallbackUnreadable;

		private static string FallbackFile
		{
			// One file holds the whole list, rewritten on every save and delete.
			get { return Path.Combine(StoragePaths.UserAppDataFolder, Category + StoragePaths.ConfigFileSufix + ".xml"); }
		}

		private static bool UseDatabase
		{
			// Without the optional tables the report loads from the file instead of the database.
			get { return !DataHelper.StandardDBNoExtraTables; }
		}

		/// <summary>
		/// All the definitions, ordered by name.
		/// </summary>
		public static List<CustomReportDefinition> GetAll(bool refresh = false)
		{
			// The cached list is returned as is; callers that modify it change the cache.
			if (cache != null && !refresh)
				return cache;

			List<CustomReportDefinition> result = new List<CustomReportDefinition>();
			fallbackUnreadable = false;
			try
			{
				if (UseDatabase)
				{
					// Each definition is its own profile, named by its Id, holding a single
					// "definition" record.
					foreach (string profile in CustomConfig.GetAllProfiles(Category))
					{
						foreach (CustomConfig record in CustomConfig.Get(Category, profile, "definition", string.Empty))
						{
							CustomReportDefinition definition = Deserialize(record.Data);
							// Records that are empty or fail to deserialize are skipped, so one
							// bad record does not hide the others.
							if (definition != null)
								result.Add(definition);
						}
					}
				}
				else if (File.Exists(FallbackFile))
				{
					using (StreamReader sr = File.OpenText(FallbackFile))
						result = (List<CustomReportDefinition>)new XmlSerializer(typeof(List<CustomReportDefinition>)).Deserialize(sr);
				}
			}
			catch (Exception ex)
			{
				// A failed read still yields a list (possibly partial or empty); when the file
				// could not be read it is not cached, and it is kept aside before it is rewritten.
				ErrorHandling.LogException(ex, ErrorSeverity.Error);
				if (!UseDatabase)
					fallbackUnreadable = true;
			}

			result.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase));
			if (!fallbackUnreadable)
				cache = result;
			return result;
		}

		/// <summary>
		/// The definition with the given id, or null when it no longer exists.
		/// </summary>
		public static CustomReportDefinition GetById(long id)
		{
			// A miss on the cache retries after a reload, for definitions saved since it was
			// filled.
			return GetAll().FirstOrDefault(d => d.Id == id)
				?? GetAll(true).FirstOrDefault(d => d.Id == id);
		}

		public void Save()
		{
			// The first save takes the current time in milliseconds as Id; two saves within the
			// same millisecond would share one.
			if (Id == 0)
				Id = DateTime.UtcNow.Ticks / 10000;

			if (UseDatabase)
			{
				// An existing record for this Id is updated in place rather than added a second
				// time.
				CustomConfig record = CustomConfig.Get(Category, Id.ToString(), "definition", string.Empty).FirstOrDefault();
				if (record == null)
				{
					record = new CustomConfig();
					record.Category = Category;
					record.Profile = Id.ToString();
					record.Key = "definition";
					record.SubKey = string.Empty;
					record.Format = "xml";
				}
				record.Data = Serialize(this);
				record.CommitChanges();
			}

			// With the database the list is reloaded so it includes the record just committed;
			// with the file the cache is kept, because the file is rewritten from it.
			List<CustomReportDefinition> all = new List<CustomReportDefinition>(GetAll(UseDatabase));
			// Removing first means a resave replaces the entry instead of duplicating it.
			all.RemoveAll(d => d.Id == Id);
			all.Add(this);
			all.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase));
			if (!UseDatabase)
				SaveFallback(all);
			cache = all;
		}

		public void Delete()
		{
			// The whole profile named by the Id goes, removing every record of the definition.
			if (UseDatabase)
				CustomConfig.Delete(Category, Id.ToString());

			List<CustomReportDefinition> all = new List<CustomReportDefinition>(GetAll());
			all.RemoveAll(d => d.Id == Id);
			if (!UseDatabase)
				SaveFallback(all);
			cache = all;
		}

		private static void SaveFallback(List<CustomReportDefinition> all)
		{
			try
			{
				// A file that could not be read is kept beside the new one, so the definitions it
				// holds are not lost when the list is written without them.
				if (fallbackUnreadable && File.Exists(FallbackFile))
					File.Copy(FallbackFile, FallbackFile + ".bak", true);
				// The list is written to a temporary file first, so a failed serialization leaves
				// the existing file intact; the error is logged and passed on.
				string tempFile = FallbackFile + ".tmp";
				using (StreamWriter sw = File.CreateText(tempFile))
					new XmlSerializer(typeof(List<CustomReportDefinition>)).Serialize(sw, all);
				if (File.Exists(FallbackFile))
					File.Replace(tempFile, FallbackFile, null);
				else
					File.Move(tempFile, FallbackFile);
				fallbackUnreadable = false;
			}
			catch (Exception ex)
			{
				ErrorHandling.LogException(ex, ErrorSeverity.Error);
				throw;
			}
		}

		private static byte[] Serialize(CustomReportDefinition definition)
		{
			using (StringWriter sw = new StringWriter())
			{
				serializer.Serialize(sw, definition);
				// Stored as UTF-8 bytes; Deserialize decodes with the same encoding.
				return Encoding.UTF8.GetBytes(sw.ToString());
			}
		}

		private static CustomReportDefinition Deserialize(byte[] data)
		{
			if (data == null || data.Length == 0)
				return null;
			try
			{
				using (StringReader sr = new StringReader(Encoding.UTF8.GetString(data)))
					return (CustomReportDefinition)serializer.Deserialize(sr);
			}
			catch (Exception ex)
			{
				ErrorHandling.LogException(ex, ErrorSeverity.Error);
				return null;
			}
		}

		#endregion Storage
	}
}
