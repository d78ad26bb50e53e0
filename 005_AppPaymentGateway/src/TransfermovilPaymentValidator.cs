/*
 * Validates a payment entry when its payment type belongs to an electronic payment manager. An
 * enabled TransfermovilPaymentManager allows at most one payment entry and needs the first
 * detail's Lot to be longer than one character. It then asks VerifyPayment to confirm that Lot.
 * Each rejection shows a translated error and returns false; every other case passes.
 */
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data;
using Warehouse.Data.DataBinding;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace App.PaymentGateway
{
    public class TransfermovilPaymentValidator : IPaymentValidator
    {
        public bool Validate(EditNewPaymentBase payWindow, BindList<Payment> payments, double amount, double localCurrencyMount, long paymentTypeIdReceived)
        {
            var ePayment = PresentationDomain.ePaymentsManagers.Where(e => e.GetPaymentTypeUsed() == paymentTypeIdReceived);

            foreach (EPaymentManager manager in ePayment)
            {
                // A disabled first match returns true at once, so later managers sharing this
                // payment type are never examined.
                if (manager.IsEnable()==false)
                {
                    return true;
                }
                else if(manager.GetType() == typeof(TransfermovilPaymentManager))
                {
                    // A count of 0 also passes this check; the Lot check then decides.
                    if (payments.Count<=1)
                    {
                        // Example: a Lot of "" or "x" is rejected, while any link-length value
                        // continues to verification.
                        if(payWindow.Operation.DetailsBase.First().Lot.Length > 1)
                        {
                            // Result blocks the calling thread until VerifyPayment completes on
                            // the thread pool.
                            if(Task.Run(() => manager.VerifyPayment(new Dictionary<string, object> { { "Identifier", payWindow.Operation.DetailsBase.First().Lot } })).Result == false)
                            {
                                MessageError.ShowDialog(Translator.GetString("Pay line not verified"));
                                return false;
                            }
                            return true;
                        }
                        else
                        {
                            MessageError.ShowDialog(Translator.GetString("Lot line not assigned with PayPal Identifier"));
                            return false;
                        }
                    }
                    else
                    {
                        MessageError.ShowDialog(Translator.GetString("This Payment mode requires payment by detail"));
                        return false;
                    }

                }
                // A matching manager of another type ends the loop with success.
                return true;
            }
            return true;
        }
    }
}
