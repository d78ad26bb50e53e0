/*
 * Holds a filter that returns to preset values when cleared, a priced sale line, and static
 * billing helpers for gym partners. GymBilling passes debt, due-amount and price queries to
 * GymAccounts. RecordSale turns SaleLines into a Sale, runs price rules before saving, and
 * finalizes through CheckInFlows, running the after-save rules from the commit callback.
 * SettlePartnerDue covers a partner's due amount from existing positive advances, oldest first,
 * and then a new payment for the rest. The advance draws and the new payment distribution share
 * one database transaction, and printing and the cash drawer follow only after it.
 */
using System;
using App.Strings;

namespace App.Gym
{
    public class DefaultedFilter : Warehouse.Business.Reporting.FilterCompare
    {
        private readonly Warehouse.Data.DataFilterLogic defaultLogic;
        private readonly string defaultText;
        /// <summary>
        /// The constructor writes the given logic and text both to the stored defaults and to the
        /// live FilterLogic and Text, so a new filter starts in its default state.
        /// </summary>
        public DefaultedFilter(bool isValidated, bool isActive, Warehouse.Business.DataFilterLabel label, Warehouse.Data.DataFilterLogic logic, string text, params Warehouse.Data.DbField[] fNames) : base(isValidated, isActive, label, fNames)
        {
            defaultLogic = logic;
            defaultText = text;
            FilterLogic = logic;
            Text = text;
        }
        public override void Clear()
        {
            // Base Clear runs first so that the defaults written next are not overwritten by
            // whatever the base class resets.
            base.Clear();
            FilterLogic = defaultLogic;
            Text = defaultText;
        }
    }
    public sealed class SaleLine
    {
        public Warehouse.Business.Entities.Item Item { get; set; }
        public double Quantity { get; set; }
        public double Price { get; set; }
        /// <summary>
        /// Total is computed on every read and not stored, so a quantity of 3 at a price of 12.5
        /// gives 37.5.
        /// </summary>
        public double Total { get { return Quantity * Price; } }
    }

    public static class GymBilling
    {
        public static double GetDebt(long partnerId)
        {
            return Warehouse.Business.Resv.GymAccounts.Debt(partnerId);
        }
        public static System.Collections.Generic.Dictionary<long, double> GetAllDebts()
        {
            return Warehouse.Business.Resv.GymAccounts.AllDebts();
        }
        public static double GetDueAmount(long partnerId)
        {
            return Warehouse.Business.Resv.GymAccounts.DueAmount(partnerId);
        }
        public static string FormatCurrency(double amount)
        {
            // A positive amount uses the format from GetString1. Zero or a negative amount uses
            // the format from GetString0 with the sign flipped, so -20 is shown as 20 in the
            // second format.
            return amount > 0 ? string.Format(Warehouse.Business.Translator.GetString(StringTable.GetString1(), (string)null), Warehouse.Business.Entities.Currency.ToString(amount)) : string.Format(Warehouse.Business.Translator.GetString(StringTable.GetString0(), (string)null), Warehouse.Business.Entities.Currency.ToString(-amount));
        }
        public static bool CanUseMemberAccount(Warehouse.Business.Resv.MemberStatus status)
        {
            SchedulingConfiguration config = SchedulingConfiguration.Current;
            // Needs a non-null status with a partner and AllowMemberAccount turned on. When
            // MemberAccountCurrentOnly is set, the status kind must also be Current.
            return status?.Partner != null && config.AllowMemberAccount && (!config.MemberAccountCurrentOnly || status.Kind == Warehouse.Business.Resv.MemberStatusKind.Current);
        }
        public static double GetPrice(Warehouse.Business.Entities.Item item, Warehouse.Business.Entities.Partner partner)
        {
            return Warehouse.Business.Resv.GymAccounts.PriceFor(item, partner);
        }

