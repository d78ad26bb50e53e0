/*
 * Generates receipt-style lines of sold items for a shift or date range, grouped under each
 * product name heading. Every row prints a code-and-quantity line, a product-code-and-price line
 * and a separator line. After the loop it adds the last subtotal, net and VAT lines when VAT was
 * recorded, and a grand total. ExecuteReport feeds the base query through
 * QueryItemReceiptDetailsForShift, which adds a shift filter when CurrentShift is set and reads
 * rows through ReportSalesByItemsReceipt. GetReportLines maps the listed fields to result columns
 * before walking the rows.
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
    /// The attribute places this report at the /Warehouse/Business/ReceiptReport extension path.
    /// </summary>
    [ValtaTro.Addins.Extension("/Warehouse/Business/ReceiptReport")]
    public class ItemSalesReceiptDetailReport : ReceiptReport
    {
        /// <summary>
        /// Only users with UserLevel greater than 0 get true.
        /// </summary>
        public override bool AllowOperatorsManage()
        {
            return BusinessDomain.LoggedUser.UserLevel > 0;
        }

        public override string Title
        {
            get { return Translator.GetString("Sales report by product"); }
        }

        /// <summary>
        /// These overrides configure the base report's filters: dates use TicketOpenDate, shifts
        /// use ShiftIncome and users use UserId.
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
            return QueryItemReceiptDetailsForShift(GetDataQuery());
        }

        protected DataQueryResult QueryItemReceiptDetailsForShift(DataQuery d)
        {
            // With a current shift, an Equal filter on Shift with CurrentShift.Id is appended to
            // d. Unlike the catalog reports, the report's own Filters are left untouched.
            if (CurrentShift != null)
            {
                DataFilter filter = new DataFilter(DataFilterLogic.Equal, DataField.Shift) { IsValid = true, Values = new object[] { CurrentShift.Id }, ShowColumns = true };
                d.Filters.Add(filter);
            }
            return BusinessDomain.DataAccessProvider.ReportSalesByItemsReceipt(d);
        }

        /// <summary>
        /// ProductBarcode1 fills the first column of each item line, and ProductName is used as the
        /// grouping key below.
        /// </summary>
        protected override IList<DataField> GetReportFields()
        {
            return new List<DataField>()
            {
                DataField.ProductBarcode1,
                DataField.ProductCode,
                DataField.ProductQuantity,
                DataField.ProductPrice,
                DataField.ProductName,
                DataField.OrderLineVATSum,
                DataField.ProductImage
            };
        }

        public override KeyValuePair<string, string>[] GetReportLines()
        {
            DataQueryResult r = ExecuteReport();
            IList<DataField> fields = GetReportFields();
            var lines = new List<KeyValuePair<string, string>>();

            // Shift lines head the report only when a shift is set and the company tax number is
            // null or whitespace.
            if (CurrentShift != null && string.IsNullOrWhiteSpace(BusinessDomain.CurrentCompany.TaxNumber))
            {
                lines.Add(new KeyValuePair<string, string>(Translator.GetString("Shift date"), ""));
                lines.Add(new KeyValuePair<string, string>(Translator.GetString("Shift No"), CurrentShift.Id.ToString()));
            }
            // total gathers all row prices for the net and grand total lines.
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

            string category = "";
            // accTotal and accCount track the current group. vatTotal sums OrderLineVATSum over
            // all rows.
            double accTotal = 0;
            double accCount = 0;
            double vatTotal = 0;
            int nGroups = 0;
            // Groups follow the row order, so rows for one product name must be adjacent to get a
            // single heading.
            foreach (var row in r.Result)
            {
                string count = "";
                string record = "";
                string code = "";
                bool imageChanged = false;
                string money = "";
                string cat = "";
                double curr = 0;
                double vat = 0;

                foreach (var k in mapping)
                {
                    object val = row[k.Value];
                    switch (k.Key)
                    {
                        case DataField.ProductBarcode1:
                            // An empty barcode is replaced by StringTable.GetString328.
                            code = string.IsNullOrEmpty((string)val) ? StringTable.GetString328() : (string)val;
                            break;
                        case DataField.ProductPrice:
                        case DataField.OrderLinePrice:
                            curr = Convert.ToDouble(val);
                            // The row price is added as delivered, not scaled by quantity.
                            total += curr;
                            money = Currency.ToString(curr);
                            break;
                        case DataField.OrderLineVATSum:
                            vat = Convert.ToDouble(val);
                            vatTotal += vat;
                            break;
                        case DataField.ProductQuantity:
                            count = Quantity.ToString(Convert.ToDouble(val));
                            break;
                        case DataField.ProductCode:
                            record = string.IsNullOrEmpty((string)val) ? StringTable.GetString328() : (string)val;
                            break;
                        case DataField.ProductImage:
                            // Any nonzero value in the ProductImage column sets the flag that
                            // later prefixes the record.
                            imageChanged = Convert.ToInt32(val) != 0;
                            break;
                        case DataField.ProductName:
                            // The grouping key is the product name, and an empty name falls back
                            // to StringTable.GetString328.
                            cat = string.IsNullOrEmpty((string)val) ? StringTable.GetString328() : (string)val;
                            break;
                    }
                }

                // Example: names P, P, Q give one heading for P with two item blocks, then P's
                // subtotal, a separator and the heading for Q.
                if (!category.Equals(cat))
                {
                    // The post-increment means the first heading is not preceded by a subtotal.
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
                // The product code is cut to its first 15 characters.
                if (record.Length > 15)
                {
                    record = record.Substring(0, 15);
                }
                // The prefix is added after the cut, so it is never trimmed away.
                if (imageChanged)
                {
                    record = StringTable.GetString338() + record;
                }
                // Each row yields three lines: barcode with quantity, code with price, then a
                // GetString339 pair.
                lines.Add(new KeyValuePair<string, string>(code, count));
                lines.Add(new KeyValuePair<string, string>(record, money));
                lines.Add(new KeyValuePair<string, string>(StringTable.GetString339(), StringTable.GetString339()));
                accTotal += curr;
                // The group quantity is the parsed sum of the formatted counts.
                accCount += Convert.ToDouble(count);
            }

            // The last group is closed here. With no rows this still writes "0u. Total" with zero
            // money.
            lines.Add(new KeyValuePair<string, string>(Quantity.ToString(accCount) + "u. " + Translator.GetString("Total"), Currency.ToString(accTotal)));
            lines.Add(new KeyValuePair<string, string>(StringTable.GetString96(), StringTable.GetString96()));

            // Example: total 120 with vatTotal 20 shows 100 under the GetString331 label and 20
            // under the GetString332 label. Both lines are omitted when no positive VAT was
            // summed.
            if (vatTotal > 0)
            {
                lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString331()), Currency.ToString(total - vatTotal, PriceType.Total)));
                lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString332()), Currency.ToString(vatTotal, PriceType.Total)));
            }

            // Total
            if (total > 0)
            {
                lines.Add(new KeyValuePair<string, string>(Translator.GetString("Total"), Currency.ToString(total, PriceType.Total)));
            }

            return lines.ToArray();
        }
    }
}
