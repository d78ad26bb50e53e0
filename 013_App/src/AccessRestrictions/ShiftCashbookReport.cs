/*
 * Produces the shift cashbook receipt as an ordered array of label/value string pairs, and is
 * plugged in as a ReceiptReport extension. ExecuteReport and GetReportFields supply no data;
 * GetReportLines does the work for CurrentShift. It loads the shift details, sums them into income
 * and expense totals and derives the cash in. It then adds sales grouped by entity or payment
 * method and further shift totals from the data access provider. Finally it lists each expense and
 * income detail and ends with cash in, withdrawal, final amount and their difference.
 */
using System;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Reporting;
using Warehouse.Data;
using ValtaTro.Addins;
using System.Collections.Generic;
using Warehouse.Data.Model;
using App.Resources;

namespace AccessRestrictions
{
    [Extension("/Warehouse/Business/ReceiptReport")]
    public class ShiftCashbookReport : ReceiptReport
    {
        /// <summary>
        /// Operators may manage this report only when the logged user's level is above
        /// UserLevel.Operator.
        /// </summary>
        public override bool AllowOperatorsManage()
        {
            return BusinessDomain.LoggedUser.UserLevel > UserLevel.Operator;
        }

        public override string Title
        {
            get { return Translator.GetString(StringTable.GetString340()); }
        }

        /// <summary>
        /// Date filters map to DataField.Now, except the shift date-time filter, which uses
        /// DateTimeModified; the user filter uses the cashier operator id.
        /// </summary>
        public override DataFilterLabel DateLabel { get { return DataFilterLabel.Date; } }

        public override DataField DateField { get { return DataField.Now; } }

        public override DataField ShiftDateField { get { return DataField.Now; } }

        public override DataField ShiftDateTimeField { get { return DataField.DateTimeModified; } }

        public override DataFilterLabel UserLabel { get { return DataFilterLabel.CashierOperatorName; } }

        public override DataField UserField { get { return DataField.CashierOperatorId; } }

        /// <summary>
        /// No query result is produced here; the receipt content comes from GetReportLines.
        /// </summary>
        protected override DataQueryResult ExecuteReport()
        {
            return null;
        }

        protected override IList<DataField> GetReportFields()
        {
            return new List<DataField>();
        }

