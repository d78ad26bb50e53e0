using System;
using System.Data;
using Warehouse.Data;

namespace Warehouse.Business
{
	/// <summary>
	/// A way of moving a table of data to or from a file (/Warehouse/Business/Exchange): text, CSV,
	/// a spreadsheet, a printer.
	/// </summary>
	public interface IDataExchanger
	{
		/// <summary>The name shown to the user, with its file masks.</summary>
		string ExchangeType { get; }

		string [] FileMasks { get; }

		string DefaultFileExtension { get; }

		bool IsAvailable { get; }

		bool SupportsType (Type dataType);
	}

	/// <summary>An exchanger that writes a table (a report's rows) to a file.</summary>
	public partial interface IDataExporter : IDataExchanger
	{
		/// <summary>
		/// Writes the set to the file; openInUI then opens the file, and a non-empty address sends
		/// it by e-mail with the subject.
		/// </summary>
		void Export (string exportFile, bool deleteExchangeSource, bool openInUI, string to, string subject, DataExchangeSet set);
	}

	/// <summary>An exchanger that reads rows of text fields from a file: its headers first, then the rows.</summary>
	public interface IDataImporter : IDataExchanger
	{
		string [] GetDataHeaders (string filename);

		void Import (ImportSettings settings, out string [] [] data);

		void Close ();
	}

	/// <summary>How an import is done; the text importers need nothing of it.</summary>
	public class ImportSettings
	{
	}

	/// <summary>A table to export: its title, its rows and the kind of value in each column.</summary>
	public partial class DataExchangeSet
	{
		public DataExchangeSet (string title, DataTable contents, DataType [] columnTypes = null)
		{
			Title = title;
			Contents = contents;
			ColumnTypes = columnTypes;
		}

		public string Title { get; }

		public DataTable Contents { get; }

		public DataType [] ColumnTypes { get; }
	}

	/// <summary>A message a rule or a background task gives the user (shown in the status bar).</summary>
	public class PriceRuleMessageEventArgs : EventArgs
	{
		public PriceRuleMessageEventArgs (string message, ErrorSeverity severity)
		{
			Message = message;
			Severity = severity;
		}

		public string Message { get; }

		public ErrorSeverity Severity { get; }
	}

	public static partial class BusinessDomain
	{
		public static event EventHandler<PriceRuleMessageEventArgs> PriceRuleMessage;

		public static void OnPriceRuleMessage (PriceRuleMessageEventArgs args)
		{
			PriceRuleMessage?.Invoke (null, args);
		}
	}
}
