namespace Warehouse.Business
{
	/// <summary>
	/// Gives the translation of a text, in an optional context.
	/// </summary>
	public interface ITranslationProvider
	{
		string GetString (string text, string context);
	}

	/// <summary>
	/// Translates the program's texts through the provider set by <see cref="Init"/>; without one,
	/// or for a text it does not know, the text itself is returned.
	/// </summary>
	public static class Translator
	{
		private static ITranslationProvider provider;

		public static void Init (ITranslationProvider translationProvider)
		{
			provider = translationProvider;
		}

		/// <summary>The caption of a report field's column.</summary>
		public static string GetReportFieldColumnName (Data.DbField field)
		{
			return ReportProvider.GetFieldCaption (field);
		}

		public static string GetString (string text, string context = null)
		{
			if (string.IsNullOrEmpty (text) || provider == null)
				return text;
			return provider.GetString (text, context) ?? text;
		}

		/// <summary>The day's name ("Monday"), translated.</summary>
		public static string GetDayOfWeek (System.DayOfWeek day)
		{
			return GetString (day.ToString ());
		}

		/// <summary>The name of the document type, its words apart ("ConsignmentSale": "Consignment sale").</summary>
		public static string GetOperationTypeGlobalName (Data.OperationType type)
		{
			string name = System.Text.RegularExpressions.Regex.Replace (type.ToString (), "(?<=[a-z])(?=[A-Z])", " ");
			return GetString (name.Substring (0, 1) + name.Substring (1).ToLowerInvariant ());
		}
	}
}
