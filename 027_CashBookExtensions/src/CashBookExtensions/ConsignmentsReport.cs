/*
 * Declares the consignment lines report. Its constructor sets the name, a date range on the
 * operation date, partner and location filters, and an order by document number, then date.
 * ExecuteReport is not overridden here, so the base class runs it.
 */
using App.Localization;
using Warehouse.Business;
using Warehouse.Business.Reporting;
using Warehouse.Data;

namespace CashBookExtensions
{
	/// <summary>The report of Reports > Consignments > Consignments: the lines of the consignment documents.</summary>
	public class ConsignmentsReport : ReportQueryBase
	{
		public ConsignmentsReport ()
		{
			Name = Translator.GetString (StringTable.GetString156 ());
			AppendFilter (new FilterDateRange (true, true, DataFilterLabel.Date, DataField.OperationDate));
			AppendFilter (new FilterFind (false, true, DataFilterLabel.Partner, DataField.PartnerId, DataField.PartnerName));
			AppendFilter (new FilterFind (false, true, DataFilterLabel.Location, DataField.LocationName));
			AppendOrder (new Order (DataField.OperationNumber, DataField.OperationDate));
		}
	}
}
