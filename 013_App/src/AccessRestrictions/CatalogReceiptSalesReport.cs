/*
 * Builds receipt-style text lines that list sold items grouped by category, with a quantity and
 * money subtotal after each category and a grand total at the end. ExecuteReport takes the base
 * report's query, narrows it to CurrentShift when one is set, and fetches rows from the data
 * access provider. GetReportLines maps the wanted fields to result columns and walks the rows
 * once. It emits a heading whenever the category value changes, closes each group with a subtotal
 * and returns the lines as key/value pairs.
 */
using System;
using System.Collections.Generic;
using App.Resources;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Reporting;
using Warehouse.Data;

namespace AccessRestrictions
{
    /// <summary>
    /// The Extension attribute registers this class at the /Warehouse/Business/ReceiptReport path
    /// of the add-in framework.
    /// </summary>
    [ValtaTro.Addins.Extension("/Warehouse/Business/ReceiptReport")]
    public class CatalogReceiptSalesReport : ReceiptReport
    {
        /// <summary>
        /// Only users with UserLevel above 0 may manage this report; level 0 or a negative level
        /// yields false.
        /// </summary>
        public override bool AllowOperatorsManage()
        {
            return BusinessDomain.LoggedUser.UserLevel > 0;
        }

        public override string Title
        {
            get { return Translator.GetString("Stock price list by category"); }
        }

        /// <summary>
        /// The date, shift and user overrides tell the base report which labels and fields its
        /// filters use: dates match TicketOpenDate, shift dates match ShiftIncome and users match
        /// UserId.
        /// </summary>
        public override DataFilterLabel DateLabel
        {
            get { return DataFilterLabel.FormBetweenUntilDates; }
        }

        public override DataField DateField
        {
            get { return DataField.TicketOpenDate; }
        }

        public override DataField ShiftDateField
        {
            get { return DataField.ShiftIncome; }
        }

        public override DataField ShiftDateTimeField
        {
            get { return DataField.TicketOpenDate; }
        }

        public override DataFilterLabel UserLabel
        {
            get { return DataFilterLabel.FormBetweenUntilSelectedUserShifts; }
        }

        public override DataField UserField
        {
            get { return DataField.UserId; }
        }

        protected override DataQueryResult ExecuteReport()
        {
            // GetDataQuery builds the base query before the shift handling below runs on it.
            return QueryCatalogReceiptsForShift(GetDataQuery());
        }

        protected DataQueryResult QueryCatalogReceiptsForShift(DataQuery d)
        {
            // With an open shift, the report's own Filters collection is cleared and an Equal
            // filter on Shift with CurrentShift.Id is appended to the query. The result is then
            // limited to that one shift.
            if (CurrentShift != null)
            {
                Filters.Clear();
                DataFilter filter = new DataFilter(DataFilterLogic.Equal, DataField.Shift) { IsValid = true, Values = new object[] { CurrentShift.Id }, ShowColumns = true };
                d.Filters.Add(filter);
            }
            // The second argument is a StringTable value here, while the subcategory variant
            // passes the literal "Subcategory" instead.
            return BusinessDomain.DataAccessProvider.ReportSalesByItemsCatalogReceipt(d, StringTable.GetString323());
        }

        /// <summary>
        /// Only these fields are looked for among the result columns. Their order does not change
        /// the output, because each switch case below writes its own variable.
        /// </summary>
        protected override IList<DataField> GetReportFields()
        {
            return new List<DataField>()
            {
                DataField.ProductCode,
                DataField.ProductQuantity,
                DataField.ProductPrice,
                DataField.ProductName,
                DataField.CategoryName
            };
        }

