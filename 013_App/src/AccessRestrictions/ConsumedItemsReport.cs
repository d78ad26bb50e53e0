/*
 * Builds a receipt-style report of the items consumed during the current shift at the shift's
 * discount location, returned as a flat list of label/value pairs. GetReportLines does all the
 * work: it fixes the time window from the shift, writes the header lines, then queries the data
 * provider and writes one line per item, starting a group whenever Name2 changes. ExecuteReport
 * and GetReportFields supply no query result or fields, so the report's content comes only from
 * these lines.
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
	public class ConsumedItemsReport : ReceiptReport
	{
		/// <summary>
		/// Only users whose level ranks above Operator may manage this report.
		/// </summary>
		public override bool AllowOperatorsManage()
		{
			return BusinessDomain.LoggedUser.UserLevel > UserLevel.Operator;
		}

		public override string Title
		{
			get { return Translator.GetString(StringTable.GetString312()); }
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
			// Without a current shift there is nothing to report, so an empty array is returned
			// instead of null.
			if (CurrentShift == null)
				return new List<KeyValuePair<string, string>>().ToArray();

			DateTime from = CurrentShift.DateTimeOpen;
			// An open shift has no close time yet, so the window runs up to the present moment.
			DateTime till = CurrentShift.IsOpen
				? DateTime.Now
				: CurrentShift.DateTimeClose;
			string format = StringTable.GetString93();
			// Outside 24-hour mode both ends are cut to midnight and the alternative format is
			// used; a shift opened at 08:30 gives a from of 00:00 on that day.
			if (!BusinessDomain.AppConfiguration.Mode24Hours)
			{
				till = till.Date;
				from = from.Date;
				format = StringTable.GetString313();
			}

			List<KeyValuePair<string, string>> lines = new List<KeyValuePair<string, string>>();
			lines.Add(new KeyValuePair<string, string>(Title, StringTable.GetString80()));
			// The shift Id line is added only when the company's tax number is null, empty or
			// whitespace.
			if (string.IsNullOrWhiteSpace(BusinessDomain.CurrentCompany.TaxNumber))
			{
				lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString108()), StringTable.GetString80()));
				lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString314()), CurrentShift.Id.ToString()));
			}
			lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString92()), from.ToString(format)));
			lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString94()), till.ToString(format)));
			lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString95()), Location.Cache.GetById(CurrentShift.DiscountLocationId).Name));

			LazyListModel<Item> consumedItems = BusinessDomain.DataAccessProvider.GetConsumedItems<Item>(from, till, CurrentShift.DiscountLocationId);
			string lastCatalog = StringTable.GetString80();
			foreach (Item item in consumedItems)
			{
				string name = item.Name;
				// A group header (separator plus Name2) is written whenever Name2 differs from the
				// previous item's, or from the starting value for the first item; nothing is
				// sorted here, so the provider's order decides whether a Name2 value gets one
				// header or several.
				if (!string.Equals(lastCatalog, item.Name2))
				{
					lines.Add(new KeyValuePair<string, string>(StringTable.GetString96(), StringTable.GetString96()));
					lines.Add(new KeyValuePair<string, string>(StringTable.GetString80(), item.Name2));
					lastCatalog = item.Name2;
				}

				// Names longer than 20 characters keep only their first 20, so a 25-character name
				// loses its last 5.
				if (item.Name.Length > 20)
					name = item.Name.Substring(0, 20);

				lines.Add(new KeyValuePair<string, string>(name + StringTable.GetString100() + item.MUnit + StringTable.GetString315(), Quantity.ToString(item.Quantity)));
			}

			// A closing separator follows the last group and is written even when the query
			// returns no items.
			lines.Add(new KeyValuePair<string, string>(StringTable.GetString96(), StringTable.GetString96()));
			return lines.ToArray();
		}
	}
}
