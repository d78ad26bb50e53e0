using System;
using System.IO;
using System.Security;
using Warehouse.Data;

namespace Warehouse.Business
{
	/// <summary>How grave a logged error or shown message is. Where the parts name one grade by several spellings, the others point at the first.</summary>
	public enum ErrorSeverity
	{
		Information,
		Info = Information,
		Low = Information,
		Warning,
		Minor = Warning,
		/// <summary>A note to the user about what they are doing.</summary>
		InUserWorking = Warning,
		/// <summary>Something the user is told of (018's reservation clash).</summary>
		Report = Warning,
		Medium,
		Error,
		Danger = Error,
		High,
		Critical,
		FatalError = Critical,
		Notice = Information,
		/// <summary>A failure caught and logged, not shown as an error.</summary>
		Exception = Medium,
		// the front office's names
		ApplicationWarning = Warning,
		Important = High,
		ImportantErrorMessage = High
	}

	/// <summary>
	/// Writes the program's errors to the error log, one XML element each, which the Feedback
	/// program sends.
	/// </summary>
	public static class ErrorHandling
	{
		private static readonly object sync = new object ();

		/// <summary>
		/// The error log: the configuration's error log file name, in the data folder unless the
		/// name is a full path.
		/// </summary>
		public static string ErrLogFileName => Path.Combine (StoragePaths.UserAppDataFolder,
			BusinessDomain.AppConfiguration?.ErrorLogFileName ?? ConfigurationHolder.DefaultErrorLogFileName);

		public static void LogException (Exception ex, ErrorSeverity severity = ErrorSeverity.Error)
		{
			LogError (ex.ToString (), severity);
		}

		public static void LogError (string message, ErrorSeverity severity = ErrorSeverity.Error)
		{
			string entry = $"<error severity=\"{severity}\" time=\"{DateTime.Now:yyyy-MM-dd HH:mm:ss}\" version=\"{BusinessDomain.ApplicationVersionString}\">{SecurityElement.Escape (message)}</error>{Environment.NewLine}";
			try {
				lock (sync)
					File.AppendAllText (ErrLogFileName, entry);
			} catch (IOException) {
			} catch (UnauthorizedAccessException) {
			}
		}
	}
}
