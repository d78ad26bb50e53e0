/*
 * Holds a payment back until its remote order is paid when its type belongs to an enabled
 * SelveTorManager. Validate finds the manager for the received payment type and refuses more than
 * one payment. It then either re-checks the lot stamped on the first operation detail, or
 * generates a new link, finalizes a customer receipt and polls. Both paths end in
 * RunVerificationLoop. That loop returns true only once VerifyPayment reports confirmed; a timeout
 * or closing the progress dialog gives false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Data.DataBinding;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace ValtaTro.ePayment;

[Extension("/Warehouse/Payment/Validator")]
public class SelveTorPaymentValidator : IPaymentValidator
{
    public bool Validate(EditNewPaymentBase payWindow, BindList<Payment> payments, double total, double amountReceived,
        long paymentTypeIdReceived)
    {
        // The first manager registered for the received type decides the result. An enabled
        // SelveTorManager with more than one payment takes the error branch. Any other match
        // returns from the first branch, with true for disabled or non-SelveTor managers.
        foreach (var ew in PresentationDomain.ePaymentsManagers.Where(ew => ew.GetPaymentTypeUsed() == paymentTypeIdReceived))
            if (payments.Count <= 1 || !ew.IsEnable() || ew.GetType() != typeof(SelveTorManager))
            {
                if (ew.IsEnable() && ew.GetType() == typeof(SelveTorManager))
                {
                    // The lot is the reference GeneratePaymentLink stamped on the details. First
                    // throws if the operation has no details.
                    var lot = payWindow.Operation.DetailsBase.First().Lot;
                    // A lot longer than two characters is taken as an earlier link's reference, so
                    // the user can check that link instead of creating a new one.
                    if (lot.Length > 2)
                    {
                        var result = Message.ShowQuestionDialog(Translator.GetString("Confirmation"),
                            Translator.GetString("Do you want to verify the last payment link"), "", "Question.png", MessageButtons.YesNo);
                        if (result == Gtk.ResponseType.Yes)
                            return VerifyPendingPayment(ew, lot);
                        
                        // Answering No generates a fresh link with a new reference, replacing the
                        // stored lot.
                        return GeneratePaymentLinkAndVerify(payWindow, ew);
                    }
                    
                    return GeneratePaymentLinkAndVerify(payWindow, ew);
                }

                return true;
            }
            else
            {
                MessageError.ShowDialog(Translator.GetString("SelveTor require only one payment for operation"));
                return false;
            }

        return true;
    }

    private bool GeneratePaymentLinkAndVerify(EditNewPaymentBase payWindow, EPaymentManager ew)
    {
        using var progress = new MessageProgress(Translator.GetString("Plaese wait"), null,
            Translator.GetString("Clean up data in progress"));
        progress.Progress = 0;
        progress.ProgressText = Translator.GetString("Generating payment link");
        progress.Show();
        PresentationDomain.ProcessUIEvents();
        
        var sale = (Sale)payWindow.Operation;
        var dic = new Dictionary<string, object> { { "sale", sale }, { "order", null } };
        try
        {
            // Wait blocks until the order is posted. Any failure there, including a non-success
            // HTTP status, lands in the catch below.
            ew.GeneratePaymentLink(dic).Wait();
            progress.Progress = 25;
            progress.ProgressText = Translator.GetString("Print Qr");
            PresentationDomain.ProcessUIEvents();
            var action = FinalizeAction.CreateCustomerOrder;
            var parameters = new FinalizeOperationOptions { Sale = sale, CustomerOrderTitle = Translator.GetString("CUSTOMER RECEIPT"), Action = action };
            // The sale is finalized as a customer order titled CUSTOMER RECEIPT while the QR
            // fields set by GeneratePaymentLink are current.
            BusinessDomain.DeviceManager.FinalizeOperation(parameters);
            // This is read after GeneratePaymentLink, so it is the new reference and not an
            // earlier lot.
            var lot = sale.DetailsBase.First().Lot;
            // Polling starts at 25 percent because link generation took the first quarter of the
            // bar.
            return RunVerificationLoop(progress, ew, lot, 25);
    }
    catch (Exception e)
    {
        MessageError.ShowDialog(string.Format(Translator.GetString("An error has occurred generating the payment link: \"{0}\"."), e.Message),
            ErrorSeverity.Error, null, MessageButtons.OK);
        ErrorHandling.LogException(e, ErrorSeverity.Error);
        return false;
    }
    }

    private bool VerifyPendingPayment(EPaymentManager ew, string lot)
    {
        using var progress = new MessageProgress(Translator.GetString("Plaese wait"), null,
            Translator.GetString("Verify payment link. Please wait or close to varify later."));
        progress.Progress = 0;
        progress.ProgressText = Translator.GetString("Verify payment");
        progress.Show();
        PresentationDomain.ProcessUIEvents();
        // No link is generated here. VerifyPayment uses the order kept on the manager from the
        // last GeneratePaymentLink in this run.
        return RunVerificationLoop(progress, ew, lot, 0);
    }

    private bool RunVerificationLoop(MessageProgress progress, EPaymentManager ew, string lot, int startPercent)
    {
        // The counter counts loop passes. Each pass is one check plus about five seconds of
        // waiting (25 sleeps of 200 ms), so 180 passes come to roughly fifteen minutes.
        const int maxMinutes = 180;
        var cancelledByUser = false;
        // Closing the progress dialog only sets the flag. The wait loop checks it every 200 ms,
        // and the handler is removed in finally so it does not outlive this call.
        Gtk.CloseRequestHandler closeHandler = (o, args) => { cancelledByUser = true; };
        progress.DialogControl.CloseRequest += closeHandler;
        int elapsedMinutes = 0;
        var paid = false;
        try
        {
            while (elapsedMinutes < maxMinutes && !cancelledByUser)
            {
                var check = Task.Run(() => ew.VerifyPayment(new Dictionary<string, object> { { "id", lot }})).Result;
                if (check)
                {
                    paid = true;
                    break;
                }

                // Sleeping in 200 ms slices while pumping UI events keeps the dialog responsive
                // and lets a close request end the wait early.
                for (int i = 0; i < 5000 && !cancelledByUser; i += 200)
                {
                    System.Threading.Thread.Sleep(200);
                    PresentationDomain.ProcessUIEvents();
                }

                if (cancelledByUser) break;
                elapsedMinutes++;

                // Progress rises linearly from startPercent toward 95. For example, starting at
                // 25, after 36 passes it is 25 + 36*70/180 = 39.
                var percent = startPercent + (int)((double)(elapsedMinutes * (95 - startPercent)) / maxMinutes);
                progress.Progress = Math.Min(percent, 95);
                progress.ProgressText = Translator.GetString("Verify payment") + " " + elapsedMinutes;
                PresentationDomain.ProcessUIEvents();
            }
        }
        finally
        {
            progress.DialogControl.CloseRequest -= closeHandler;
        }

        // A user close returns false without a message. The lot stays on the details, so the next
        // Validate can offer to verify it.
        if (cancelledByUser) return false;

        if (!paid)
        {
            MessageError.ShowDialog(Translator.GetString("SelveTor link is not paid"));
            return false;
        }

        // The dialog is hidden only on success. The caller's using disposes it in every case.
        progress.Hide();
        return true;
    }
}
