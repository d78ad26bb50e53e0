using System;
using System.Collections.Generic;
using System.Data;
using Gtk;

namespace Warehouse.Component.Documenting
{
	/// <summary>Page margins in whole units (026's document exporter takes none as null).</summary>
	public class MarginsI
	{
		public int Left, Top, Right, Bottom;

		public Unit UnitType { get; set; } = Unit.Mm;
	}

	/// <summary>A printed form; its objects carry what they were filled from.</summary>
	public class FormObject
	{
		/// <summary>The object the form was filled from (a receipt).</summary>
		public object SourceObject { get; set; }
	}

	/// <summary>A page of a printed document.</summary>
	public class Form : FormObject
	{
	}

	/// <summary>
	/// An export of the print preview ("/Warehouse/Component/DocumentExchange"): which documents it
	/// takes, whether it writes a file, and the export itself.
	/// </summary>
	public interface IDocumentExporter
	{
		string ExchangeType { get; }

		string [] FileMasks { get; }

		string DefaultFileExtension { get; }

		bool IsAvailable { get; }

		bool UsesFile { get; }

		bool AllowFileOpen { get; }

		bool UsesEmail { get; }

		bool UsesEmailSubject { get; }

		object GetCustomWidget (DataTable data);

		bool SupportsType (Type type);

		void Export (string file, bool toFile, bool openFile, string email, string emailSubject, string title, IList<Form> document,
			bool portrait, bool recalculateForm, PrintSettings printSettings, MarginsI margins);
	}
}
