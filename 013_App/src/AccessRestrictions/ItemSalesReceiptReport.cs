/*
 * Lists sold items as receipt-style lines, starting a new heading each time the product name
 * changes. Each row prints its quantity and its product code, starred when the image flag is
 * nonzero. ExecuteReport narrows the base query to CurrentShift when one exists and reads rows
 * through ReportSalesByItemsReceipt. GetReportLines resolves column positions for the listed
 * fields, then walks the rows in order. Prices and VAT are requested but not read, so the output
 * has no money columns, subtotals or totals.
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
    /// The class is registered under the /Warehouse/Business/ReceiptReport extension path.
    /// </summary>
    [ValtaTro.Addins.Extension("/Warehouse/Business/ReceiptReport")]
    public class ItemSalesReceiptReport : ReceiptReport
    {
        /// <summary>
        /// Users with UserLevel 0 or lower are refused management of this report.
        /// </summary>
        public override bool AllowOperatorsManage()
        {
            return BusinessDomain.LoggedUser.UserLevel > 0;
        }

        public override string Title
        {
            get { return Translator.GetString("Report with details"); }
        }

        /// <summary>
        /// The filter overrides make the base report filter dates by TicketOpenDate, shift dates by
        /// ShiftIncome and users by UserId.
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
            return QueryItemReceiptsForShift(GetDataQuery());
        }

        protected DataQueryResult QueryItemReceiptsForShift(DataQuery d)
        {
            // If a shift is active, an Equal filter on Shift with CurrentShift.Id is appended to
            // the query. Existing report filters are kept.
            if (CurrentShift != null)
            {
                DataFilter filter = new DataFilter(DataFilterLogic.Equal, DataField.Shift) { IsValid = true, Values = new object[] { CurrentShift.Id }, ShowColumns = true };
                d.Filters.Add(filter);
            }
            return BusinessDomain.DataAccessProvider.ReportSalesByItemsReceipt(d);
        }

        /// <summary>
        /// ProductPrice and OrderLineVATSum are looked up among the columns, but the switch below
        /// has no case for them.
        /// </summary>
        protected override IList<DataField> GetReportFields()
        {
            return new List<DataField>()
            {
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

            // The shift header is added only with a current shift and a blank company tax number.
            if (CurrentShift != null && string.IsNullOrWhiteSpace(BusinessDomain.CurrentCompany.TaxNumber))
            {
                lines.Add(new KeyValuePair<string, string>(Translator.GetString("Shift date"), ""));
                lines.Add(new KeyValuePair<string, string>(Translator.GetString("Shift No"), CurrentShift.Id.ToString()));
            }

            // Each wanted field maps to its first matching column. A missing ProductCode leaves
            // record empty, and a missing quantity column leaves count empty.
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

            // category holds the last product name written as a heading. Starting from the empty
            // string makes the first row always write a heading.
            string category = "";
            // Rows sharing a product name must be consecutive, or that name is headed again.
            foreach (var row in r.Result)
            {
                string count = "";
                string record = "";
                string cat = "";
                bool imageChanged = false;

                foreach (var k in mapping)
                {
                    object val = row[k.Value];
                    switch (k.Key)
                    {
                        case DataField.ProductQuantity:
                            count = Quantity.ToString(Convert.ToDouble(val));
                            break;
                        case DataField.ProductCode:
                            // An empty product code falls back to StringTable.GetString328.
                            record = string.IsNullOrEmpty((string)val) ? StringTable.GetString328() : (string)val;
                            break;
                        case DataField.ProductImage:
                            // Any nonzero ProductImage value marks the row for the "*" prefix.
                            imageChanged = Convert.ToInt32(val) != 0;
                            break;
                        case DataField.ProductName:
                            // The heading text is the product name, or StringTable.GetString328
                            // when the name is empty.
                            cat = string.IsNullOrEmpty((string)val) ? StringTable.GetString328() : (string)val;
                            break;
                    }
                }

                // A changed name writes a GetString96 pair followed by the name. No subtotal is
                // written between groups.
                if (!category.Equals(cat))
                {
                    lines.Add(new KeyValuePair<string, string>(StringTable.GetString96(), StringTable.GetString96()));
                    lines.Add(new KeyValuePair<string, string>("", cat));
                    category = cat;
                }
                // The money column is passed as empty, so the wrapper prints only the count and
                // the code. For example, a flagged row with code "AB1" appears as "*AB1".
                ReceiptLineWrapper.AddWrappedLine(lines, count, string.Empty, (imageChanged ? "*" : string.Empty) + record);
            }

            return lines.ToArray();
        }
    }
}
