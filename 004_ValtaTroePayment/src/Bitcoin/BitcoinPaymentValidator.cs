/*
 * Checks a payment before it is accepted by looking only at the first registered manager that uses
 * the received payment type. Only when that manager is an enabled BitcoinManager does it demand a
 * single payment and a verified link. Any other first match, or no match at all, lets the payment
 * through.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data.DataBinding;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace ValtaTro.ePayment.Bitcoin;

[Extension("/Warehouse/Payment/Validator")]
public class BitcoinPaymentValidator :  IPaymentValidator
{
    public bool Validate(EditNewPaymentBase payWindow, BindList<Payment> payments, double total, double amountReceived,
        long paymentTypeIdReceived)
    {
        foreach (var eman in PresentationDomain.ePaymentsManagers.Where(ew =>
                     ew.GetPaymentTypeUsed() == paymentTypeIdReceived))
        {
            if(eman.IsEnable() && eman.GetType() == typeof(BitcoinManager))
            {
                if (payments.Count > 1)
                {
                    MessageError.ShowDialog(Translator.GetString("Bitcoin require only one payment for operation"),
                        ErrorSeverity.InUserWorking, null);
                    return false;
                }

                // Blocks until VerifyPayment completes, keyed by the lot that GeneratePaymentLink
                // stored on the operation's first detail; First throws when the operation has no
                // details.
                if (!Task.Run( async () => await eman.VerifyPayment(new ()
                        {
                            { "id", payWindow.Operation.DetailsBase.First().Lot }
                        })).Result)
                {
                    MessageError.ShowDialog(Translator.GetString("Bitcoin link is not paid"), ErrorSeverity.InUserWorking,
                        null);
                    return false;
                }
                return true;
            }
            return true;
        }

        return true;


    }
}
