/*
 * Runs the payment and finishing stage of the retail sale page, and keeps the action buttons,
 * detail label, partner and date in step with the sale being edited. TryFinalizeSale is the entry
 * point: it checks the details, resets the date, confirms price rules, may add a service charge,
 * and asks about printing a copy. ProcessPaymentAndFinalize then shows the total, runs the payment
 * dialog, builds FinalizeOperationOptions and hands them to the device manager, retrying on
 * hardware errors. Afterwards the page prints the receipt, may open an invoice and reloads an
 * empty sale. The shared fields editMode, saleOperation, canUseLocationIdWarning and
 * pendingCompletionAcknowledged steer these steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;

using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Data;
using Warehouse.Data.DataBinding;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Data.Model;
using Warehouse.AxisWidgets;
using Warehouse.Component;
using Warehouse.Component.ListView;
using Warehouse.Business.Documenting;
using Warehouse.Business.Devices;
using App.Text;

namespace Retail.Sales
{
    public partial class RetailSalePage : PageBase
    {
        /// <summary>
        /// Sets which buttons are enabled from access rights and, outside edit mode, from whether
        /// the sale has any billable lines. In edit mode only finishing and draft saving are gated,
        /// by rights alone, and the drop-down entries tagged with a BasePaymentType take their
        /// state from the expression below.
        /// </summary>
        void RefreshActionButtons()
        {
            if (editMode)
            {
                btnFinishOperation.Enabled = AccessRights.HasAccess(AccessRights.SalesTouchFinishOperation);
                btnSaveDraft.Enabled = AccessRights.HasAccess(AccessRights.SaveDraft);

                if (btnFinishOperation.DropDownMenu != null)
                    foreach (Gtk.Widget child in btnFinishOperation.DropDownMenu.Children)
                    {
                        var menuItem = child as Gtk.MenuItem;
                        var axisButton = menuItem.Child as Warehouse.AxisWidgets.AxisButton;
                        if (axisButton != null && axisButton.CustomData != null && axisButton.CustomData.GetType() == typeof(BasePaymentType))
                        {
                            var enabled = ((BasePaymentType)axisButton.CustomData != BasePaymentType.Ticket || !((BasePaymentType)axisButton.CustomData == BasePaymentType._notPayed));
                            menuItem.Sensitive = axisButton.Enabled = enabled;
                        }
                    }
            }
            else
            {
                // A line counts as billable when its TaxFreeID is empty, so a sale made only of
                // tax-free lines leaves operationReady false and disables the finish, clear and
                // draft buttons.
                bool operationReady = saleOperation.Details.Count(d => string.IsNullOrEmpty(d.TaxFreeID)) > 0;

                // The value is computed before this check, but nothing is enabled or disabled when
                // the draft button has not been built.
                if (btnSaveDraft == null)
                {
                    return;
                }

                btnTaxVAT.Enabled = operationReady && AccessRights.HasAccess(AccessRights.ChangeVATExempt);
                btnFinishOperation.Enabled = operationReady && AccessRights.HasAccess(AccessRights.SalesTouchFinishOperation);
                btnClearRow.Enabled = operationReady;
                btnClearAllRows.Enabled = operationReady;
                if (clearAllRowsItem != null)
                {
                    clearAllRowsItem.Sensitive = operationReady;
                }
                btnSaveDraft.Enabled = operationReady && AccessRights.HasAccess(AccessRights.SaveDraft);
                if (btnTransferOrder != null)
                {
                    btnTransferOrder.Enabled = operationReady && AccessRights.HasAccess(AccessRights.TransferOrder);
                }

                if (btnFinishOperation.DropDownMenu != null)
                    foreach (Gtk.Widget child in btnFinishOperation.DropDownMenu.Children)
                    {
                        var menuItem = child as Gtk.MenuItem;
                        var axisButton = menuItem.Child as Warehouse.AxisWidgets.AxisButton;
                        // Drop-down entries whose button carries no CustomData are left untouched;
                        // entries without an AxisButton pass this test but are skipped by the null
                        // checks below.
                        if (axisButton == null || axisButton.CustomData != null)
                        {
                            // Ticket and _notPayed entries stay enabled even on an empty sale. The
                            // continue keeps the general rule below from overriding them.
                            if (axisButton != null && axisButton.CustomData.GetType() == typeof(BasePaymentType))
                                if ((BasePaymentType)axisButton.CustomData == BasePaymentType.Ticket || (BasePaymentType)axisButton.CustomData == BasePaymentType._notPayed)
                                {
                                    menuItem.Sensitive = axisButton.Enabled = true;
                                    continue;
                                }
                            // Any other tagged entry follows the finish button: there must be a
                            // billable line and the finish right.
                            if (axisButton!=null)
                            {
                                var enabled = operationReady && AccessRights.HasAccess(AccessRights.SalesTouchFinishOperation);
                                menuItem.Sensitive = axisButton.Enabled = enabled;
                            }
                        }
                    }
            }
        }

        /// <summary>
        /// Shows the focused grid line in the summary label, loads its note into the note box and
        /// sends it to the customer display. A negative row means nothing is focused, and the
        /// method leaves the label as it is.
        /// </summary>
        void ShowFocusedDetail()
        {
            int index = retailGrid.FocusedCell.Row;
            if (index < 0)
            {
                return;
            }
            // The same row index is used for Details and DetailsBase, so the two lists must stay
            // aligned with the grid rows.
            SaleDetail detail = saleOperation.Details[index];
            HardwareErrorResponse hardwareResponse = new HardwareErrorResponse();
            if (!string.IsNullOrEmpty(detail.ItemName))
            {
                // The label holds unit item name, quantity, measure unit and unit price with VAT.
                // After the pipe comes the line total, formatted with the sale's TotalsPriceType.
                lblDetailSummary.SetText(
                    string.Format("{0} {1} {2} {3}|{4}",
                    detail.UnitItemName,
                    detail.UnitQuantity,
                    detail.UnitMUnitName,
                    Currency.ToString(detail.UnitPriceOutPlusVAT),
                    Currency.ToString(detail.TotalPlusVAT, saleOperation.TotalsPriceType)));
                txtNote.Buffer.Clear();
                txtNote.Buffer.Text = saleOperation.DetailsBase[index].Note;

                // Retry loop for the customer display. HandleHardwareError decides whether to try
                // again; if it says no, the loop ends and the error is not passed on, so a failing
                // display never blocks the page.
                do
                {
                    hardwareResponse.Retry = false;

                    try
                    {
                        BusinessDomain.DeviceManager.DisplaySaleDetail(saleOperation, detail);
                    }
                    catch (HardwareErrorException ex)
                    {
                        hardwareResponse = BusinessDomain.DeviceManager.HandleHardwareError(ex);
                        if (!hardwareResponse.Retry)
                        {
                            break;
                        }
                    }
                }
                while (hardwareResponse.Retry);
            }
            else if (saleOperation.Details.Count <= 1)
            {
                lblDetailSummary.SetText(string.Empty);
            }
            // The style is applied to whatever text the label now holds, so it runs on every path
            // that reaches here.
            lblDetailSummary.Markup = lblDetailSummary.Text.SetStyle(PangoStyle.TextSize.Large);
        }

        /// <summary>
        /// Writes location, user and partner name into the summary label, adding the partner
        /// address when one is found.
        /// </summary>
        void RefreshOperationSummary()
        {
            lblOperationSummary.Xalign = 0;
            lblOperationSummary.Yalign = 0.5f;

            string partnerAddress = string.Empty;
            // Any failure while looking up the partner in the cache is ignored, and the shorter
            // three-field text is shown.
            try { partnerAddress = Partner.Cache.GetById(saleOperation.PartnerId).Address; } catch { }
            if (string.IsNullOrWhiteSpace(partnerAddress))
                lblOperationSummary.Text = string.Format("{0} {1} {2}", saleOperation.Location, saleOperation.UserName, saleOperation.PartnerName);
            else lblOperationSummary.Text = string.Format("{0} {1} {2} {3}", saleOperation.Location, saleOperation.UserName, saleOperation.PartnerName, partnerAddress);

            lblOperationSummary.Markup = lblOperationSummary.Text.SetStyle(PangoStyle.TextSize.Large);
        }

        /// <summary>
        /// Changes the sale date only outside edit mode and only when it really differs, then
        /// reapplies date-based price rules. The callback runs each rule action at once, with no
        /// confirmation, and ignores the format text.
        /// </summary>
        void SetOperationDate(DateTime date)
        {
            bool dateChanged = saleOperation.Date != date;
            if (!editMode && dateChanged)
            {
                saleOperation.Date = date;
                PriceRule.ReapplyOnDateChanged(saleOperation, (format, act) => { if (act != null) act(); }, PriceRules);
            }
        }

        /// <summary>
        /// Moves the sale to another partner and reprices it. Both price groups are read before
        /// PartnerId is overwritten; reading the old group after the assignment would return the
        /// new partner's group, and UpdatePrices would see no change.
        /// </summary>
        void SetPartner(Partner partner)
        {
            var oldPartnerPriceGroup = Operation.GetPriceGroup(saleOperation.PartnerId, saleOperation.LocationId);
            var newPartnerPriceGroup = Operation.GetPriceGroup(partner.Id, saleOperation.LocationId);
            saleOperation.PartnerId = partner.Id;
            saleOperation.PartnerCode = partner.Code;
            saleOperation.PartnerName = partner.Name;
            saleOperation.PartnerName2 = partner.Name2;
            btnPartner.CustomData = partner;
            // Refresh Price with new partner
            saleOperation.UpdatePrices(oldPartnerPriceGroup, newPartnerPriceGroup);
            // Refresh rules with new partner
            PriceRule.ReapplyOnPartnerChanged(saleOperation, (format, act) => { if (act != null) act(); }, PriceRules);

            // Totals, the discount label and the summary all depend on the new partner's prices
            // and name, so they are refreshed after repricing and rule reapplication.
            RefreshTotals();
            UpdateDiscountLabel(double.MinValue);

            RefreshOperationSummary();
        }

        /// <summary>
        /// Detaching before the base call and attaching after it keeps exactly one OnBarcodeScanned
        /// subscription. Removing a handler that is not attached has no effect on a C# event.
        /// </summary>
        protected override void RebindBarcodeHandler(object sender, EventArgs e)
        {
            PresentationDomain.BarcodeRecognized -= this.OnBarcodeScanned;
            base.RebindBarcodeHandler(sender, e);
            PresentationDomain.BarcodeRecognized += this.OnBarcodeScanned;
        }

        /// <summary>
        /// Builds the booking confirmation, with Yes as the button stock. It is only created here;
        /// the caller runs and disposes it.
        /// </summary>
        Message CreateConfirmDialog()
        {
            return new MessageOkCancel(Translator.GetString("Book Sale?"), string.Empty, Translator.GetString("Book Sale"), Gtk.Stock.Yes);
        }

        /// <summary>
        /// Same OK/Cancel form as the booking confirmation, with a continue button, for leaving the
        /// operation.
        /// </summary>
        Message CreateCancelDialog()
        {
            return new MessageOkCancel(Translator.GetString("Finish operation"), string.Empty, Translator.GetString("Continue"), Gtk.Stock.Yes);
        }

        void ForceChangeReturned(Warehouse.Presentation.Dialogs.EditNewPayment editPayment)
        {
            //In this context the cashier must be decided to return the change in cash against what the client gave.
            editPayment.ChangeIsReturned = true;
            // After this the dialog's ChangeIsReturnedSensitive is false, so the stored setting is
            // updated later only if the dialog turns it back on.
            editPayment.ChangeIsReturnedSensitive = false;
        }

        /// <summary>
        /// Full finishing sequence. Each check that fails returns false and leaves the sale on the
        /// page. The date is set to today before price rules are confirmed, so date-based rules see
        /// the booking date.
        /// </summary>
        bool TryFinalizeSale(PaymentType pType)
        {
            if (!EvaluateSaleDetails(true)) return false;

            SetOperationDate(BusinessDomain.Today);

            if (!ConfirmPriceRules(true)) return false;

            // Clones the sale before any service charge is added, and passes the clone on to the
            // payment step.
            var opToSaveForPayment = (Sale)saleOperation.GetSale().Clone();

            if (!CanAddServiceCharge(true)) return false;

            // The print question is asked before payment, but its answer is used only after
            // payment succeeds.
            var reLoadedsaleOperation = AskToPrintDocument();

            if (!ProcessPaymentAndFinalize(pType, opToSaveForPayment))
                return false;

            // The finished sale is taken before LoadSale(null) is called, so the receipt and
            // invoice are built from the sale just booked.
            var sale = saleOperation.GetSale();
            if (reLoadedsaleOperation)
            { PrintSaleReceipt(sale); }

            CreateInvoiceAfterSale(sale);
            RaiseOperationSaved();
            LoadSale(null);
            RefreshTotals();
            return true;
        }

        /// <summary>
        /// Takes payment and commits the sale, with three hardware retry loops: show the total,
        /// take payment and finalize, then show the payment. Only the middle loop can fail the
        /// sale. Every failing exit in it except the price-rule check calls RollbackSave.
        /// </summary>
        bool ProcessPaymentAndFinalize(PaymentType pType, Sale opToSaveForPayment)
        {
            // This response object is reused by every loop. Each HandleHardwareError call replaces
            // it, so Retry, AskForPayment and RetryWithoutPrint on a later pass come from the
            // handler's answer.
            HardwareErrorResponse hardwareResponse = new HardwareErrorResponse();

            do
            {
                hardwareResponse.Retry = false;

                try
                {
                    BusinessDomain.DeviceManager.DisplayTotal(saleOperation.TotalPlusVAT);
                }
                catch (HardwareErrorException ex)
                {
                    hardwareResponse = BusinessDomain.DeviceManager.HandleHardwareError(ex);
                    if (!hardwareResponse.Retry)
                    {
                        break;
                    }
                }
            }
            while (hardwareResponse.Retry);

            double paid = 0, received = 0, change = 0;
            // Reset after the display loop so the first pass always opens the payment dialog and
            // keeps printing, whatever the display handler returned.
            hardwareResponse.AskForPayment = true;
            hardwareResponse.RetryWithoutPrint = false;
            FinalizeAction finalizeAction = 0;

            do
            {
                hardwareResponse.Retry = false;

                try
                {
                    // Both are declared inside the loop. A retry that skips the dialog runs with
                    // null final payments and a fresh PaymentSettings.
                    BindList<Payment> existingExternalPayments = null;
                    PaymentSettings paymentSettings = new PaymentSettings();

                    if (hardwareResponse.AskForPayment)
                    {
                        // Stock is always booked, and payment is saved only for a new sale.
                        finalizeAction = FinalizeAction.BookStock;
                        if (!editMode)
                        {
                            finalizeAction |= FinalizeAction.SavePayment;
                        }

                        using (var editPayment = new Warehouse.Presentation.Dialogs.EditNewPayment(saleOperation, pType, true))
                        {
                            ForceChangeReturned(editPayment);
                            // Cancelling the dialog rolls the save back and reports failure, so
                            // the page stays on the sale.
                            if ((ResponseType)editPayment.Run() != ResponseType.Ok)
                            {
                                RollbackSave(true);
                                return false;
                            }

                            if (editPayment.ChangeIsReturnedSensitive)
                            {
                                BusinessDomain.AppConfiguration.SaleChangeIsReturned = editPayment.ChangeIsReturned;
                            }

                            // When the change is kept as a tip, ChangeValue is recorded on the
                            // sale as ChangeIsTip.
                            if (editPayment.ChangeIsTip)
                            {
                                saleOperation.ChangeIsTip = editPayment.ChangeValue;
                            }

                            paid = editPayment.Total;
                            received = editPayment.TotalReceived;
                            existingExternalPayments = editPayment.OriginalPayments;
                            change = editPayment.ChangeValue;

                            //Always print cash receipt in case of the system is using an external CashReceiptPrinter
                            var cashReceiptPrinter = BusinessDomain.DeviceManager.CashReceiptPrinterDriver;
                            // The external printer counts as non-fiscal when it exists and reports
                            // no fiscal memory. In that case receipt flags are set even in edit
                            // mode.
                            bool noFiscalExternalCashReceiptPrinter = (cashReceiptPrinter != null && !cashReceiptPrinter.CheckHasFiscalMemory());
                            if (!editMode || noFiscalExternalCashReceiptPrinter)
                            {
                                // A receipt is printed when the cashier asks for one or the
                                // workflow does not allow a sale without a receipt. Underpayment
                                // picks a ticket, full payment a bill: with a total of 50 and 30
                                // received the flag is PrintTicket; with 50 received it is
                                // PrintBill.
                                if (editPayment.PrintCashReceipt || !BusinessDomain.WorkflowManager.AllowSaleWithoutReceipt)
                                {
                                    if (received < saleOperation.TotalPlusVAT)
                                    {
                                        finalizeAction |= FinalizeAction.PrintTicket;
                                    }
                                    else
                                    {
                                        finalizeAction |= FinalizeAction.PrintBill;
                                    }
                                }
                                if (editPayment.CollectSaleData)
                                {
                                    finalizeAction |= FinalizeAction.SendSaleData;
                                }
                            }
                            paymentSettings = editPayment.GetSettings();
                        }
                        // Cleared so a hardware retry reuses the flags already chosen instead of
                        // asking for payment again, unless the handler's response sets it again.
                        hardwareResponse.AskForPayment = false;
                    }

                    if ((finalizeAction & FinalizeAction.PrintBill) == FinalizeAction.PrintBill)
                    {
                        // A bill for a VAT-exempt sale needs an exempt VAT group to exist; without
                        // one the save is rolled back before anything is sent to the device.
                        if (saleOperation.IsVATExempt && VATGroup.GetExemptGroup() == null)
                        {
                            string message = string.Format(Translator.GetString("There is no vat group rule that allow {0} to do tax exemptions."), DataHelper.ProductName);
                            MessageError.ShowDialog(message);
                            RollbackSave(true);
                            return false;
                        }
                    }

                    // When payment-time price rules are not applied, the method returns false
                    // without RollbackSave, unlike the other failing exits.
                    if (!PriceRule.ApplyOnPaymentSet(saleOperation, PriceRules))
                    {
                        return false;
                    }

                    // The note box goes into the sale note only when no kitchen printers are
                    // configured.
                    if (BusinessDomain.DeviceManager.KitchenPrinters.Count == 0)
                    {
                        saleOperation.Note = txtNote.Buffer.Text;
                    }

                    //Ensure there is no wrong date (yesterday or something)
                    saleOperation.Date = BusinessDomain.Today;
                    // Date and time stamp are forced to the present just before finalizing,
                    // whatever they held before.
                    saleOperation.TimeStamp = BusinessDomain.Now;

                    // On a retry without printing, the bill, ticket and payment-saving flags are
                    // removed, so only stock booking and any sale-data sending remain.
                    var options = new FinalizeOperationOptions
                    {
                        Sale = saleOperation.GetSale(),
                        OnSaleCommitted = OnSaveCompleted,
                        Action = hardwareResponse.RetryWithoutPrint ? finalizeAction & ~(FinalizeAction.PrintBill | FinalizeAction.PrintTicket | FinalizeAction.SavePayment) : finalizeAction,
                        FinalPayments = existingExternalPayments,
                        OpenFiscalParameter = openFiscalParameter
                    };

                    // For this localization, lines whose item VAT group code matches the NailedIVA
                    // code are moved into a separate customer order sale. It is printed as a
                    // ticket, final payments are dropped, and those lines are removed from the
                    // main sale.
                    if (BusinessDomain.AppConfiguration.Localization == ArgentinaLocalization.StringId)
                    {
                        Sale customerOrder = new Sale();

                        int countCustomerItems = 0;
                        foreach (SaleDetail saleDetail in options.Sale.Details)
                        {
                            if (saleDetail.Item.GetVATGroup().Code == VATGroup.GetVATCode(FiscalPrinterTaxGroup.NailedIVA))
                            {
                                if (customerOrder == null)
                                {
                                    customerOrder = new Sale();
                                }
                                customerOrder.Details.Add(saleDetail);
                                countCustomerItems++;
                            }
                        }


                        // if any, add to the Customer Order Sale and remove it from Sale
                        if (customerOrder.Details.Count > 0)
                        {
                            options.CustomerOrderSale = customerOrder;
                            options.Action = options.Action | FinalizeAction.PrintTicket;
                            // and Print the Customer Order
                            options.FinalPayments = null;

                            foreach (SaleDetail saleDetail in customerOrder.Details)
                            {
                                options.Sale.Details.Remove(saleDetail);
                            }
                        }
                    }

                    // When every line was moved out, the main sale has nothing to bill or report,
                    // so those flags are cleared. One new empty detail is added so the sale still
                    // has a line.
                    if (options.Sale.Details.Count == 0)
                    {
                        options.Action = options.Action & ~FinalizeAction.SendSaleData;
                        options.Action = options.Action & ~FinalizeAction.PrintBill;
                        options.Sale.AddNewDetail();
                    }

                    // This setting adds a ticket on top of any bill.
                    if (BusinessDomain.AppConfiguration.PrintAlwaysCustomerReceipt)
                    {
                        options.Action = options.Action | FinalizeAction.PrintTicket;
                    }

                    // External payments are processed before finalizing and the after-save hook
                    // runs after it. A hardware error thrown by FinalizeOperation skips the hook
                    // and goes to the retry handling below.
                    paymentSettings.ProcessExternalPayments(saleOperation);
                    InitializeTimeStamps(options.Sale);
                    BusinessDomain.DeviceManager.FinalizeOperation(options);
                    paymentSettings.OnAfterOperationSaved(saleOperation);
                }
                catch (InsufficientItemAvailabilityException ex)
                {
                    // Stock shortage rolls back with RollbackSave(false), the only exit that
                    // passes false, and moves focus to the line of the short item.
                    string message = string.Format(Translator.GetString("Currently the required amounts are not available for {0}, try to change the location!"), ex.ItemName);
                    MessageError.ShowDialog(message, ErrorSeverity.Error, ex, MessageButtons.Ok);
                    RollbackSave(false);
                    this.FocusDetailByItemName(ex.ItemName);
                    return false;
                }
                catch (HardwareErrorException ex)
                {
                    hardwareResponse = BusinessDomain.DeviceManager.HandleHardwareError(ex);
                    if (!hardwareResponse.Retry)
                    {
                        RollbackSave(true);
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    MessageError.ShowDialog(Translator.GetString("Save operation has failed"), ErrorSeverity.ImportantErrorMessage, ex);
                    RollbackSave(true);
                    return false;
                }
            }
            while (hardwareResponse.Retry);

            // Payment display failures, like total display failures, end the loop without
            // affecting the result, because the sale is already committed at this point.
            do
            {
                hardwareResponse.Retry = false;

                try
                {
                    BusinessDomain.DeviceManager.DisplayPayment(paid, received);
                }
                catch (HardwareErrorException ex)
                {
                    hardwareResponse = BusinessDomain.DeviceManager.HandleHardwareError(ex);
                    if (!hardwareResponse.Retry)
                    {
                        break;
                    }
                }
            }
            while (hardwareResponse.Retry);

            ApplyRulesOnSave();
            // The last-operation label shows the paid amount and the change from the dialog.
            lblLastOperationTotal.Markup = string.Format(TextTable.GetString159(), Currency.ToString(paid), Currency.ToString(change)).SetStyle(PangoStyle.TextSize.Large);

            return true;
        }

        /// <summary>
        /// The charge is considered only outside edit mode, and the resolver gets the VAT mode the
        /// caller passes.
        /// </summary>
        bool CanAddServiceCharge(bool priceWithVAT =false)
        {
            var resolver = new PriceRuleResolver { priceWithVAT = priceWithVAT };
            // TryAddServiceCharge tells whether a charge was added (as 013's price-rule service reads it); the
            // sale goes on to its payment either way.
            if (!editMode) PriceRule.TryAddServiceCharge(saleOperation, new PriceRule.ConfirmationToApply<SaleDetail>(resolver.ResolvePriceRules));
            return true;
        }


        /// <summary>
        /// Gives the operation, its details and its additional details a time stamp where one is
        /// still DateTime.MinValue, and leaves set stamps alone. With no operation given it uses
        /// the page's sale.
        /// </summary>
        void InitializeTimeStamps(Warehouse.Business.Operations.Operation op = null, long? fromLocation = default(long?))
        {
            if (op == null)
            {
                op = saleOperation;
            }

            bool disable;
            // The location key is fromLocation when given, else the operation's own location. A
            // true entry in canUseLocationIdWarning marks the operation NotSynced.
            if (canUseLocationIdWarning.TryGetValue(fromLocation ?? op.LocationId, out disable) && disable)
            {
                op.SetState(OperationState.NotSynced);
            }

            if (op.TimeStamp.Equals(DateTime.MinValue))
            {
                op.TimeStamp = BusinessDomain.Now;
            }

            foreach (OperationDetail detail in op.DetailsBase)
            {
                if (detail.TimeStamp.Equals(DateTime.MinValue))
                {
                    detail.TimeStamp = BusinessDomain.Now;
                }
            }

            foreach (OperationDetail detail in op.AdditionalDetailsBase)
            {
                if (detail.TimeStamp.Equals(DateTime.MinValue))
                {
                    detail.TimeStamp = BusinessDomain.Now;
                }
            }
        }

        /// <summary>
        /// Opens the drawer once when any payment's type has OpenDrawer set, and only when doChecks
        /// is true. It then previews one receipt per payment.
        /// </summary>
        void OpenDrawerAndPrintReceipts(List<Payment> payments, bool printReceipt, bool doChecks = true)
        {
            if (doChecks)
            {//Abertura de gaveta conforme regras de meios de pagamento
                if (payments.Any(p => p.PaymentType.OpenDrawer))
                    BusinessDomain.DeviceManager.OpenCashDrawer();
            }

            if (printReceipt)
            {
                foreach (var _PaymentReceipt in payments.Select(p => new PaymentReceipt(p)))
                {
                    // A failed wait stops the remaining receipts too, not just the current one.
                    if (!WaitForPendingOperation())
                    {
                        return;
                    }

                    FormHelper.PrintPreviewObject(_PaymentReceipt);
                }
            }
        }


        /// <summary>
        /// Returns true only when sale receipt printing is available and either the cashier answers
        /// Yes or the stored choice is Yes. A stored No returns false without asking.
        /// </summary>
        bool AskToPrintDocument()
        {
            bool ResultBooleanAsk = false;
                if (AppContext.AppConfig.IsPrintingAvailable(Strings.PrintSaleReceipt))
                {
                    if (AppContext.AppConfig.AskBeforeDocumentPrint == AskDialogState.Default)
                    {
                        using (var dialog = new MessageYesNoRemember(Translator.GetString("Want to print a copy?"), string.Empty, Translator.GetString("Book Sale"), Gtk.Stock.Yes))
                        {
                            ResponseType response = (ResponseType)dialog.Run();
                            if (response == ResponseType.Yes)
                            {
                                ResultBooleanAsk = true;
                            }
                            // With Remember ticked, the answer is stored, and later calls take the
                            // Yes or No branch without the dialog.
                            if (dialog.RememberChoice)
                            {
                                AppContext.AppConfig.AskBeforeDocumentPrint = response == ResponseType.Yes ? AskDialogState.Yes : AskDialogState.No;
                            }
                        }
                    }
                    else if (AppContext.AppConfig.AskBeforeDocumentPrint == AskDialogState.Yes)
                    {
                        ResultBooleanAsk = true;
                    }
                }
            return ResultBooleanAsk;
        }

        /// <summary>
        /// Previews a clone of the given sale after pending work completes. A print error is shown
        /// to the user and not passed back to the caller.
        /// </summary>
        void PrintSaleReceipt(Sale saleCopy)
        {
            if (!WaitForPendingOperation(saleCopy))
            {
                return;
            }
            try
            {
                FormHelper.PrintPreviewObject(new SaleReceipt((Sale)saleCopy.Clone()));
            }
            catch (Exception ex)
            {
                MessageError.ShowDialog(Translator.GetString("PrintSaleReceipt method failed"), ErrorSeverity.ImportantErrorMessage, ex);
            }
        }

        /// <summary>
        /// Opens the invoice dialog for a finished new sale when automatic invoicing is configured.
        /// In edit mode, or when the wait fails, no invoice is offered.
        /// </summary>
        void CreateInvoiceAfterSale(Sale sale)
        {
            if (!AppContext.AppConfig.AutoCreateInvoiceOnSale)
            {
                return;
            }

            if (editMode)
            {
                return;
            }

            if (!WaitForPendingOperation(sale))
            {
                return;
            }

            using (var editInvoice = new EditNewInvoice((Sale)sale.Clone()))
            {
                editInvoice.Run();
            }
        }

        /// <summary>
        /// Waits for the pending operation before printing. A true result is remembered in
        /// pendingCompletionAcknowledged, so later calls, such as one receipt per payment, return
        /// at once without waiting again.
        /// </summary>
        bool WaitForPendingOperation(Operation op = null)
        {
            if (pendingCompletionAcknowledged)
            {
                return true;
            }

            bool isAble;
            // When the map has no entry for the discount location, nothing is awaited and the call
            // succeeds.
            if (!canUseLocationIdWarning.TryGetValue(this.DiscountLocation.Id, out isAble))
            {
                return true;
            }

            // A failed wait leaves the flag unset, so the next call tries again.
            if (!BusinessDomain.WaitForPendingOperationToComplete(op, 10000))
            {
                return false;
            }

            pendingCompletionAcknowledged = true;

            return true;
        }

        /// <summary>
        /// Puts the focused row's first column into edit mode and gives the grid keyboard focus.
        /// Nothing happens while the grid does not exist.
        /// </summary>
        void FocusRetailGrid()
        {
            if (retailGrid != null)
            {
                int row = retailGrid.FocusedCell.Row;
                EditCellIfValid(row, 0);
                retailGrid.GrabFocus();
            }
        }
    }
}
