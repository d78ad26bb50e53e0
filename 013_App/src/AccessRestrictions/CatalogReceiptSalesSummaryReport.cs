/*
 * Produces receipt-style lines of sold items grouped by subcategory, closing each group with a
 * quantity and money subtotal and ending with a grand total. ExecuteReport passes the base query
 * to QueryCatalogSummaryForShift, which restricts it to CurrentShift when one exists. It then
 * requests rows for "Subcategory" from the data access provider. GetReportLines resolves the
 * needed columns once, then walks the rows in order and starts a new group each time the
 * subcategory text changes.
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
    /// Registered at the /Warehouse/Business/ReceiptReport extension path, the same path as the
    /// other receipt reports here.
    /// </summary>
    [ValtaTro.Addins.Extension("/Warehouse/Business/ReceiptReport")]
    public class CatalogReceiptSalesSummaryReport : ReceiptReport
    {
        /// <summary>
        /// A UserLevel of 0 or less denies operators access to this report.
        /// </summary>
        public override bool AllowOperatorsManage()
        {
            return BusinessDomain.LoggedUser.UserLevel > 0;
        }

        public override string Title
        {
            get { return Translator.GetString("Stock price list by subcategory"); }
        }

        /// <summary>
        /// These overrides fix the filter setup of the base report: date ranges on TicketOpenDate,
        /// shift dates on ShiftIncome and user selection on UserId.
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
            // The query comes from GetDataQuery first, and only then is it narrowed to a shift.
            return QueryCatalogSummaryForShift(GetDataQuery());
        }

        protected DataQueryResult QueryCatalogSummaryForShift(DataQuery d)
        {
            // When a shift is current, Filters is cleared and an Equal filter on Shift carrying
            // CurrentShift.Id is added to d, so only that shift's sales are read.
            if (CurrentShift != null)
            {
                Filters.Clear();
                DataFilter filter = new DataFilter(DataFilterLogic.Equal, DataField.Shift) { IsValid = true, Values = new object[] { CurrentShift.Id }, ShowColumns = true };
                d.Filters.Add(filter);
            }
            // The literal "Subcategory" is the second argument here; the category report passes a
            // StringTable value in that place.
            return BusinessDomain.DataAccessProvider.ReportSalesByItemsCatalogReceipt(d, "Subcategory");
        }

        /// <summary>
        /// These fields drive the column lookup. SubcategoryName supplies the grouping key.
        /// </summary>
        protected override IList<DataField> GetReportFields()
        {
            return new List<DataField>()
            {
                DataField.ProductCode,
                DataField.ProductQuantity,
                DataField.ProductPrice,
                DataField.ProductName,
                DataField.SubcategoryName
            };
        }

        public override KeyValuePair<string, string>[] GetReportLines()
        {
            DataQueryResult r = ExecuteReport();
            IList<DataField> fields = GetReportFields();
            var lines = new List<KeyValuePair<string, string>>();

            // The shift date and number lines are added only when a shift exists and the company
            // tax number is blank.
            if (CurrentShift != null && string.IsNullOrWhiteSpace(BusinessDomain.CurrentCompany.TaxNumber))
            {
                lines.Add(new KeyValuePair<string, string>(Translator.GetString("Shift date"), ""));
                lines.Add(new KeyValuePair<string, string>(Translator.GetString("Shift No"), CurrentShift.Id.ToString()));
            }
            // The grand total accumulates every row's price, independent of group boundaries.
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
            string subcategory = "";
            // These are the per-group accumulators for money and quantity. nGroups records how
            // many subcategory headings have been written.
            double accTotal = 0;
            double accCount = 0;
            int nGroups = 0;
            // The grouping assumes rows are ordered so that the same subcategory is contiguous. A
            // subcategory seen again later gets a fresh heading and subtotal.
            foreach (var row in r.Result)
            {
                string count = "";
                string record = "";
                string money = "";
                string subcat = "";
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
                            // A missing product code falls back to StringTable.GetString328.
                            record = string.IsNullOrEmpty((string)val) ? StringTable.GetString328() : (string)val;
                            break;
                        case DataField.ProductPrice:
                        case DataField.OrderLinePrice:
                            curr = Convert.ToDouble(val);
                            // The price counts once per row as delivered, with no multiplication
                            // by quantity.
                            total += curr;
                            money = Currency.ToString(curr);
                            break;
                        case DataField.SubcategoryName:
                            // A blank subcategory is shown as the translated "Unspecified", which
                            // merges null and empty values into one group.
                            subcat = string.IsNullOrEmpty((string)val) ? Translator.GetString("Unspecified") : (string)val;
                            break;
                    }
                }

                // Example: rows X(qty 1, 4), Y(qty 3, 9) write a separator, "X" and one item line,
                // then "1u. Total" 4, a separator, "Y" and one item line.
                if (!subcategory.Equals(subcat))
                {
                    // nGroups++ is compared before incrementing, so no subtotal precedes the first
                    // heading.
                    if (nGroups++ > 0)
                    {
                        lines.Add(new KeyValuePair<string, string>(Quantity.ToString(accCount) + "u. " + Translator.GetString("Total"), Currency.ToString(accTotal)));
                        accTotal = 0;
                        accCount = 0;
                    }

                    lines.Add(new KeyValuePair<string, string>(StringTable.GetString96(), StringTable.GetString96()));
                    lines.Add(new KeyValuePair<string, string>("", subcat));
                    subcategory = subcat;
                }
                // The wrapper writes the count, money and code for this row.
                ReceiptLineWrapper.AddWrappedLine(lines, count, money, record);
                accTotal += curr;
                // The group quantity is rebuilt by parsing the formatted count string.
                accCount += Convert.ToDouble(count);
            }

            // Última categoría
            lines.Add(new KeyValuePair<string, string>(Quantity.ToString(accCount) + "u. " + Translator.GetString("Total"), Currency.ToString(accTotal)));
            // The final subtotal and separator are written even for an empty result, giving "0u.
            // Total" with zero money.
            lines.Add(new KeyValuePair<string, string>(StringTable.GetString96(), StringTable.GetString96()));

            // Total
            if (total > 0)
            {
                // A grand total line is written only when the summed prices exceed zero.
                lines.Add(new KeyValuePair<string, string>(Translator.GetString("Total"), Currency.ToString(total, PriceType.Total)));
            }

            return lines.ToArray();
        }
    }
}