        public override KeyValuePair<string, string>[] GetReportLines()
        {
            DataQueryResult r = ExecuteReport();
            IList<DataField> fields = GetReportFields();
            var lines = new List<KeyValuePair<string, string>>();

            // The shift header lines are added only when a shift is set and the current company's
            // tax number is null, empty or whitespace.
            if (CurrentShift != null && string.IsNullOrWhiteSpace(BusinessDomain.CurrentCompany.TaxNumber))
            {
                lines.Add(new KeyValuePair<string, string>(Translator.GetString("Shift date"), ""));
                lines.Add(new KeyValuePair<string, string>(Translator.GetString("Shift No"), CurrentShift.Id.ToString()));
            }
            // total sums every row's price across all groups and feeds only the final grand total
            // line.
            double total = 0;

            Dictionary<DataField, int> mapping = new Dictionary<DataField, int>(fields.Count);
            foreach (var f in fields)
            {
                for (int i = 0; i < r.Columns.Length; i++)
                {
                    if (r.Columns[i].Field.StrongField == f)
                    {
                        mapping.Add(f, i);
                        break;
                    }
                }
            }

            // Agrupar por categoría
            string category = "";
            // accTotal and accCount hold the running money and quantity of the current category.
            // nGroups counts the category headings emitted so far.
            double accTotal = 0;
            double accCount = 0;
            int nGroups = 0;
            // Rows must arrive with equal categories next to each other. A category that reappears
            // after another one starts a second heading and a second subtotal.
            foreach (var row in r.Result)
            {
                string count = "";
                string record = "";
                string money = "";
                string cat = "";
                double curr = 0;

                foreach (var k in mapping)
                {
                    object val = row[k.Value];
                    switch (k.Key)
                    {
                        case DataField.ProductQuantity:
                            count = Quantity.ToString(Convert.ToDouble(val));
                            break;
                        case DataField.ProductCode:
                            // An empty or null product code is replaced by
                            // StringTable.GetString328 so the line still has text.
                            record = string.IsNullOrEmpty((string)val) ? StringTable.GetString328() : (string)val;
                            break;
                        case DataField.ProductPrice:
                        case DataField.OrderLinePrice:
                            curr = Convert.ToDouble(val);
                            // The price is added as it comes from the row, not multiplied by the
                            // quantity.
                            total += curr;
                            money = Currency.ToString(curr);
                            break;
                        case DataField.CategoryName:
                            // Null and empty categories both become the translated "Unspecified",
                            // so they form one group.
                            cat = string.IsNullOrEmpty((string)val) ? Translator.GetString("Unspecified") : (string)val;
                            break;
                    }
                }

                // Example: rows A(qty 2, 10), A(1, 5), B(1, 3) give a separator, "A", two item
                // lines, "3u. Total" 15, then a separator, "B" and one item line.
                if (!category.Equals(cat))
                {
                    // The post-increment skips the subtotal at the first heading, because no group
                    // is open yet.
                    if (nGroups++ > 0)
                    {
                        lines.Add(new KeyValuePair<string, string>(Quantity.ToString(accCount) + "u. " + Translator.GetString("Total"), Currency.ToString(accTotal)));
                        accTotal = 0;
                        accCount = 0;
                    }

                    lines.Add(new KeyValuePair<string, string>(StringTable.GetString96(), StringTable.GetString96()));
                    lines.Add(new KeyValuePair<string, string>("", cat));
                    category = cat;
                }
                // ReceiptLineWrapper lays out the quantity, money and product code for the row.
                ReceiptLineWrapper.AddWrappedLine(lines, count, money, record);
                accTotal += curr;
                // The quantity is parsed back from its formatted string to add it to the group
                // count.
                accCount += Convert.ToDouble(count);
            }

            // Última categoría
            lines.Add(new KeyValuePair<string, string>(Quantity.ToString(accCount) + "u. " + Translator.GetString("Total"), Currency.ToString(accTotal)));
            // This closes the last group. With no rows at all, a "0u. Total" line with zero money
            // and a separator pair are still emitted.
            lines.Add(new KeyValuePair<string, string>(StringTable.GetString96(), StringTable.GetString96()));

            // Total
            if (total > 0)
            {
                // The grand total appears only when the summed prices are positive, so an empty or
                // zero-value result has none.
                lines.Add(new KeyValuePair<string, string>(Translator.GetString("Total"), Currency.ToString(total, PriceType.Total)));
            }

            return lines.ToArray();
        }
    }
}
