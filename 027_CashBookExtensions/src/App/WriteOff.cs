/*
 * Defines the write-off report query and the operation editor registered for write-off operations.
 * WriteOffReport sets its translated name, its filters and its sort order in the constructor. The
 * editor returns a page built from an optional operation id.
 */
using Warehouse.Business;
using Warehouse.Business.Operations;
using Warehouse.Business.Reporting;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.OS;
using ValtaTro.Addins;
using Warehouse.Business.Entities;
using Warehouse.Component;
using App.Localization;

namespace App
{
	public class WriteOffReport : ReportQueryBase
	{
		public WriteOffReport()
		{
			// The name is translated once, when the report is constructed.
			Name = Translator.GetString(StringTable.GetString335());

			AppendFilter(new FilterRange(true, true, DataFilterLabel.OperationDate, DataField.OperationDate));
			// Mode24Hours chooses the date filter. When it is set, the filter is a date-time range
			// over the creation time; otherwise it is a date range over the write-off
			// begin-and-end field.
			if (Warehouse.Business.BusinessDomain.AppConfiguration.Mode24Hours)
				this.AppendFilter(new FilterDateTimeRange(true, true, DataFilterLabel.OperationDateTime, DataField.CreatedAt));
			else
				this.AppendFilter(new FilterDateRange(true, true, DataFilterLabel.OperationDateTimeBeginAndEnd, DataField.WriteOffDateTimeBeginAndEnd));

			AppendFilter(new FilterFind(false, true, DataFilterLabel.Brand, DataField.Brand));
			AppendFilter(new FilterFind(true, true, DataFilterLabel.State, DataField.OperationState));

			AppendFilter(new FilterFind(false, true, DataFilterLabel.Salesman, DataField.Salesman1, DataField.Salesman2, DataField.Salesman3));
			AppendFilter(new FilterFind(false, true, DataFilterLabel.Deputy, DataField.Deputy1, DataField.Deputy2, DataField.Deputy3));
			AppendFilter(new FilterGroupFind(false, true, DataFilterLabel.ProductGroup, DataField.ProductGroup));

			// AppendFiltersForLots is called here so that its filters sit between the product
			// group and product filters.
			AppendFiltersForLots();
			AppendFilter(new FilterFind(false, true, DataFilterLabel.Product, DataField.Product));
			AppendFilter(new FilterGroupFind(false, true, DataFilterLabel.ProductGroup1, DataField.ProductGroup1));
			AppendFilter(new FilterFind(false, true, DataFilterLabel.Customer, DataField.Customer));
			AppendFilter(new FilterGroupFind(false, true, DataFilterLabel.CustomerGroup, DataField.CustomerGroup));

			AppendFilter(new FilterFind(false, true, DataFilterLabel.Size, DataField.Size));
			AppendFilter(new FilterGroupFind(false, true, DataFilterLabel.Dimension, DataField.Dimension));

			AppendFilter(new FilterCompare(false, true, DataFilterLabel.Discount, DataField.Discount));
			AppendFilter(new FilterCompare(true, true, DataFilterLabel.TotalPlusVAT, DataField.TotalPlusVAT));

			AppendFilter(new FilterFind(false, false, DataFilterLabel.TransactionIdAndNumber, DataField.TransactionId));

			// Rows sort by operation date, then by the begin-and-end field, then state, then
			// brand.
			AppendOrder(new Order(DataField.OperationDate, DataField.WriteOffDateTimeBeginAndEnd, DataField.OperationState, DataField.Brand));
		}
	}

	/// <summary>
	/// SupportedType ties this editor to write-off operations.
	/// </summary>
	[Extension("/Warehouse/Presentation/OperationEditor")]
	public class WriteOffOperationEditor : IOperationEditor
	{
		public OperationType SupportedType => OperationType.WriteOff;

		/// <summary>
		/// The as cast turns any parameter that is not a long into null.
		/// </summary>
		public WbpOperationBase GetEditorPage(object parameter)
		{
			return new ConsignmentsReport(parameter as long?);
		}
	}
}
