/*
 * Keeps export state (last file path, last export time, last exported ids, partner sync ticks) as
 * UTF-8 text inside CustomConfig records under one fixed export/import category and profile.
 * ReadConfigValue returns null when no record matches. The typed getters turn that null into 0 or
 * a fixed default date. SaveConfigValue overwrites an existing record's bytes or builds a new
 * record, then commits. SaveConfigEntry writes a plain ConfigEntry instead, and two small classes
 * hold login credentials and a token.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using App.Text;
using Warehouse.Business;
using Warehouse.Business.Entities;
namespace App.Export
{
	public class ExportSettings
	{
		public static string LAST_FILE_PATH = StringTable.GetString175();

		public static string LAST_EXPORT_DATETIME = StringTable.GetString176();

		public static string LAST_EXPORT_OPERATIONS_ID = StringTable.GetString177();

		public static string LAST_EXPORT_PAYMENTS_ID = StringTable.GetString178();

		public static string LAST_EXPORT_CASHBOOK_ID = StringTable.GetString179();

		public static string LAST_PARTNERS_SYNC_TICKS = StringTable.GetString180();

		/// <summary>
		/// Pairs the indexes 0 to 5 with translated labels; the translation runs once, when the
		/// static fields are initialized.
		/// </summary>
		public static List<KeyValuePair<int, string>> USED_FOR_LIST = new List<KeyValuePair<int, string>> { new KeyValuePair<int, string>(0, Translator.GetString(StringTable.GetString181(), (string)null)), new KeyValuePair<int, string>(1, Translator.GetString(StringTable.GetString182(), (string)null)), new KeyValuePair<int, string>(2, Translator.GetString(StringTable.GetString183(), (string)null)), new KeyValuePair<int, string>(3, Translator.GetString(StringTable.GetString184(), (string)null)), new KeyValuePair<int, string>(4, Translator.GetString(StringTable.GetString185(), (string)null)), new KeyValuePair<int, string>(5, Translator.GetString(StringTable.GetString186(), (string)null)) };

		public static DateTime GetLastExportDateTime()
		{
			string value = ReadConfigValue(LAST_EXPORT_DATETIME);
			DateTime result = DateTime.MinValue;
			if (value == null)
			{
				// With nothing stored, a fixed default date string is parsed with the same short
				// date pattern, so the MinValue set above is overwritten in both branches.
				result = DateTime.Parse(StringTable.GetString173(), new DateTimeFormatInfo { ShortDatePattern = StringTable.GetString174() });
			}
			else
			{
				result = DateTime.Parse(value, new DateTimeFormatInfo { ShortDatePattern = StringTable.GetString174() });
			}
			return result;
		}

		public static long GetLastExportOperationsId()
		{
			string value = ReadConfigValue(LAST_EXPORT_OPERATIONS_ID);
			if (value == null)
			{
				return 0L;
			}
			// long.Parse throws on a stored value that is not a number, whereas
			// GetLastPartnersSyncTicks uses TryParse and falls back to 0.
			return long.Parse(value);
		}

		public static long GetLastExportPaymentsId()
		{
			string value = ReadConfigValue(LAST_EXPORT_PAYMENTS_ID);
			if (value == null)
			{
				return 0L;
			}
			return long.Parse(value);
		}

		public static long GetLastExportCashbookId()
		{
			string value = ReadConfigValue(LAST_EXPORT_CASHBOOK_ID);
			if (value == null)
			{
				return 0L;
			}
			return long.Parse(value);
		}

		public static long GetLastPartnersSyncTicks()
		{
			// A missing record gives null here, TryParse then fails, and the result is 0.
			if (!long.TryParse(ReadConfigValue(LAST_PARTNERS_SYNC_TICKS), out long ticks))
			{
				return 0L;
			}
			return ticks;
		}

		public static string ReadConfigValue(string key)
		{
			// Only the first matching record is used; any further duplicates are ignored.
			CustomConfig config = CustomConfig.Get(ExportImportConfig.EXPORT_IMPORT_CATEGORY, ExportImportConfig.EXPORT_IMPORT_PROFILE, key, StringTable.GetString29(), null, false).FirstOrDefault();
			if (config != null)
			{
				return Encoding.UTF8.GetString(config.Data);
			}
			return null;
		}

		public static void SaveConfigValue(string key, string value, string subKey = "")
		{
			CustomConfig config = CustomConfig.Get(ExportImportConfig.EXPORT_IMPORT_CATEGORY, ExportImportConfig.EXPORT_IMPORT_PROFILE, key, StringTable.GetString29(), null, false).FirstOrDefault();
			// A record with Id 0 counts as not stored, so a new one is built; subKey, Format and
			// UserId are set only on this creation path.
			if (config == null || config.Id == 0L)
			{
				config = new CustomConfig
				{
					Category = ExportImportConfig.EXPORT_IMPORT_CATEGORY,
					Profile = ExportImportConfig.EXPORT_IMPORT_PROFILE,
					Key = key,
					SubKey = subKey,
					Format = StringTable.GetString167(),
					UserId = BusinessDomain.LoggedUser.Id,
					Data = Encoding.UTF8.GetBytes(value)
				};
			}
			else
			{
				config.Data = Encoding.UTF8.GetBytes(value);
			}
			config.CommitChanges();
		}

		public static void SaveConfigEntry(ConfigEntry entry, string key, string value)
		{
			ConfigEntry target = null;
			if (entry == null)
			{
				target = new ConfigEntry();
				target.Key = key;
			}
			else
			{
				target = entry;
			}
			// The user id is always 1 here, unlike SaveConfigValue, which uses the logged-in
			// user's id.
			target.UserId = 1L;
			target.Value = value;
			target.CommitChanges();
		}
	}
	public class LoginCredentials
	{
		public string User { get; set; }

		public string Password { get; set; }
	}
	public class AuthToken
	{
		public string Token { get; set; }
	}
}
