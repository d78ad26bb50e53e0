/*
 * Five receipt-style reports plug into the ReceiptReport extension point and each turns data for
 * the current shift into an array of label/value pairs for a receipt printout. The catalog-2,
 * catalog-3 and group reports skip the query pipeline: GetReportLines reads inventory for the
 * shift's date and location straight from the data access provider. Those three print a separator
 * and heading whenever the grouping key changes between consecutive items. The sales-by-items and
 * sales-by-catalog reports have GetReportLines call ExecuteReport, which filters the base query by
 * the current shift. They then map result columns to the fields from GetReportFields by index and
 * group rows into blocks with quantity and amount subtotals, ending with overall totals. All five
 * share the same date and user filter metadata and the same operator rule.
 */
using System;
using System.Collections.Generic;
using App.Resources;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Reporting;
using Warehouse.Data;
using Warehouse.Component;
using Warehouse.Component.Controller;
using Warehouse.Component.Forms;
using Warehouse.Component.Widgets;
using Warehouse.Data.Model;
using Warehouse.Presentation;
using Warehouse.Presentation.Service;
using ValtaTro.Addins;
using ValtaTro.Widgets;


namespace AccessRestrictions
{
    /// <summary>
    /// Inventory listing for the current shift's location, grouped by each item's Catalog2 value.
    /// </summary>
    [Extension("/Warehouse/Business/ReceiptReport")]
    public class CatalogTwoReceiptReport : ReceiptReport
    {
        /// <summary>
        /// Operators may manage this report only when the logged user's level is above zero, so a
        /// level-0 user gets false. The other four reports use the same rule.
        /// </summary>
        public override bool AllowOperatorsManage()
        {
            return BusinessDomain.LoggedUser.UserLevel > 0;
        }

        /// <summary>
        /// Translated heading, used both as the report name and as the first receipt line.
        /// </summary>
        public override string Title
        {
            get
            {
                return Translator.GetString(StringTable.GetString322());
            }
        }

        /// <summary>
        /// These overrides tell the base report which label and field to filter by. Date filtering
        /// uses the sales arrival date, and the shift date-time field also maps to the arrival
        /// date.
        /// </summary>
        public override DataFilterLabel DateLabel
        {
            get { return DataFilterLabel.DateByArrivalDate; }
        }

        /// <summary>
        /// Same arrival-date field as ShiftDateTimeField, so a date filter and a shift date-time
        /// filter target one column.
        /// </summary>
        public override Warehouse.Data.DataField DateField
        {
            get { return Warehouse.Data.DataField.SalesArrivalDate; }
        }

        public override Warehouse.Data.DataField ShiftDateField
        {
            get { return Warehouse.Data.DataField.ShiftDateLocal; }
        }

        public override Warehouse.Data.DataField ShiftDateTimeField
        {
            get { return Warehouse.Data.DataField.SalesArrivalDate; }
        }

        public override DataFilterLabel UserLabel
        {
            get { return DataFilterLabel.UsersByOpenedByUserId; }
        }

        public override Warehouse.Data.DataField UserField
        {
            get { return Warehouse.Data.DataField.SalesOpenUserId; }
        }

        /// <summary>
        /// Always returns null: this report never runs a DataQuery, because GetReportLines fetches
        /// inventory itself. Callers that use ExecuteReport's result get nothing from this class.
        /// </summary>
        protected override DataQueryResult ExecuteReport()
        {
            return null;
        }

        /// <summary>
        /// Empty to match the null query result; GetReportLines does not consult this list.
        /// </summary>
        protected override IList<Warehouse.Data.DataField> GetReportFields()
        {
            return new List<Warehouse.Data.DataField>();
        }