        /// <summary>
        /// Builds the rows in print order, reading CurrentShift, the global and profile shift
        /// settings, and the data access provider.
        /// </summary>
        public override KeyValuePair<string, string>[] GetReportLines()
        {
            // Without a current shift, the receipt is an empty array.
            if (CurrentShift == null)
            {
                return new List<KeyValuePair<string, string>>().ToArray();
            }

            var DateOpen = DateTime.MaxValue;
            var DateClose = DateTime.MaxValue;
            LazyListModel<ShiftDetail> details = null;

            DateOpen = CurrentShift.DateTimeOpen;
            DateClose = CurrentShift.DateTimeClose;
            // The flag passed to LoadDetailsShift is true when the shift is closed or the
            // ShiftShowPendingQuantity restriction check reports denied.
            var showPendingShift = (CurrentShift.IsClosed || RestrictionChecks.IsRestrictionDenied(RestrictionChecks.ShiftShowPendingQuantity));
            var ignoredItems = new List<long>();
            // A positive tips cashbook type is excluded from the loaded details. Tips are then
            // reported separately below, using the same type id.
            if (ShiftSettingsGlobalDB.CurrentProfile(false).TipsCashbookType > 0) { ignoredItems.Add(ShiftSettingsGlobalDB.CurrentProfile(false).TipsCashbookType); }
            details = BusinessDomain.DataAccessProvider.LoadDetailsShift<ShiftDetail>(CurrentShift.Id, CurrentShift.LocationId, ignoredItems, showPendingShift);

            var lines = new List<KeyValuePair<string, string>>();

            // With a tax number, the header shows the company's name, address, phone and tax
            // number. Otherwise it shows a title row and the shift id.
            if (!string.IsNullOrWhiteSpace(BusinessDomain.CurrentCompany.TaxNumber))
            {
                lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString341()), BusinessDomain.CurrentCompany.Name));
                lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString195()), BusinessDomain.CurrentCompany.Address));
                lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString342()), BusinessDomain.CurrentCompany.Telephone));
                lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString343()), BusinessDomain.CurrentCompany.TaxNumber));
            }
            else if (CurrentShift != null && string.IsNullOrWhiteSpace(BusinessDomain.CurrentCompany.TaxNumber))
            {
                lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString108()), StringTable.GetString80()));
                lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString314()), "" + CurrentShift.Id));
            }

            lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString92()), DateOpen.ToString(StringTable.GetString93())));
            lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString94()), DateClose.ToString(StringTable.GetString93())));
            lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString95()), Location.Cache.GetById(CurrentShift.LocationId).Name));
            // A row with GetString97 as both label and value recurs between each group of rows.
            lines.Add(new KeyValuePair<string, string>(StringTable.GetString97(), StringTable.GetString97()));
            lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString125()), Currency.ToString(CurrentShift.TotalOpen)));


            double TotalProfit = 0;
            double TotalProfitOut = 0;
            double TotalExpenseOut = 0;

            // Details of TypeId 8 set TotalProfit by assignment, so the last one wins. Other
            // details go to TotalProfitOut if Profit is positive, or else to TotalExpenseOut if
            // Expense is positive. A detail with both is counted only as profit.
            foreach (var det in details)
            {
                if (det.TypeId == 8)
                {
                    TotalProfit = det.Profit;
                }
                else if (det.Profit > 0)
                {
                    TotalProfitOut +=  det.Profit;
                }
                else if (det.Expense > 0)
                {
                    TotalExpenseOut += det.Expense;
                }
            }

            // With TransferWithdrawal set, the shift withdrawal is taken off the expenses, which
            // raises TotalCashIn by the same amount.
            if (ShiftSettingsProfileDB.CurrentProfile(false).TransferWithdrawal)
            {
                TotalExpenseOut -= CurrentShift.TotalWithdrawal;
            }

            // Labels are padded or trimmed to 20 characters so the amounts line up.
            lines.Add(new KeyValuePair<string, string>(Str.PadOrTrimRight(Translator.GetString(StringTable.GetString344()), 20, ' '), Currency.ToString(TotalProfit)));
            lines.Add(new KeyValuePair<string, string>(Str.PadOrTrimRight(Translator.GetString(StringTable.GetString345()), 20, ' '), Currency.ToString(TotalProfitOut)));
            lines.Add(new KeyValuePair<string, string>(Str.PadOrTrimRight(Translator.GetString(StringTable.GetString346()), 20, ' '), Currency.ToString(TotalExpenseOut)));

            // Example: opening 100, TotalProfit 500, other income 50, expenses 30 and final 100
            // give a cash in of 100 + 500 + 50 − 30 − 100 = 520.
            var TotalCashIn = CurrentShift.TotalOpen + TotalProfit + TotalProfitOut - TotalExpenseOut - CurrentShift.TotalFinal;
            lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString74()), Currency.ToString(TotalCashIn)));

            lines.Add(new KeyValuePair<string, string>(StringTable.GetString97(), StringTable.GetString97()));
            lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString347()), StringTable.GetString80()));
            double TotalReceipts = 0;


            // When EnablePaymentTypeToCashbook is set, sales are grouped by entity; otherwise they
            // are grouped by payment method. Either way, each item pairs a name with a total.
            var salesByList = new List<ObjectsContainer<string, double>>(); /*Key = EntityName or PaymentMethod; Value - TotalSales*/

            if (ShiftSettingsGlobalDB.CurrentProfile(false).EnablePaymentTypeToCashbook)
            {

                salesByList = BusinessDomain.DataAccessProvider.GetSalesByEntityShift(CurrentShift.Id);
            }
            else
            {
                salesByList = BusinessDomain.DataAccessProvider.GetSalesByPaymentsShift(CurrentShift.Id);
            }

            // Each group is printed and added to TotalReceipts.
            foreach (var item in salesByList)
            {
                lines.Add(new KeyValuePair<string, string>(Str.PadOrTrimRight(item.Value1, 20, ' '), Currency.ToString(item.Value2)));
                TotalReceipts += item.Value2;
            }

            // The total row appears only when the sum is at least 0.000001, so a zero or negative
            // sum prints no total.
            if (TotalReceipts >= 0.000001)
                lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString22()), Currency.ToString(TotalReceipts)));

            var totalSales_NoVendite = BusinessDomain.DataAccessProvider.GetChargedWithoutSaleTotalShift(CurrentShift.Id);
            // The same threshold hides this row when the charged-without-sale amount is zero or
            // negative.
            if (totalSales_NoVendite >= 0.000001)
                lines.Add(new KeyValuePair<string, string>(Str.PadOrTrimRight(Translator.GetString(StringTable.GetString348()), 20, ' '), Currency.ToString(totalSales_NoVendite)));

            lines.Add(new KeyValuePair<string, string>(StringTable.GetString97(), StringTable.GetString97()));


            var totalDebos = BusinessDomain.DataAccessProvider.GetDebtsTotalShift(CurrentShift.Id);
            lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString349()), Currency.ToString(totalDebos)));


            var totalServices = BusinessDomain.DataAccessProvider.GetServiceDefaultGoodShift(CurrentShift.Id);
            lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString350()), Currency.ToString(totalServices)));

            var totalDiscounts = BusinessDomain.DataAccessProvider.GetDiscountTotalShift(CurrentShift.Id);
            lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString351()), Currency.ToString(totalDiscounts)));
            var totalReturns = BusinessDomain.DataAccessProvider.GetReturnsTotalShift(CurrentShift.Id);
            lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString352()) + StringTable.GetString228(), Currency.ToString(totalReturns)));

            var totalTips = 0.0;
            // When tips are disabled, totalTips stays 0, so it takes nothing off the net figure
            // below.
            if (ShiftSettingsGlobalDB.CurrentProfile(false).IsTipsEnable)
            {
                totalTips = BusinessDomain.DataAccessProvider.GetTipsTotalShift(CurrentShift.Id, ShiftSettingsGlobalDB.CurrentProfile(false).TipsCashbookType);
                lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString353()), Currency.ToString(totalTips)));
            }
            if (ShiftSettingsProfileDB.CurrentProfile(false).ShowTotalClear)
            {
                // The net figure is TotalProfit minus services and tips; for example, 500 − 40 −
                // 10 = 450.
                lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString354()), Currency.ToString(TotalProfit - totalServices - totalTips)));
            }

            lines.Add(new KeyValuePair<string, string>(StringTable.GetString97(), StringTable.GetString97()));
            //Movimenti in USCITA
            lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString346()), StringTable.GetString80()));
            // Lists each detail with a positive Expense, whatever its Profit or TypeId.
            foreach (var det in details)
            {
                if (det.Expense > 0)
                {
                    lines.Add(new KeyValuePair<string, string>(Str.PadOrTrimRight(det.Description, 20, ' '), Currency.ToString(det.Expense)));
                }
            }

            lines.Add(new KeyValuePair<string, string>(StringTable.GetString97(), StringTable.GetString97()));
            lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString355()), StringTable.GetString80()));
            // The condition matches the one used for TotalProfitOut, so these rows add up to that
            // total.
            foreach (var det in details)
            {
                if (det.Profit > 0 && det.TypeId != 8)
                {
                    lines.Add(new KeyValuePair<string, string>(Str.PadOrTrimRight(det.Description, 20, ' '), Currency.ToString(det.Profit)));
                }
            }

            lines.Add(new KeyValuePair<string, string>(StringTable.GetString97(), StringTable.GetString97()));
            lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString74()), Currency.ToString(TotalCashIn)));
            lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString76()), Currency.ToString(CurrentShift.TotalWithdrawal)));
            lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString75()), Currency.ToString(CurrentShift.TotalFinal)));

            // The difference is printed only when there is a withdrawal. For example, a cash in of
            // 520 with withdrawal 500 prints 20 under the first label. A withdrawal of 530 prints
            // 10 under the second label, which also takes a difference of zero.
            if (CurrentShift.TotalWithdrawal > 0)
            {
                var diff = TotalCashIn - CurrentShift.TotalWithdrawal;
                if (diff > 0)
                {
                    lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString81()) + StringTable.GetString228(), Currency.ToString(diff)));
                }
                else
                {
                    lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString82()) + StringTable.GetString228(), Currency.ToString(Math.Abs(diff))));
                }

            }

            return lines.ToArray();
        }
    }
}