        /// <summary>
        /// Returns false for a null partner, null or empty lines, lines that produce no details, or
        /// a price-rule rejection. Otherwise it returns the result of FinalizeWithRetry.
        /// </summary>
        public static bool RecordSale(Warehouse.Business.Entities.Partner partner, System.Collections.Generic.IList<SaleLine> lines, string note, bool print)
        {
            if (partner == null || lines == null || lines.Count == 0)
                return false;

            // The sale takes its location and user from CheckInFlows, today's date, and the
            // current time as its timestamp.
            Warehouse.Business.Operations.Sale sale = new Warehouse.Business.Operations.Sale { LocationId = CheckInFlows.LocationId, PartnerId = partner.Id, UserId = CheckInFlows.UserId, LoggedUserId = CheckInFlows.UserId, Date = DateTime.Today, TimeStamp = DateTime.Now };
            if (!string.IsNullOrWhiteSpace(note))
                sale.Note = note.Trim();
            foreach (SaleLine rowX in lines)
            {
                // Lines with no item or a quantity of zero or less are skipped without notice. If
                // every line is skipped, the count check below returns false.
                if (rowX.Item == null || rowX.Quantity <= 0)
                    continue;
                Warehouse.Business.Operations.SaleDetail detail = sale.AddNewDetail();
                detail.Item = rowX.Item;
                detail.ItemId = rowX.Item.Id;
                detail.ItemName = rowX.Item.Name;
                detail.VatGroup = rowX.Item.GetVATGroup();
                detail.ItemGroupId = rowX.Item.GroupId;
                detail.Quantity = rowX.Quantity;
                detail.PriceOut = rowX.Price;
                // The sale price comes from the line, while the purchase price is the item's cost.
                // VAT and price are evaluated only after all the detail fields are set.
                detail.PriceIn = rowX.Item.Cost;
                detail.VATEvaluate();
                detail.PriceEvaluate();
            }
            if (sale.Details.Count == 0)
                return false;

            CheckInFlows.ApplySaleDetails(sale, partner);
            // The rules list is fetched once and used for both the before-save and after-save
            // steps.
            Warehouse.Data.Model.IManageableListModel<Warehouse.Business.Entities.PriceRule> rules = Warehouse.Business.Entities.PriceRule.GetAll();
            if (!Warehouse.Business.Entities.PriceRule.ApplyBeforeOperationSaved(sale, null, false, rules))
                return false;

            // Receivable mode is always set, and printing is added to it as a flag only on
            // request.
            Warehouse.Business.FinalizeAction action = Warehouse.Business.FinalizeAction.ReceivableMode;
            if (print)
                action = action | Warehouse.Business.FinalizeAction.Print;
            // The applied flag ensures the after-save price rules run no more than once, however
            // often OnSaleCommitted is invoked. FinalizeWithRetry is also given a callback that
            // reads this flag.
            bool applied = false;
            return CheckInFlows.FinalizeWithRetry(new Warehouse.Business.FinalizeOperationOptions { Sale = sale, Action = action, FinalPayments = null, OnSaleCommitted = delegate ()
            {
                if (applied)
                    return;
                applied = true;
                Warehouse.Business.Entities.PriceRule.ApplyAfterOperationSaved(sale, rules);
            } }, () => applied);
        }
        public static bool SettlePartnerDue(Warehouse.Business.Entities.Partner partner)
        {
            if (GymAccessRestrictions.IsDenied(StringTable.GetString2()))
                return false;
            if (partner == null)
                return false;
            double due = GetDueAmount(partner.Id);
            // A due of zero or less, or one that Number.IsZero treats as zero, shows an info
            // message and ends the method before any dialog or write.
            if (due <= 0 || Warehouse.Data.Number.IsZero(due))
            {
                Warehouse.Presentation.Dialogs.MessageError.ShowDialog(Warehouse.Business.Translator.GetString(StringTable.GetString3(), (string)null), Warehouse.Business.ErrorSeverity.Info);
                return false;
            }
            // Only advances with a positive sign and a non-zero positive quantity are kept. They
            // are sorted by date, so older advances are drawn first in ApplyAdvancesToDues.
            System.Collections.Generic.List<Warehouse.Business.Entities.Payment> advances = System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(System.Linq.Enumerable.Where(Warehouse.Business.Entities.Payment.GetAdvances(partner.Id), (Warehouse.Business.Entities.Payment ax) => ax.Sign > 0 && ax.Quantity > 0 && !Warehouse.Data.Number.IsZero(ax.Quantity)), (Warehouse.Business.Entities.Payment ax) => ax.Date));
            double pool = System.Linq.Enumerable.Sum(advances, (Warehouse.Business.Entities.Payment ax) => ax.Quantity);
            // received starts at the full due. If the user accepts, the pool is subtracted and the
            // result floored at zero: a due of 100 with a pool of 30 leaves 70, and a pool of 150
            // leaves 0. Cancelling empties advances so that none are applied.
            double received = due;
            if (pool > 0)
            {
                using (Warehouse.Presentation.Dialogs.MessageOkCancel dlg = new Warehouse.Presentation.Dialogs.MessageOkCancel(Warehouse.Business.Translator.GetString(StringTable.GetString4(), (string)null), string.Empty, string.Format(Warehouse.Business.Translator.GetString(StringTable.GetString5(), (string)null), partner.Name, Warehouse.Business.Entities.Currency.ToString(pool), Warehouse.Business.Entities.Currency.ToString(due)), StringTable.GetString6()))
                {
                    if (dlg.Run() == Gtk.ResponseType.Ok)
                        received = Math.Max(0, Warehouse.Business.Entities.Currency.Round(due - pool));
                    else
                        advances.Clear();
                }
            }
            Warehouse.Presentation.Dialogs.EditNewAdvancePayment editAdvance = null;
            try
            {
                if (received > 0 && !Warehouse.Data.Number.IsZero(received))
                {
                    // The new-payment dialog opens only when something is still owed, and it
                    // preselects the first payment type whose base type is Cash.
                    editAdvance = new Warehouse.Presentation.Dialogs.EditNewAdvancePayment(partner, System.Linq.Enumerable.FirstOrDefault(Warehouse.Business.Entities.PaymentType.GetAll(), (Warehouse.Business.Entities.PaymentType it) => it.BaseType == Warehouse.Data.BasePaymentType.Cash), true);
                    editAdvance.SetReceived(received);
                    // A cancelled dialog or one with no payments returns false before any database
                    // write. The finally block still disposes the dialog.
                    if (editAdvance.Run() != Gtk.ResponseType.Ok || editAdvance.Payments.Count == 0)
                        return false;
                }
                System.Collections.Generic.List<Warehouse.Business.Entities.Payment> drawn;
                // Applying advances and distributing the new payments run inside one transaction.
                // Complete is reached only if both steps finish without throwing.
                using (Warehouse.Data.DbTransaction tr = new Warehouse.Data.DbTransaction(Warehouse.Business.BusinessDomain.DataAccessProvider))
                {
                    if (advances.Count > 0)
                        ApplyAdvancesToDues(advances, partner.Id);
                    drawn = editAdvance != null ? Warehouse.Business.Entities.Payment.DistributeAdvances(editAdvance.Payments, partner.Id) : new System.Collections.Generic.List<Warehouse.Business.Entities.Payment>();
                    tr.Complete();
                }
                // Printing and opening the cash drawer happen after the transaction. The drawer
                // opens only if at least one entered payment is cash.
                if (editAdvance != null)
                {
                    if (drawn.Count > 0)
                        editAdvance.PrintPayments(drawn);
                    if (System.Linq.Enumerable.Any(editAdvance.Payments, (Warehouse.Business.Entities.Payment pay) => pay.Type.BaseType == Warehouse.Data.BasePaymentType.Cash))
                        Warehouse.Business.BusinessDomain.DeviceManager.OpenCashDrawer(null);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception from the dialogs, the transaction or printing is reported as an
                // error, and the method returns false.
                Warehouse.Presentation.Dialogs.MessageError.ShowDialog(Warehouse.Business.Translator.GetString(StringTable.GetString7(), (string)null), Warehouse.Business.ErrorSeverity.Error, ex);
                return false;
            }
            finally
            {
                if (editAdvance != null)
                    editAdvance.Dispose();
            }
        }
        private static void ApplyAdvancesToDues(System.Collections.Generic.List<Warehouse.Business.Entities.Payment> advances, long partnerId)
        {
            // Dues with a positive sign and quantity are sorted by EndDate, so the earliest-ending
            // dues are covered first. This one array is shared by all advances, so a later advance
            // sees the balances that earlier ones reduced.
            Warehouse.Business.Entities.Payment[] dues = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.OrderBy(System.Linq.Enumerable.Where(Warehouse.Business.Entities.Partner.GetDuePayments(partnerId), (Warehouse.Business.Entities.Payment d) => d.Sign > 0 && d.Quantity > 0), (Warehouse.Business.Entities.Payment d) => d.EndDate));
            foreach (Warehouse.Business.Entities.Payment advance in advances)
            {
                foreach (Warehouse.Business.Entities.Payment d in dues)
                {
                    // The loop stops once this advance is used up, and dues already covered by
                    // earlier advances are skipped.
                    if (Warehouse.Data.Number.IsZero(advance.Quantity))
                        break;
                    if (Warehouse.Data.Number.IsZero(d.Quantity))
                        continue;// Equal Zero

                    Warehouse.Business.Entities.Payment drawn = (Warehouse.Business.Entities.Payment)d.Clone();
                    // Each draw is a clone of the due with its Id, mode, amount, payment type
                    // (taken from the advance), user and date replaced. For example, an advance of
                    // 50 against dues of 30 and 40 draws 30 and then 20.
                    drawn.Id = -1;
                    drawn.Mode = Warehouse.Business.Entities.PaymentMode.Receive;
                    drawn.Quantity = Math.Min(advance.Quantity, d.Quantity);
                    drawn.TypeId = advance.TypeId;
                    drawn.UserId = CheckInFlows.UserId;
                    drawn.Date = Warehouse.Business.BusinessDomain.Today;
                    drawn.CommitChanges(false);
                    // Both balances are reduced by the drawn amount. In the example the advance
                    // drops to 0 and the second due to 20.
                    advance.Quantity -= drawn.Quantity;
                    d.Quantity -= drawn.Quantity;
                }
                // The advance is saved with whatever balance remains after it has been matched
                // against every due.
                advance.CommitChanges(false);
            }
        }
    }
}
