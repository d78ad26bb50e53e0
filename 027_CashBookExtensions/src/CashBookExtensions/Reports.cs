/*
 * Defines two report queries whose filter sets and sort order are identical; only their translated
 * names differ. Each constructor appends filters in the order they are listed, then a single sort
 * order. The date filter depends on the Mode24Hours setting. PurchaseOrderMenuLauncher registers
 * PurchaseOrderReport in the reports tree, and OfferMenuLauncher registers OfferReport.
 */
using Warehouse.Business;
using Warehouse.Business.Reporting;
using Warehouse.Data;
using App.Localization;

namespace CashBookExtensions
{
	public class OfferReport : ReportQueryBase
	{
		public OfferReport()
		{
			base.Name = Translator.GetString(StringTable.GetString224());
			// initialCheck is true only for operation number, the date filter, organization and
			// accounting-line state; every other filter passes false.
			AppendFilter(new FilterRange(initialCheck: true, prependSeparator: true, DataFilterLabel.OperationNumber, DataField.OperationNumber));
			// Only one date filter is appended: a date-time range on CreationTime when Mode24Hours
			// is on, otherwise a date range on CreationDate.
			if (BusinessDomain.AppConfiguration.Mode24Hours)
			{
				AppendFilter(new FilterDateTimeRange(initialCheck: true, prependSeparator: true, DataFilterLabel.DateTimeRange, DataField.CreationTime));
			}
			else
			{
				AppendFilter(new FilterDateRange(initialCheck: true, prependSeparator: true, DataFilterLabel.Date, DataField.CreationDate));
			}
			AppendFilter(new FilterFind(initialCheck: false, prependSeparator: true, DataFilterLabel.Document, DataField.DocumentId));
			AppendFilter(new FilterFind(initialCheck: true, prependSeparator: true, DataFilterLabel.Organization, DataField.DestinationId));
			// The partner search spans id, name and fiscal code. The manager search likewise spans
			// creation user id, name and code.
			AppendFilter(new FilterFind(initialCheck: false, prependSeparator: true, DataFilterLabel.Partner, DataField.PartnerId, DataField.PartnerName, DataField.PartnerFiscalCode));
			AppendFilter(new FilterFind(initialCheck: false, prependSeparator: true, DataFilterLabel.Manager, DataField.CreationUserId, DataField.CreationUserName, DataField.CreationUserCode));
			AppendFilter(new FilterGroupFind(initialCheck: false, prependSeparator: true, DataFilterLabel.DocumentType, DataField.DocumentTypeId));
			// The lot filters come from the base class and sit between the document-type and
			// operation filters.
			AppendFiltersForLots();
			AppendFilter(new FilterFind(initialCheck: false, prependSeparator: true, DataFilterLabel.Operation, DataField.OperationId));
			AppendFilter(new FilterGroupFind(initialCheck: false, prependSeparator: true, DataFilterLabel.OperationType, DataField.OperationTypeId));
			AppendFilter(new FilterFind(initialCheck: false, prependSeparator: true, DataFilterLabel.ProcessSession, DataField.ProcessSessionId));
			AppendFilter(new FilterGroupFind(initialCheck: false, prependSeparator: true, DataFilterLabel.ProcessType, DataField.ProcessTypeId));
			AppendFilter(new FilterFind(initialCheck: false, prependSeparator: true, DataFilterLabel.Batch, DataField.PaymentBatchId, DataField.PaymentBatchNumber));
			AppendFilter(new FilterGroupFind(initialCheck: false, prependSeparator: true, DataFilterLabel.PaymentType, DataField.PaymentTypeId));
			AppendFilter(new FilterCompare(initialCheck: false, prependSeparator: true, DataFilterLabel.DocStateViewing, DataField.DocumentState));
			AppendFilter(new FilterCompare(initialCheck: true, prependSeparator: true, DataFilterLabel.AccLineStateViewing, DataField.AccountingLineState));
			// This last filter is the only one that passes prependSeparator: false.
			AppendFilter(new FilterFind(initialCheck: false, prependSeparator: false, DataFilterLabel.DocumentTransType, DataField.DocumentTransactionTypeId));
			// Rows sort by operation number, then creation date, destination and document id.
			AppendOrder(new Order(DataField.OperationNumber, DataField.CreationDate, DataField.DestinationId, DataField.DocumentId));
		}
	}