        /// <summary>
        /// Builds the receipt as ordered (label, value) pairs: header lines, then one heading per
        /// Catalog2 run and one line per item, then a closing separator.
        /// </summary>
        public override KeyValuePair<string, string>[] GetReportLines()
        {
            // With no current shift the method returns an empty array without the restriction
            // check, thanks to short-circuit evaluation. With a shift, a true result from
            // RequireRestriction also gives an empty array.
            if (CurrentShift == null || RestrictionChecks.RequireRestriction(StringTable.GetString318(), false, false))
            {
                return new List<KeyValuePair<string, string>>().ToArray();
            }

            // An open shift is reported as of now; a closed shift as of its close time.
            DateTime date = CurrentShift.IsOpen ? DateTime.Now : CurrentShift.DateTimeClose;
            // Format used in 24-hour mode; replaced below otherwise.
            string format = StringTable.GetString93();
            // Outside 24-hour mode the time part is dropped and a date-only format is chosen, so a
            // close time of 14:35 becomes 00:00 of the same day. That truncated value is also what
            // is passed to the inventory query below.
            if (!BusinessDomain.AppConfiguration.Mode24Hours)
            {
                date = date.Date;
                format = StringTable.GetString313();
            }

            // Receipt lines in print order; the array returned at the end is a copy of this list.
            List<KeyValuePair<string, string>> lines = new List<KeyValuePair<string, string>>();
            // First line pairs the title with StringTable string 80 as its value.
            lines.Add(new KeyValuePair<string, string>(Title, StringTable.GetString80()));

            // When the company tax number is null, empty or whitespace, two extra lines are
            // printed, the second showing the shift Id.
            if (string.IsNullOrWhiteSpace(BusinessDomain.CurrentCompany.TaxNumber))
            {
                lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString108()), StringTable.GetString80()));
                // Shift Id rendered with ToString.
                lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString314()), CurrentShift.Id.ToString()));
            }

            // Date printed with the format chosen above, so it shows a time only in 24-hour mode.
            lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString94()), date.ToString(format)));
            // Location name comes from the cache, keyed by the shift's DiscountLocationId; that
            // same Id scopes the inventory query.
            lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString95()), Location.Cache.GetById(CurrentShift.DiscountLocationId).Name));

            // Get Resultset
            LazyListModel<Item> resultset = BusinessDomain.DataAccessProvider.GetInventoryCatalogNumber<Item>(date, StringTable.GetString323(), CurrentShift.DiscountLocationId);

            // Populate
            string lastCatalog = StringTable.GetString320();
            // A heading is emitted each time Catalog2 differs from the previous item's, so items
            // are grouped only when they arrive consecutively. For example, Catalog2 values A, A,
            // B, A produce three headings.
            foreach (Item i in resultset)
            {
                // Display name starts as the full name and may be shortened below.
                string itemName = i.Name;
                // lastCatalog starts as StringTable string 320, so the first item opens a heading
                // unless its Catalog2 equals that start value. string.Equals also treats two nulls
                // as equal.
                if (!string.Equals(lastCatalog, i.Catalog2))
                {
                    lines.Add(new KeyValuePair<string, string>(StringTable.GetString96(), StringTable.GetString96()));
                    // Each heading is a separator pair followed by the group name. An empty
                    // Catalog2 shows a translated placeholder, while lastCatalog keeps the raw
                    // value for the next comparison.
                    lines.Add(new KeyValuePair<string, string>(StringTable.GetString80(), string.IsNullOrEmpty(i.Catalog2) ? Translator.GetString(StringTable.GetString321()) : i.Catalog2));
                    lastCatalog = i.Catalog2;
                }

                // Names over 20 characters keep only their first 20, so a 25-character name loses
                // its last 5. Shorter names are left as they are.
                if (i.Name.Length > 20)
                {
                    itemName = i.Name.Substring(0, 20);
                }

                // Label joins the name, separator strings and unit; the value is the quantity
                // formatted by Quantity.ToString.
                lines.Add(new KeyValuePair<string, string>(itemName + StringTable.GetString100() + i.MUnit + StringTable.GetString315(), Warehouse.Business.Entities.Quantity.ToString(i.Quantity)));
            }

            // Closing separator pair, added even when the result set held no items.
            lines.Add(new KeyValuePair<string, string>(StringTable.GetString96(), StringTable.GetString96()));
            // List converted to the array form the base class expects.
            return lines.ToArray();
        }
    }

    /// <summary>
    /// Same inventory listing as CatalogTwoReceiptReport, but grouped by Catalog3 with its own
    /// title and query argument.
    /// </summary>
    [Extension("/Warehouse/Business/ReceiptReport")]
    public class CatalogThreeReceiptReport : ReceiptReport
    {
        /// <summary>
        /// Requires a user level above zero, as in the other reports.
        /// </summary>
        public override bool AllowOperatorsManage()
        {
            return BusinessDomain.LoggedUser.UserLevel > 0;
        }

        public override string Title
        {
            get
            {
                // Heading uses StringTable string 324, the one text that tells this title apart
                // from the catalog-2 report's.
                return Translator.GetString(StringTable.GetString324());
            }
        }

        public override DataFilterLabel DateLabel
        {
            get { return DataFilterLabel.DateByArrivalDate; }
        }

        public override Warehouse.Data.DataField DateField
        {
            get { return Warehouse.Data.DataField.SalesArrivalDate; }
        }

        public override Warehouse.Data.DataField ShiftDateField
        {
            get { return Warehouse.Data.DataField.ShiftDateLocal; }
        }

        public override Warehouse.Data.DataField ShiftDateTimeField
        {
            get { return Warehouse.Data.DataField.SalesArrivalDate; }
        }

        public override DataFilterLabel UserLabel
        {
            get { return DataFilterLabel.UsersByOpenedByUserId; }
        }

        public override Warehouse.Data.DataField UserField
        {
            get { return Warehouse.Data.DataField.SalesOpenUserId; }
        }

        protected override DataQueryResult ExecuteReport()
        {
            return null;
        }

        protected override IList<Warehouse.Data.DataField> GetReportFields()
        {
            return new List<Warehouse.Data.DataField>();
        }

        /// <summary>
        /// Same flow as the catalog-2 report; only the query argument and the Catalog3 grouping key
        /// differ.
        /// </summary>
        public override KeyValuePair<string, string>[] GetReportLines()
        {
            // No shift, or a true restriction check, gives an empty receipt.
            if (CurrentShift == null || RestrictionChecks.RequireRestriction(StringTable.GetString318(), false, false))
            {
                return new List<KeyValuePair<string, string>>().ToArray();
            }

            // Report date is now for an open shift and the close time for a closed one, truncated
            // to the day outside 24-hour mode.
            DateTime date = CurrentShift.IsOpen ? DateTime.Now : CurrentShift.DateTimeClose;
            string format = StringTable.GetString93();
            if (!BusinessDomain.AppConfiguration.Mode24Hours)
            {
                date = date.Date;
                format = StringTable.GetString313();
            }

            List<KeyValuePair<string, string>> lines = new List<KeyValuePair<string, string>>();
            lines.Add(new KeyValuePair<string, string>(Title, StringTable.GetString80()));

            if (string.IsNullOrWhiteSpace(BusinessDomain.CurrentCompany.TaxNumber))
            {
                lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString108()), StringTable.GetString80()));
                lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString314()), CurrentShift.Id.ToString()));
            }

            // Date line uses the format chosen above.
            lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString94()), date.ToString(format)));
            // Location name shown, keyed by the shift's DiscountLocationId.
            lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString95()), Location.Cache.GetById(CurrentShift.DiscountLocationId).Name));

            // Get Resultset
            LazyListModel<Item> resultset = BusinessDomain.DataAccessProvider.GetInventoryCatalogNumber<Item>(date, StringTable.GetString325(), CurrentShift.DiscountLocationId);

            // Populate
            string lastCatalog = StringTable.GetString320();
            // Grouping works only across consecutive items with equal Catalog3.
            foreach (Item i in resultset)
            {
                string itemName = i.Name;
                // Comparison against StringTable string 320 on the first pass decides whether the
                // first item opens a heading.
                if (!string.Equals(lastCatalog, i.Catalog3))
                {
                    lines.Add(new KeyValuePair<string, string>(StringTable.GetString96(), StringTable.GetString96()));
                    // An empty Catalog3 shows the translated placeholder heading; the raw value is
                    // still stored for comparison.
                    lines.Add(new KeyValuePair<string, string>(StringTable.GetString80(), string.IsNullOrEmpty(i.Catalog3) ? Translator.GetString(StringTable.GetString321()) : i.Catalog3));
                    lastCatalog = i.Catalog3;
                }

                // Same 20-character cut as the catalog-2 report.
                if (i.Name.Length > 20)
                {
                    itemName = i.Name.Substring(0, 20);
                }

                // Item line shows the name and unit as label and the formatted quantity as value.
                lines.Add(new KeyValuePair<string, string>(itemName + StringTable.GetString100() + i.MUnit + StringTable.GetString315(), Warehouse.Business.Entities.Quantity.ToString(i.Quantity)));
            }

            // Trailing separator always added.
            lines.Add(new KeyValuePair<string, string>(StringTable.GetString96(), StringTable.GetString96()));
            return lines.ToArray();
        }
    }

    /// <summary>
    /// Inventory listing grouped by each item's Name2 value, fetched with GetInventoryGroups
    /// instead of a catalog-number query.
    /// </summary>
    [Extension("/Warehouse/Business/ReceiptReport")]
    public class GroupReceiptReport : ReceiptReport
    {
        public override bool AllowOperatorsManage()
        {
            return BusinessDomain.LoggedUser.UserLevel > 0;
        }

        public override string Title
        {
            get
            {
                return Translator.GetString(StringTable.GetString326());
            }
        }

        public override DataFilterLabel DateLabel
        {
            get { return DataFilterLabel.DateByArrivalDate; }
        }

        public override Warehouse.Data.DataField DateField
        {
            get { return Warehouse.Data.DataField.SalesArrivalDate; }
        }

        public override Warehouse.Data.DataField ShiftDateField
        {
            get { return Warehouse.Data.DataField.ShiftDateLocal; }
        }

        public override Warehouse.Data.DataField ShiftDateTimeField
        {
            get { return Warehouse.Data.DataField.SalesArrivalDate; }
        }

        public override DataFilterLabel UserLabel
        {
            get { return DataFilterLabel.UsersByOpenedByUserId; }
        }

        public override Warehouse.Data.DataField UserField
        {
            get { return Warehouse.Data.DataField.SalesOpenUserId; }
        }

        protected override DataQueryResult ExecuteReport()
        {
            return null;
        }

        protected override IList<Warehouse.Data.DataField> GetReportFields()
        {
            return new List<Warehouse.Data.DataField>();
        }

        /// <summary>
        /// Same header logic as the catalog reports. Item grouping differs: it uses Name2, starts
        /// from StringTable string 80, and has no placeholder for an empty key.
        /// </summary>
        public override KeyValuePair<string, string>[] GetReportLines()
        {
            // Returns an empty array when there is no shift or the restriction check returns true.
            if (CurrentShift == null || RestrictionChecks.RequireRestriction(StringTable.GetString318(), false, false))
            {
                return new List<KeyValuePair<string, string>>().ToArray();
            }

            DateTime date = CurrentShift.IsOpen ? DateTime.Now : CurrentShift.DateTimeClose;
            string format = StringTable.GetString93();
            if (!BusinessDomain.AppConfiguration.Mode24Hours)
            {
                date = date.Date;
                format = StringTable.GetString313();
            }

            List<KeyValuePair<string, string>> lines = new List<KeyValuePair<string, string>>();
            lines.Add(new KeyValuePair<string, string>(Title, StringTable.GetString80()));

            if (string.IsNullOrWhiteSpace(BusinessDomain.CurrentCompany.TaxNumber))
            {
                lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString108()), StringTable.GetString80()));
                lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString314()), CurrentShift.Id.ToString()));
            }

            lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString94()), date.ToString(format)));
            // Location name from the cache for the shift's discount location.
            lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString95()), Location.Cache.GetById(CurrentShift.DiscountLocationId).Name));

            // Get Resultset
            LazyListModel<Item> resultset = BusinessDomain.DataAccessProvider.GetInventoryGroups<Item>(date, CurrentShift.DiscountLocationId);

            // Populate
            string lastCatalog = StringTable.GetString80();
            // A new group starts whenever Name2 differs from the previous item's.
            foreach (Item i in resultset)
            {
                string itemName = i.Name;
                // lastCatalog starts at StringTable string 80 here rather than string 320, so the
                // first item opens a heading unless its Name2 equals that value.
                if (!string.Equals(lastCatalog, i.Name2))
                {
                    lines.Add(new KeyValuePair<string, string>(StringTable.GetString96(), StringTable.GetString96()));
                    // Heading shows Name2 exactly as returned, with no translated fallback for an
                    // empty value.
                    lines.Add(new KeyValuePair<string, string>(StringTable.GetString80(), i.Name2));
                    lastCatalog = i.Name2;
                }

                // Names over 20 characters are cut to 20.
                if (i.Name.Length > 20)
                {
                    itemName = i.Name.Substring(0, 20);
                }

                lines.Add(new KeyValuePair<string, string>(itemName + StringTable.GetString100() + i.MUnit + StringTable.GetString315(), Warehouse.Business.Entities.Quantity.ToString(i.Quantity)));
            }

            // Closing separator after the last item.
            lines.Add(new KeyValuePair<string, string>(StringTable.GetString96(), StringTable.GetString96()));
            return lines.ToArray();
        }
    }

    /// <summary>
    /// Sales listing for the current shift, run through the query pipeline and grouped by each
    /// sales line's notes, with subtotals per group and overall totals.
    /// </summary>
    [Extension("/Warehouse/Business/ReceiptReport")]
    public class SalesByItemsReceiptReport : ReceiptReport
    {

        /// <summary>
        /// Management allowed only for user level above zero.
        /// </summary>
        public override bool AllowOperatorsManage()
        {
            return BusinessDomain.LoggedUser.UserLevel > 0;
        }

        public override string Title
        {
            get
            {
                return Translator.GetString(StringTable.GetString327());
            }
        }

        /// <summary>
        /// Filter metadata matches the inventory reports: arrival date for dates and opening user
        /// for users.
        /// </summary>
        public override DataFilterLabel DateLabel
        {
            get { return DataFilterLabel.DateByArrivalDate; }
        }

        public override Warehouse.Data.DataField DateField
        {
            get { return Warehouse.Data.DataField.SalesArrivalDate; }
        }

        public override Warehouse.Data.DataField ShiftDateField
        {
            get { return Warehouse.Data.DataField.ShiftDateLocal; }
        }

        public override Warehouse.Data.DataField ShiftDateTimeField
        {
            get { return Warehouse.Data.DataField.SalesArrivalDate; }
        }

        public override DataFilterLabel UserLabel
        {
            get { return DataFilterLabel.UsersByOpenedByUserId; }
        }

        public override Warehouse.Data.DataField UserField
        {
            get { return Warehouse.Data.DataField.SalesOpenUserId; }
        }

        //
        // ReceiptReport
        //

        protected override DataQueryResult ExecuteReport()
        {
            // Takes the base query from GetDataQuery and passes it through ApplyShiftFilter, which
            // also executes it.
            return ApplyShiftFilter(GetDataQuery());
        }

        /// <summary>
        /// With a current shift, a filter on SalesShifId equal to that shift's Id is added. With no
        /// shift the query runs with only the filters GetDataQuery supplied. Either way the query
        /// is executed by ReportSalesByItemsReceipt.
        /// </summary>
        protected DataQueryResult ApplyShiftFilter(DataQuery query)
        {
            if (CurrentShift != null)
            {
                // Filter is marked valid and carries the shift Id as its single value.
                query.Filters.Add(new DataFilter(DataFilterLogic.None, DataField.SalesShifId) { IsValid = true, Values = new object[] { CurrentShift.Id }, ShowColumns = true });
            }

            return BusinessDomain.DataAccessProvider.ReportSalesByItemsReceipt(query);
        }

        /// <summary>
        /// Fields GetReportLines wants from the result. A field with no matching result column is
        /// left out of the index map, and its per-row value keeps its default.
        /// </summary>
        protected override IList<Warehouse.Data.DataField> GetReportFields()
        {
            return new List<Warehouse.Data.DataField>()
            {
                Warehouse.Data.DataField.ItemName,
                Warehouse.Data.DataField.SalesQuantity,
                Warehouse.Data.DataField.SalesLineTotal,
                Warehouse.Data.DataField.SalesNotes,
                Warehouse.Data.DataField.SalesExchangeRate,
                Warehouse.Data.DataField.SalesIsCancelled,
             };
        }

        /// <summary>
        /// Runs the query on every call, then prints header lines, grouped item lines with
        /// subtotals, and closing totals.
        /// </summary>
        public override KeyValuePair<string, string>[] GetReportLines()
        {
            // The query is executed here, before any line is built.
            DataQueryResult r = ExecuteReport();
            IList<Warehouse.Data.DataField> fields = GetReportFields();

            // Build a receipt line for each sales line

            List<KeyValuePair<string, string>> lines = new List<KeyValuePair<string, string>>();

            // There is no early return for a missing shift and no restriction check. The two
            // header lines need both a shift and a blank tax number, and no title line is added.
            if (CurrentShift != null && string.IsNullOrWhiteSpace(BusinessDomain.CurrentCompany.TaxNumber))
            {
                lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString108()), StringTable.GetString80()));
                lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString314()), CurrentShift.Id.ToString()));
            }

            // Sum of every row's line total, cancelled rows included.
            double finalTotal = 0;

            // 'fieldsByIndex' use the index of the Column Result by Fields identifiers
            Dictionary<Warehouse.Data.DataField, int> fieldsByIndex = new Dictionary<Warehouse.Data.DataField, int>(fields.Count);
            // For each wanted field, the first result column whose StrongField matches gives its
            // index. The loops cost fields times columns.
            foreach (DataField field in fields)
            {
                for (int i = 0; i < r.Columns.Length; i++)
                {
                    // break keeps only the first matching column, so Add is called at most once
                    // per field.
                    if (r.Columns[i].Field.StrongField == field)
                    {
                        // Dictionary.Add would throw on a repeated field; the field list has none.
                        fieldsByIndex.Add(field, i);
                        break;
                    }
                }
            }

            // Previous group key; StringTable string 80 is the starting value compared with the
            // first row's notes.
            string lastCatalog = StringTable.GetString80();
            double subtotal = 0;
            double totalQuantity = 0;
            double validFinalTotal = 0;
            // Counts groups opened so far; tested before incrementing to decide whether a subtotal
            // must close the previous group.
            int groupCount = 0;

            // Result is cast to a lazy row list, and each row is indexed by the column positions
            // found above.
            foreach (LazyTableDataRow row in (LazyListModel<LazyTableDataRow>)r.Result)
            {
                // Per-row defaults are reset each time, so a field without a column contributes
                // StringTable string 80 or zero.
                string quantity = StringTable.GetString80();
                string name = StringTable.GetString80();
                string subtotalLine = StringTable.GetString80();
                string notes = StringTable.GetString80();
                // Stays false unless a SalesIsCancelled column exists.
                bool isCancelled = false;

                // Both amounts reset per row; valueTotal feeds the group subtotal after the
                // switch.
                double valueTotal = 0;
                double valueSubtotalLineValid = 0;

                foreach (KeyValuePair<Warehouse.Data.DataField, int> fieldIndex in fieldsByIndex)
                {
                    // Row value at the mapped column index.
                    object value = row[fieldIndex.Value];

                    // Each mapped field fills one row variable; the order of the map does not
                    // matter because each case writes a different variable.
                    switch (fieldIndex.Key)
                    {
                        case Warehouse.Data.DataField.ItemName:
                            // An empty or null item name is replaced with StringTable string 328.
                            name = string.IsNullOrEmpty((string)value) ? StringTable.GetString328() : (string)value;
                            break;
                        case Warehouse.Data.DataField.SalesQuantity:
                            quantity = Warehouse.Business.Entities.Quantity.ToString(Convert.ToDouble(value));
                            break;
                        case Warehouse.Data.DataField.SalesNotes:
                            // Notes serve as the grouping key; empty notes also become StringTable
                            // string 328.
                            notes = string.IsNullOrEmpty((string)value) ? StringTable.GetString328() : (string)value;
                            break;
                        case Warehouse.Data.DataField.SalesIsCancelled:
                            // Any nonzero integer counts as cancelled.
                            isCancelled = Convert.ToInt32(value) != 0;
                            break;
                        case Warehouse.Data.DataField.SalesLineTotal:
                            // Line total is added to finalTotal whatever the cancelled flag, and
                            // is also formatted for the item line with the sales price type.
                            valueTotal = Convert.ToDouble(value);
                            // Running grand total across all groups.
                            finalTotal += valueTotal;
                            subtotalLine = Warehouse.Business.Entities.Currency.ToString(valueTotal, PriceType.Sales);
                            break;
                        case Warehouse.Data.DataField.SalesExchangeRate:
                            // Value of the SalesExchangeRate column, accumulated into
                            // validFinalTotal.
                            valueSubtotalLineValid = Convert.ToDouble(value);
                            // Running sum printed in the split lines at the end when above zero.
                            validFinalTotal += valueSubtotalLineValid;
                            break;

                        // These fields are not in GetReportFields, so the map never yields them.
                        case Warehouse.Data.DataField.PriceManual:
                        case Warehouse.Data.DataField.SalesIsTaxIncluded:
                        default:
                            break;
                    }
                }

                // When notes change, the previous group is closed and a new heading opened. For
                // notes X, X, Y the receipt gets heading X, two item lines, subtotal X, heading Y,
                // one item line, and the final subtotal after the loop.
                if (!lastCatalog.Equals(notes))
                {
                    // Post-increment means the first change sees 0 and prints no subtotal; every
                    // later change closes the group before it.
                    if (groupCount++ > 0)
                    {
                        // Subtotal line: the group quantity plus the translated total word as
                        // label, and the group amount in sales currency as value. Both
                        // accumulators then restart from zero.
                        lines.Add(new KeyValuePair<string, string>(Warehouse.Business.Entities.Quantity.ToString(totalQuantity) + StringTable.GetString329() + Translator.GetString(StringTable.GetString22()), Warehouse.Business.Entities.Currency.ToString(subtotal, PriceType.Sales)));
                        subtotal = 0;
                        totalQuantity = 0;
                    }

                    // Separator pair, then the notes value as the group heading.
                    lines.Add(new KeyValuePair<string, string>(StringTable.GetString96(), StringTable.GetString96()));
                    lines.Add(new KeyValuePair<string, string>(StringTable.GetString80(), notes));
                    lastCatalog = notes;
                }

                // Cancelled rows get StringTable string 330 in front of the name.
                // ReceiptLineWrapper adds the quantity, amount and name as one or more lines.
                ReceiptLineWrapper.AddWrappedLine(lines, quantity, subtotalLine, (isCancelled ? StringTable.GetString330() : string.Empty) + name);

                // fill the group next value
                subtotal += valueTotal;
                totalQuantity += Convert.ToDouble(quantity);
            }

            // Closes the last group. With no rows at all this still prints a subtotal of zero
            // quantity and zero amount.
            lines.Add(new KeyValuePair<string, string>(Warehouse.Business.Entities.Quantity.ToString(totalQuantity) + StringTable.GetString329() + Translator.GetString(StringTable.GetString22()), Warehouse.Business.Entities.Currency.ToString(subtotal, PriceType.Sales)));

            lines.Add(new KeyValuePair<string, string>(StringTable.GetString96(), StringTable.GetString96()));

            // Two split lines appear only when validFinalTotal is positive. For finalTotal 100 and
            // validFinalTotal 30 they show 70 and 30.
            if (validFinalTotal > 0)
            {
                // Difference between the grand total and the accumulated SalesExchangeRate values,
                // formatted with the purchase price type.
                lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString331()), Warehouse.Business.Entities.Currency.ToString(finalTotal - validFinalTotal, PriceType.Purchase)));
                lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString332()), Warehouse.Business.Entities.Currency.ToString(validFinalTotal, PriceType.Purchase)));
            }

            // Grand total is printed only when positive, so a zero or negative total adds no line.
            if (finalTotal > 0)
            {
                // Grand total uses the purchase price type for formatting, unlike the sales-type
                // item and subtotal amounts.
                lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString22()), Warehouse.Business.Entities.Currency.ToString(finalTotal, PriceType.Purchase)));
            }

            // Returns header, groups and totals as one array.
            return lines.ToArray();
        }
    }

    /// <summary>
    /// Sales listing for the current shift, grouped by each row's unit measure value, with
    /// per-group subtotals and a grand total.
    /// </summary>
    [Extension("/Warehouse/Business/ReceiptReport")]
    public class SalesByCatalogReceiptReport : ReceiptReport
    {
        public override bool AllowOperatorsManage()
        {
            return BusinessDomain.LoggedUser.UserLevel > 0;
        }

        public override string Title
        {
            get
            {
                return Translator.GetString(StringTable.GetString333());
            }
        }

        public override DataFilterLabel DateLabel
        {
            get { return DataFilterLabel.DateByArrivalDate; }
        }

        public override Warehouse.Data.DataField DateField
        {
            get { return Warehouse.Data.DataField.SalesArrivalDate; }
        }

        public override Warehouse.Data.DataField ShiftDateField
        {
            get { return Warehouse.Data.DataField.ShiftDateLocal; }
        }

        public override Warehouse.Data.DataField ShiftDateTimeField
        {
            get { return Warehouse.Data.DataField.SalesArrivalDate; }
        }

        public override DataFilterLabel UserLabel
        {
            get { return DataFilterLabel.UsersByOpenedByUserId; }
        }

        public override Warehouse.Data.DataField UserField
        {
            get { return Warehouse.Data.DataField.SalesOpenUserId; }
        }

        //
        // ReceiptReport
        //

        protected override DataQueryResult ExecuteReport()
        {
            // Builds the base query, applies the shift filter and runs it in one step.
            return ApplyShiftFilter(GetDataQuery());
        }

        /// <summary>
        /// Same shift filtering as the items report, but it also clears the report's own Filters
        /// collection, and it runs ReportSalesByItemsCatalogReceipt with an extra string argument.
        /// </summary>
        protected DataQueryResult ApplyShiftFilter(DataQuery query)
        {
            if (CurrentShift != null)
            {
                // Filters is cleared only after GetDataQuery has produced the query, and only when
                // a shift exists.
                Filters.Clear();
                // Shift filter added to the query's filter list, matching the current shift Id.
                query.Filters.Add(new DataFilter(DataFilterLogic.None, DataField.SalesShifId) { IsValid = true, Values = new object[] { CurrentShift.Id }, ShowColumns = true });
            }

            // StringTable string 319 is passed through as the second argument.
            return BusinessDomain.DataAccessProvider.ReportSalesByItemsCatalogReceipt(query, StringTable.GetString319());
        }

        /// <summary>
        /// Field set swaps the exchange-rate and cancellation fields for UnitMeasure, which becomes
        /// the grouping key below.
        /// </summary>
        protected override IList<Warehouse.Data.DataField> GetReportFields()
        {
            return new List<Warehouse.Data.DataField>()
            {
                Warehouse.Data.DataField.ItemName,
                Warehouse.Data.DataField.SalesQuantity,
                Warehouse.Data.DataField.SalesLineTotal,
                Warehouse.Data.DataField.SalesNotes,
                Warehouse.Data.DataField.UnitMeasure
             };
        }

        /// <summary>
        /// Same grouping and subtotal logic as the items report, but with no cancellation prefix
        /// and no split totals.
        /// </summary>
        public override KeyValuePair<string, string>[] GetReportLines()
        {
            DataQueryResult r = ExecuteReport();
            IList<Warehouse.Data.DataField> fields = GetReportFields();

            // Build a receipt line for each sales line

            List<KeyValuePair<string, string>> lines = new List<KeyValuePair<string, string>>();
            // Header lines need both a shift and a blank tax number; there is no title line and no
            // early return.
            if (CurrentShift != null && string.IsNullOrWhiteSpace(BusinessDomain.CurrentCompany.TaxNumber))
            {
                lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString108()), StringTable.GetString80()));
                lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString314()), CurrentShift.Id.ToString()));
            }

            double finalTotal = 0;

            // 'fieldsByIndex' use the index of the Column Result by Fields identifiers
            Dictionary<Warehouse.Data.DataField, int> fieldsByIndex = new Dictionary<Warehouse.Data.DataField, int>(fields.Count);
            // First matching column per field gives its index; unmatched fields are skipped.
            foreach (DataField field in fields)
            {
                for (int i = 0; i < r.Columns.Length; i++)
                {
                    if (r.Columns[i].Field.StrongField == field)
                    {
                        fieldsByIndex.Add(field, i);
                        break;
                    }
                }
            }

            // Group key starts at StringTable string 80.
            string lastCatalog = StringTable.GetString80();
            double subtotal = 0;
            double totalQuantity = 0;
            int groupCount = 0;

            // Rows are read from the lazy result list in the order the query returns them.
            foreach (LazyTableDataRow row in (LazyListModel<LazyTableDataRow>)r.Result)
            {
                string quantity = StringTable.GetString80();
                string name = StringTable.GetString80();
                string subtotalLine = StringTable.GetString80();
                string notes = StringTable.GetString80();

                double valueTotal = 0;

                foreach (KeyValuePair<Warehouse.Data.DataField, int> fieldIndex in fieldsByIndex)
                {
                    object value = row[fieldIndex.Value];

                    switch (fieldIndex.Key)
                    {
                        // Quantity is formatted for display and converted back to a number after
                        // the line is added.
                        case Warehouse.Data.DataField.SalesQuantity:
                            quantity = Warehouse.Business.Entities.Quantity.ToString(Convert.ToDouble(value));
                            break;
                        // Line total feeds the grand total, the row's amount text and, after the
                        // switch, the group subtotal.
                        case Warehouse.Data.DataField.SalesLineTotal:
                            valueTotal = Convert.ToDouble(value);
                            finalTotal += valueTotal;
                            subtotalLine = Warehouse.Business.Entities.Currency.ToString(valueTotal, PriceType.Sales);
                            break;
                        // PriceManual is not requested, so this case never matches.
                        case Warehouse.Data.DataField.PriceManual:
                            break;
                        case Warehouse.Data.DataField.ItemName:
                            name = string.IsNullOrEmpty((string)value) ? StringTable.GetString328() : (string)value;
                            break;

                        // The unit-measure value is stored in notes and used as the grouping key.
                        case Warehouse.Data.DataField.UnitMeasure:
                            // An empty unit measure becomes the translated StringTable string 321,
                            // so such rows share one group when consecutive.
                            notes = string.IsNullOrEmpty((string)value) ? Translator.GetString(StringTable.GetString321()) : (string)value;
                            break;
                        // Notes are requested but ignored here, so they never change the grouping.
                        case Warehouse.Data.DataField.SalesNotes:

                            break;
                        case Warehouse.Data.DataField.SalesIsTaxIncluded:
                        case Warehouse.Data.DataField.SalesExchangeRate:
                        default:
                            break;
                    }
                }

                // A change of unit measure closes the previous group (from the second group on)
                // and opens a new heading.
                if (!lastCatalog.Equals(notes))
                {
                    // Post-increment skips the subtotal on the first group change.
                    if (groupCount++ > 0)
                    {
                        lines.Add(new KeyValuePair<string, string>(Warehouse.Business.Entities.Quantity.ToString(totalQuantity) + StringTable.GetString329() + Translator.GetString(StringTable.GetString22()), Warehouse.Business.Entities.Currency.ToString(subtotal, PriceType.Sales)));
                        subtotal = 0;
                        totalQuantity = 0;
                    }

                    lines.Add(new KeyValuePair<string, string>(StringTable.GetString96(), StringTable.GetString96()));
                    lines.Add(new KeyValuePair<string, string>(StringTable.GetString80(), notes));
                    lastCatalog = notes;
                }

                // Item line without the cancellation prefix used by the items report.
                ReceiptLineWrapper.AddWrappedLine(lines, quantity, subtotalLine, name);

                // fill the group next value
                subtotal += valueTotal;
                // Formatted quantity converted back to a number for the group total.
                totalQuantity += Convert.ToDouble(quantity);
            }

            // Final subtotal for the last group, printed even when there are no rows.
            lines.Add(new KeyValuePair<string, string>(Warehouse.Business.Entities.Quantity.ToString(totalQuantity) + StringTable.GetString329() + Translator.GetString(StringTable.GetString22()), Warehouse.Business.Entities.Currency.ToString(subtotal, PriceType.Sales)));

            lines.Add(new KeyValuePair<string, string>(StringTable.GetString96(), StringTable.GetString96()));

            // Grand total is printed only when positive; this report has no split lines.
            if (finalTotal > 0)
            {
                lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString22()), Warehouse.Business.Entities.Currency.ToString(finalTotal, PriceType.Purchase)));
            }

            // Returns the lines built above as an array.
            return lines.ToArray();
        }
    }


}
