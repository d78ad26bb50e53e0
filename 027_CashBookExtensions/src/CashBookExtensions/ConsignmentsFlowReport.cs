/*
 * Defines the consignment flow report. Its constructor sets a translated name and appends filters
 * over operation id, date, cost centre, node, goods types and groups, lots, producers, consignees,
 * partners, document and user, then fixes the row order. Unlike ConsigneesDebtReport, it keeps the
 * base quantity column.
 */
using App.Localization;
using Warehouse.Business;
using Warehouse.Business.Reporting;
using Warehouse.Data;

namespace CashBookExtensions
{
	public class ConsignmentsFlowReport : Warehouse.Business.Reporting.ReportQueryBase
	{
		public ConsignmentsFlowReport ()
		{
			Name = Warehouse.Business.Translator.GetString (StringTable.GetString163 ());
			// Operation id and date use range filters so the report can be limited to a span.
			// These two and the node filter are the only ones here that pass true as the first
			// argument.
			AppendFilter (new Warehouse.Business.Reporting.FilterRange (true, true, Warehouse.Business.DataFilterLabel.Id, DataField.OperationId));
			AppendFilter (new Warehouse.Business.Reporting.FilterDateRange (true, true, Warehouse.Business.DataFilterLabel.OperationDatetime, DataField.OperationDatetime));
			AppendFilter (new Warehouse.Business.Reporting.FilterFind (false, true, Warehouse.Business.DataFilterLabel.OperationCostCentre, DataField.OperationCostCentre));
			AppendFilter (new Warehouse.Business.Reporting.FilterFind (true, true, Warehouse.Business.DataFilterLabel.OperationNode, DataField.OperationNode));
			// Each goods-type filter searches three fields (name, id and description) and passes
			// false for both flags, as does the user filter below.
			AppendFilter (new Warehouse.Business.Reporting.FilterFind (false, false, Warehouse.Business.DataFilterLabel.GoodTypeOut, DataField.GoodsTypeOutName, DataField.GoodsTypeOutId, DataField.GoodsTypeOutDescription));
			AppendFilter (new Warehouse.Business.Reporting.FilterFind (false, false, Warehouse.Business.DataFilterLabel.GoodTypeIn, DataField.GoodsTypeInName, DataField.GoodsTypeInId, DataField.GoodsTypeInDescription));
			AppendFilter (new Warehouse.Business.Reporting.FilterGroupFind (false, true, Warehouse.Business.DataFilterLabel.GoodGroup, DataField.GoodsGroupName));
			// Lot filters come from the base class helper and are appended between the goods-group
			// and producer filters.
			AppendFiltersForLots ();
			AppendFilter (new Warehouse.Business.Reporting.FilterFind (false, true, Warehouse.Business.DataFilterLabel.OperationProducer, DataField.ProducerId));
			AppendFilter (new Warehouse.Business.Reporting.FilterGroupFind (false, true, Warehouse.Business.DataFilterLabel.ProducerGroup, DataField.ProducerGroupName));
			AppendFilter (new Warehouse.Business.Reporting.FilterFind (false, true, Warehouse.Business.DataFilterLabel.OperationConsignee, DataField.ConsigneeId));
			AppendFilter (new Warehouse.Business.Reporting.FilterGroupFind (false, true, Warehouse.Business.DataFilterLabel.ConsigneeGroup, DataField.ConsigneeGroupName));
			AppendFilter (new Warehouse.Business.Reporting.FilterFind (false, true, Warehouse.Business.DataFilterLabel.OperationPartner, DataField.PartnerId));
			AppendFilter (new Warehouse.Business.Reporting.FilterGroupFind (false, true, Warehouse.Business.DataFilterLabel.PartnerGroup, DataField.PartnerGroupName));
			AppendFilter (new Warehouse.Business.Reporting.FilterCompare (false, true, Warehouse.Business.DataFilterLabel.OperationDocument, DataField.DocumentId));
			AppendFilter (new Warehouse.Business.Reporting.FilterFind (false, false, Warehouse.Business.DataFilterLabel.OperationUser, DataField.OperationUserName));
			// Ordering starts with operation id, so rows follow operation sequence before date,
			// node, cost centre or parties.
			AppendOrder (new Warehouse.Business.Reporting.Order (new DbField [] { DataField.OperationId, DataField.OperationDatetime, DataField.OperationNode, DataField.OperationCostCentre, DataField.ProducerId, DataField.ConsigneeId, DataField.PartnerId }));
		}
	}
}