	public class PurchaseOrderReport : ReportQueryBase
	{
		/// <summary>
		/// Uses the same filter sequence as OfferReport, so keeping the two reports alike needs the
		/// same edit in both constructors.
		/// </summary>
		public PurchaseOrderReport()
		{
			base.Name = Translator.GetString(StringTable.GetString251());
			AppendFilter(new FilterRange(initialCheck: true, prependSeparator: true, DataFilterLabel.OperationNumber, DataField.OperationNumber));
			// As in OfferReport, a date-time range on CreationTime replaces the date range on
			// CreationDate when Mode24Hours is set.
			if (BusinessDomain.AppConfiguration.Mode24Hours)
			{
				AppendFilter(new FilterDateTimeRange(initialCheck: true, prependSeparator: true, DataFilterLabel.DateTimeRange, DataField.CreationTime));
			}
			else
			{
				AppendFilter(new FilterDateRange(initialCheck: true, prependSeparator: true, DataFilterLabel.Date, DataField.CreationDate));
			}
			AppendFilter(new FilterFind(initialCheck: false, prependSeparator: true, DataFilterLabel.Document, DataField.DocumentId));
			AppendFilter(new FilterFind(initialCheck: true, prependSeparator: true, DataFilterLabel.Organization, DataField.DestinationId));
			AppendFilter(new FilterFind(initialCheck: false, prependSeparator: true, DataFilterLabel.Partner, DataField.PartnerId, DataField.PartnerName, DataField.PartnerFiscalCode));
			AppendFilter(new FilterFind(initialCheck: false, prependSeparator: true, DataFilterLabel.Manager, DataField.CreationUserId, DataField.CreationUserName, DataField.CreationUserCode));
			AppendFilter(new FilterGroupFind(initialCheck: false, prependSeparator: true, DataFilterLabel.DocumentType, DataField.DocumentTypeId));
			AppendFiltersForLots();
			AppendFilter(new FilterFind(initialCheck: false, prependSeparator: true, DataFilterLabel.Operation, DataField.OperationId));
			AppendFilter(new FilterGroupFind(initialCheck: false, prependSeparator: true, DataFilterLabel.OperationType, DataField.OperationTypeId));
			AppendFilter(new FilterFind(initialCheck: false, prependSeparator: true, DataFilterLabel.ProcessSession, DataField.ProcessSessionId));
			AppendFilter(new FilterGroupFind(initialCheck: false, prependSeparator: true, DataFilterLabel.ProcessType, DataField.ProcessTypeId));
			AppendFilter(new FilterFind(initialCheck: false, prependSeparator: true, DataFilterLabel.Batch, DataField.PaymentBatchId, DataField.PaymentBatchNumber));
			AppendFilter(new FilterGroupFind(initialCheck: false, prependSeparator: true, DataFilterLabel.PaymentType, DataField.PaymentTypeId));
			AppendFilter(new FilterCompare(initialCheck: false, prependSeparator: true, DataFilterLabel.DocStateViewing, DataField.DocumentState));
			AppendFilter(new FilterCompare(initialCheck: true, prependSeparator: true, DataFilterLabel.AccLineStateViewing, DataField.AccountingLineState));
			// The closing filter again omits the separator, matching OfferReport.
			AppendFilter(new FilterFind(initialCheck: false, prependSeparator: false, DataFilterLabel.DocumentTransType, DataField.DocumentTransactionTypeId));
			// The sort order is the same as OfferReport's: operation number, creation date,
			// destination, document id.
			AppendOrder(new Order(DataField.OperationNumber, DataField.CreationDate, DataField.DestinationId, DataField.DocumentId));
		}
	}
}
