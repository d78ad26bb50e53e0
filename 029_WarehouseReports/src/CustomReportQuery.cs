using System;
using Warehouse.Business;
using Warehouse.Business.Reporting;
using Warehouse.Data;
using Warehouse.Presentation.Visualization;

namespace Warehouse.Reports
{
	/// <summary>
	/// Runs a <see cref="CustomReportDefinition"/>: the base report - a loaded one or a
	/// <see cref="CustomQueryReport"/> built from scratch - contributes the stored
	/// procedure, the columns and the filters, and the saved filter set is preset on it.
	/// Being a <see cref="ReportQueryBase"/> and an <see cref="IReportPresentation"/>, it
	/// is opened, saved as a document, printed and analyzed like any other report.
	/// </summary>
	public class CustomReportQuery : ReportQueryBase, IReportPresentation
	{
		readonly CustomReportDefinition definition;
		readonly ReportQueryBase baseReport;

		public CustomReportDefinition Definition
		{
			get { return definition; }
		}
		/// <summary>
		/// The base report, with its filters and the customized columns.
		/// </summary>
		public ReportQueryBase BaseReport
		{
			get { return baseReport; }
		}

		/// <summary>
		/// An Id with no stored definition fails here instead of producing an empty report.
		/// </summary>
		public CustomReportQuery(long id) : this(CustomReportDefinition.GetById(id) ?? throw new ArgumentException("Custom report not found: " + id))
		{
		}
		public CustomReportQuery(CustomReportDefinition definition)
		{
			this.definition = definition;
			baseReport = CreateBaseReport(definition) ?? throw new InvalidOperationException(Translator.GetString("The base report is not available."));

			Name = definition.Name;
			// The filters are copied from the base so filtering works on its columns.
			foreach (FilterBase filter in baseReport.Filters)
				AppendFilter(filter);
			Order = baseReport.Order;
			// Preset filters are applied after copying, as they refer to those filters.
			if (definition.Query != null)
				SetDataQuery(definition.Query);
		}

		/// <summary>
		/// Reopens the menu side of the definition: the loaded report of the information
		/// tree, or the query designed from scratch when the definition has none.
		/// </summary>
		public static ReportQueryBase CreateBaseReport(CustomReportDefinition definition)
		{
			if (definition.IsCustomQuery)
				return definition.CustomQuery != null && definition.CustomQuery.Columns.Count > 0 ? new CustomQueryReport(definition.CustomQuery) : null;

			Type type = string.IsNullOrEmpty(definition.BaseReportType) ? null : Type.GetType(definition.BaseReportType);
			if (type == null)
				return null;
			// The argument is passed boxed as a long, so the base type needs a constructor
			// accepting one.
			return definition.HasArg
				? (ReportQueryBase)Activator.CreateInstance(type, definition.Arg)
				: (ReportQueryBase)Activator.CreateInstance(type);
		}

		public override string ReportType
		{
			// The Id suffix keeps each definition distinct from the base report and from other
			// definitions with the same base.
			get { return baseReport.ReportType + "#" + definition.Id; }
		}

		public override string ReportTypeName
		{
			get { return definition.Name; }
		}

		public override string HelpFile
		{
			get { return baseReport.HelpFile; }
		}

		public override bool AllFieldsFilterable
		{
			get { return baseReport.AllFieldsFilterable; }
		}

		public override DataQueryResult ExecuteReport(DataQuery dataQuery)
		{
			return baseReport.ExecuteReport(dataQuery);
		}

		#region IReportPresentation

		public VisualizerSettingsCollection VisualizerSettings
		{
			get { return definition.Visualizer; }
		}

		public string DocumentFormName
		{
			// The print template the designer edits belongs to this definition, not to the base report.
			get { return definition.FormName; }
		}

		public DataQuery PresetQuery
		{
			get { return definition.Query; }
		}

		#endregion IReportPresentation
	}
}
