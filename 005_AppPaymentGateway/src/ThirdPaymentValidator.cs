/*
 * Checks a payment entry against the electronic payment managers whose configured payment type
 * equals the one received. Only an enabled ThirdPaymentManager imposes rules. The payment list may
 * hold at most one entry, and the first operation detail's Lot must be longer than one character.
 * VerifyPayment must then confirm that Lot. Each failure shows a translated error and returns
 * false.
 */
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data.DataBinding;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace App.PaymentGateway
{
    public class ThirdPaymentValidator : IPaymentValidator
    {
        public bool Validate(EditNewPaymentBase payWindow, BindList<Payment> payments, double amount, double localCurrencyMount, long paymentTypeIdReceived)
        {
            // Deferred query, enumerated once by the loop below.
            var ePayment = PresentationDomain.ePaymentsManagers.Where(e => e.GetPaymentTypeUsed() == paymentTypeIdReceived);

            foreach (EPaymentManager manager in ePayment)
            {
                // Both branches return, so only the first matching manager is looked at. If that
                // one is disabled or of another type, the result is true even when a later match
                // is an enabled ThirdPaymentManager.
                if (manager.IsEnable() && manager.GetType() == typeof(ThirdPaymentManager))
                {
                    if (payments.Count > 1)
                    {
                        MessageError.ShowDialog(Translator.GetString("This Payment mode requires payment by detail"));
                        return false;
                    }

                    // First() throws InvalidOperationException when the operation has no details.
                    // A Lot of length 0 or 1, such as an empty string, is rejected.
                    if (payWindow.Operation.DetailsBase.First().Lot.Length <= 1)
                    {
                        MessageError.ShowDialog(Translator.GetString("Lot line not assigned with PayPal Identifier"));
                        return false;
                    }

                    // Task.Run moves the call to the thread pool and Result blocks until it
                    // completes. An exception thrown inside VerifyPayment surfaces here wrapped in
                    // AggregateException.
                    bool verified = Task.Run(() => manager.VerifyPayment(new Dictionary<string, object> { { "Identifier", payWindow.Operation.DetailsBase.First().Lot } })).Result;
                    if (!verified)
                    {
                        MessageError.ShowDialog(Translator.GetString("Pay line not verified"));
                        return false;
                    }
                    return true;
                }
                return true;
            }
            // No manager uses the received payment type, so there is nothing to check.
            return true;
        }
    }
}
