/*
 * Defines the sales-order report query, with a name taken from a translated string-table entry.
 * Its constructor appends the filters and the sort order. Filters are added in the order of the
 * AppendFilter calls. The date filter depends on the 24-hour mode setting read at construction, so
 * a later change of that setting does not alter an existing instance.
 */
using App.Localization;
using Warehouse.Business;
using Warehouse.Business.Reporting;
using Warehouse.Data;

namespace App
{
	public class SalesOrderReport : ReportQueryBase
	{
		public SalesOrderReport()
		{
			Name = Translator.GetString(StringTable.GetString293(), null);

			AppendFilter(new FilterRange(true, true, DataFilterLabel.Filter_DocumentNumber, new DbField[]
			{
				DataField.OperationDocumentNumber
			}));

			// Exactly one date filter is added: in 24-hour mode a date-and-time range over
			// OperationDateTime, otherwise a date-only range over OperationDate.
			if (BusinessDomain.AppConfiguration.Mode24Hours)
			{
				AppendFilter(new FilterDateTimeRange(true, true, DataFilterLabel.Filter_DateTime, new DbField[]
				{
					DataField.OperationDateTime
				}));
			}
			else
			{
				AppendFilter(new FilterDateRange(true, true, DataFilterLabel.Filter_Date, new DbField[]
				{
					DataField.OperationDate
				}));
			}

			AppendFilter(new FilterFind(false, true, DataFilterLabel.Filter_Supplier, new DbField[]
			{
				DataField.OperationSupplierId
			}));

			AppendFilter(new FilterFind(true, true, DataFilterLabel.Filter_User, new DbField[]
			{
				DataField.OperationUserId
			}));

			// One item filter covers three line-item fields: item id, barcode and item name.
			AppendFilter(new FilterFind(false, true, DataFilterLabel.Filter_Item, new DbField[]
			{
				DataField.LiItemId,
				DataField.LiBarcode,
				DataField.LiItemName
			}));

			// Item levels 0, 1 and 2 share a single filter.
			AppendFilter(new FilterFind(false, true, DataFilterLabel.Filter_ItemLevel, new DbField[]
			{
				DataField.LiItemLevel0Id,
				DataField.LiItemLevel1Id,
				DataField.LiItemLevel2Id
			}));

			AppendFilter(new FilterGroupFind(false, true, DataFilterLabel.Filter_UserGroups, new DbField[]
			{
				DataField.OperationUserGroupIdPath
			}));

			// The base-class lot filters are appended before the single lot-id filter.
			AppendFiltersForLots();
			AppendFilter(new FilterFind(false, true, DataFilterLabel.Filter_Lot, new DbField[]
			{
				DataField.LiLotId
			}));

			AppendFilter(new FilterGroupFind(false, true, DataFilterLabel.Filter_Region, new DbField[]
			{
				DataField.OperationRegionId
			}));

			AppendFilter(new FilterFind(false, true, DataFilterLabel.Filter_Contact, new DbField[]
			{
				DataField.OperationExternalDocId
			}));

			AppendFilter(new FilterGroupFind(false, true, DataFilterLabel.Filter_ContactGroups, new DbField[]
			{
				DataField.OperationExternalDocIdPath
			}));

			AppendFilter(new FilterFind(false, true, DataFilterLabel.Filter_HelperDocument, new DbField[]
			{
				DataField.OperationHelperDocId
			}));

			AppendFilter(new FilterGroupFind(false, true, DataFilterLabel.Filter_HelperDocumentGroups, new DbField[]
			{
				DataField.OperationHelperDocIdPath
			}));

			// Total and balance use comparison filters; only balance has its first flag true.
			AppendFilter(new FilterCompare(false, true, DataFilterLabel.Filter_Total, new DbField[]
			{
				DataField.OperationTotal
			}));

			AppendFilter(new FilterCompare(true, true, DataFilterLabel.Filter_Balance, new DbField[]
			{
				DataField.OperationBalance
			}));

			// The state filter is the only one here built with both flags false.
			AppendFilter(new FilterFind(false, false, DataFilterLabel.Filter_State, new DbField[]
			{
				DataField.OperationStateId
			}));
			// Sorting uses document number first, then date, user and supplier.
			AppendOrder(new Order(DataField.OperationDocumentNumber,
				DataField.OperationDate,
				DataField.OperationUserId,
				DataField.OperationSupplierId));
		}
	}
}
