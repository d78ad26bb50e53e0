using App.Localization;
using Warehouse.Business;
using Warehouse.Business.Reporting;
using Warehouse.Data;

namespace CashBookExtensions
{
	public class ConsigneesDebtReport : Warehouse.Business.Reporting.ReportQueryBase
	{
		/// <summary>
		/// The producer filter is the only one with its first flag set to true, so a debt listing
		/// starts from the producer.
		/// </summary>
		public ConsigneesDebtReport ()
		{
			Name = Warehouse.Business.Translator.GetString (StringTable.GetString164 ());
			AppendFilter (new Warehouse.Business.Reporting.FilterFind (true, true, Warehouse.Business.DataFilterLabel.OperationProducer, DataField.ProducerId));
			AppendFilter (new Warehouse.Business.Reporting.FilterGroupFind (false, true, Warehouse.Business.DataFilterLabel.ProducerGroup, DataField.ProducerGroupName));
			AppendFilter (new Warehouse.Business.Reporting.FilterRange (true, true, Warehouse.Business.DataFilterLabel.DocumentNumber, DataField.DocumentNumber));
			AppendFilter (new Warehouse.Business.Reporting.FilterFind (false, true, Warehouse.Business.DataFilterLabel.OperationConsignee, DataField.ConsigneeId));
			AppendFilter (new Warehouse.Business.Reporting.FilterGroupFind (false, true, Warehouse.Business.DataFilterLabel.ConsigneeGroup, DataField.ConsigneeGroupName));
			AppendFilter (new Warehouse.Business.Reporting.FilterFind (false, true, Warehouse.Business.DataFilterLabel.OperationPartner, DataField.PartnerId));
			AppendFilter (new Warehouse.Business.Reporting.FilterGroupFind (false, true, Warehouse.Business.DataFilterLabel.PartnerGroup, DataField.PartnerGroupName));
			// Rows are grouped by producer and document number before consignee and partner.
			AppendOrder (new Warehouse.Business.Reporting.Order (new DbField [] { DataField.ProducerId, DataField.DocumentNumber, DataField.ConsigneeId, DataField.PartnerId }));
		}
	}
}
