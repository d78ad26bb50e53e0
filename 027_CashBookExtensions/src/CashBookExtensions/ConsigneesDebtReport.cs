/*
 * Builds a query report of what is still outstanding on consignment lines, ordered by producer,
 * document, consignee and partner. The constructor sets a translated name and the filters offered
 * to the user. The QuantityColumn override replaces the base quantity with an SQL expression, so
 * every filtered row shows the remaining amount rather than the amount first consigned.
 */
using App.Localization;
using Warehouse.Business;
using Warehouse.Business.Reporting;
using Warehouse.Data;

namespace CashBookExtensions
{
	public class ConsigneesDebtReport : Warehouse.Business.Reporting.ReportQueryBase
	{
		public ConsigneesDebtReport ()
		{
			Name = Warehouse.Business.Translator.GetString (StringTable.GetString164 ());
			// The two boolean arguments go unchanged to the filter types. Only the producer and
			// document-number filters pass true as the first one; the consignee, partner and group
			// filters pass false.
			AppendFilter (new Warehouse.Business.Reporting.FilterFind (true, true, Warehouse.Business.DataFilterLabel.OperationProducer, DataField.ProducerId));
			AppendFilter (new Warehouse.Business.Reporting.FilterGroupFind (false, true, Warehouse.Business.DataFilterLabel.ProducerGroup, DataField.ProducerGroupName));
			AppendFilter (new Warehouse.Business.Reporting.FilterRange (true, true, Warehouse.Business.DataFilterLabel.DocumentNumber, DataField.DocumentNumber));
			AppendFilter (new Warehouse.Business.Reporting.FilterFind (false, true, Warehouse.Business.DataFilterLabel.OperationConsignee, DataField.ConsigneeId));
			AppendFilter (new Warehouse.Business.Reporting.FilterGroupFind (false, true, Warehouse.Business.DataFilterLabel.ConsigneeGroup, DataField.ConsigneeGroupName));
			AppendFilter (new Warehouse.Business.Reporting.FilterFind (false, true, Warehouse.Business.DataFilterLabel.OperationPartner, DataField.PartnerId));
			AppendFilter (new Warehouse.Business.Reporting.FilterGroupFind (false, true, Warehouse.Business.DataFilterLabel.PartnerGroup, DataField.PartnerGroupName));
			// Rows sort by producer first, then by document number, consignee and partner, which
			// follows the order of the non-group filters above.
			AppendOrder (new Warehouse.Business.Reporting.Order (new DbField [] { DataField.ProducerId, DataField.DocumentNumber, DataField.ConsigneeId, DataField.PartnerId }));
		}

		/// <summary>What remains of each consignment line: its quantity less the consignment sales and returns that point at it (as 028 counts them).</summary>
		protected override string QuantityColumn =>
			"(operations.Qtty - IFNULL((SELECT SUM(s.Qtty) FROM operations s WHERE s.OperType IN (" + (int) OperationType.ConsignmentSale + ", " + (int) OperationType.ConsignmentReturn +
			") AND s.SrcDocID = operations.Acct AND s.GoodID = operations.GoodID AND s.LotID = operations.LotID), 0))";
	}
}
