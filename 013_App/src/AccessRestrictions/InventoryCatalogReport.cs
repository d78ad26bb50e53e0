/*
 * Builds a receipt-style listing of item quantities grouped by catalog at the current shift's
 * discount location, as label/value pairs, up to a single cut-off time. GetReportLines checks the
 * shift and a restriction, computes the cut-off, writes the header lines, then walks the
 * provider's inventory query and opens a new catalog section whenever the catalog value changes.
 * ExecuteReport and GetReportFields supply no query result or fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Resources;
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Reporting;
using Warehouse.Data;
using Warehouse.Data.Model;

namespace AccessRestrictions
{
	[Extension("/Warehouse/Business/ReceiptReport")]
	public class InventoryCatalogReport : ReceiptReport
	{
		/// <summary>
		/// Managing the report is limited to users above Operator level.
		/// </summary>
		public override bool AllowOperatorsManage()
		{
			return BusinessDomain.LoggedUser.UserLevel > UserLevel.Operator;
		}

		public override string Title
		{
			get { return Translator.GetString(StringTable.GetString317()); }
		}

		public override DataFilterLabel DateLabel
		{
			get { return DataFilterLabel.DocumentDate; }
		}

		public override DataField DateField
		{
			get { return DataField.OperationDate; }
		}

		public override DataField ShiftDateField
		{
			get { return DataField.ShopShiftDateTimeOpen; }
		}

		public override DataField ShiftDateTimeField
		{
			get { return DataField.OperationDate; }
		}

		public override DataFilterLabel UserLabel
		{
			get { return DataFilterLabel.OperatorNameUsedForPrint; }
		}

		public override DataField UserField
		{
			get { return DataField.OperationUserId; }
		}

		protected override DataQueryResult ExecuteReport()
		{
			return null;
		}

		protected override IList<DataField> GetReportFields()
		{
			return new List<DataField>();
		}

		public override KeyValuePair<string, string>[] GetReportLines()
		{
			// Returns an empty array when there is no shift or when RequireRestriction returns
			// true; the shift test runs first, so the restriction is not consulted without a
			// shift.
			if (CurrentShift == null || RestrictionChecks.RequireRestriction(StringTable.GetString318(), false, false))
				return new List<KeyValuePair<string, string>>().ToArray();

			// Only the end of the window is needed here; an open shift uses the current time.
			DateTime till = CurrentShift.IsOpen
				? DateTime.Now
				: CurrentShift.DateTimeClose;
			string format = StringTable.GetString93();
			// Outside 24-hour mode the cut-off loses its time of day and the alternative format is
			// used, so a close at 17:45 becomes 00:00 of that day.
			if (!BusinessDomain.AppConfiguration.Mode24Hours)
			{
				till = till.Date;
				format = StringTable.GetString313();
			}

			List<KeyValuePair<string, string>> lines = new List<KeyValuePair<string, string>>();
			lines.Add(new KeyValuePair<string, string>(Title, StringTable.GetString80()));
			if (string.IsNullOrWhiteSpace(BusinessDomain.CurrentCompany.TaxNumber))
			{
				lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString108()), StringTable.GetString80()));
				lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString314()), CurrentShift.Id.ToString()));
			}
			lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString94()), till.ToString(format)));
			lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString95()), Location.Cache.GetById(CurrentShift.DiscountLocationId).Name));

			// The query is bounded only by the cut-off and the location, not by the shift's open
			// time.
			LazyListModel<Item> consumedItems = BusinessDomain.DataAccessProvider.GetInventoryCatalogNumber<Item>(till, StringTable.GetString319(), CurrentShift.DiscountLocationId);
			string lastCatalog = StringTable.GetString320();
			foreach (Item item in consumedItems)
			{
				string name = item.Name;
				// Sections follow runs of equal Catalog values; a null or empty catalog gets a
				// translated heading, while lastCatalog keeps the raw value so following items
				// with the same value stay in that section.
				if (!string.Equals(lastCatalog, item.Catalog))
				{
					lines.Add(new KeyValuePair<string, string>(StringTable.GetString96(), StringTable.GetString96()));
					lines.Add(new KeyValuePair<string, string>(StringTable.GetString80(), string.IsNullOrEmpty(item.Catalog) ? Translator.GetString(StringTable.GetString321()) : item.Catalog));
					lastCatalog = item.Catalog;
				}

				// Names longer than 20 characters are cut to their first 20.
				if (item.Name.Length > 20)
					name = item.Name.Substring(0, 20);

				lines.Add(new KeyValuePair<string, string>(name + StringTable.GetString100() + item.MUnit + StringTable.GetString315(), Quantity.ToString(item.Quantity)));
			}

			// A closing separator ends the list, even when no items were returned.
			lines.Add(new KeyValuePair<string, string>(StringTable.GetString96(), StringTable.GetString96()));
			return lines.ToArray();
		}
	}
}
