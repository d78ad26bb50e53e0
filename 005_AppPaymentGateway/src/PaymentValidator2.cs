/*
 * Validates a payment against the ePayments managers whose payment type matches the received id.
 * Every branch of the loop returns, so only the first matching manager is checked, and with no
 * match the payment passes. For an enabled manager of exact type AlternatePaymentManager, it shows
 * an error and rejects when there are several payments, a short lot, or a failed verification.
 */
using System.Linq;
using System.Threading.Tasks;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Data.DataBinding;
using Warehouse.Presentation.Dialogs;
using ResourceKeys = Api.ResourceKeys;

namespace App.PaymentGateway
{
    public class PaymentValidator2 : IPaymentValidator
    {
        public bool Validate(EditNewPaymentBase payWindow, Warehouse.Data.DataBinding.BindList<Warehouse.Business.Entities.Payment> ComitablePayments, double localCurrencyPaymentAmount, double paymentAmount, long paymentTypeIdReceived)
        {
            var managerActive = Warehouse.Presentation.PresentationDomain.ePaymentsManagers.Where(m => m.GetPaymentTypeUsed() == paymentTypeIdReceived);
            
            foreach (var item in managerActive)
            {
                // Because the test is on the exact type, a subclass of AlternatePaymentManager
                // also passes without checks.
                if (!item.IsEnable() || ! (item.GetType() == typeof(AlternatePaymentManager)))
                    return true;
                
                if (ComitablePayments.Count > 1)
                {
                    MessageError.ShowDialog(Warehouse.Business.Translator.GetString (ResourceKeys.S()), ErrorSeverity.Error);
                    return false;
                }

                // A lot of length 0 or 1 is rejected, while length 2 or more goes on; First throws
                // if the operation has no details.
                if(payWindow.Operation.DetailsBase.First().Lot.Length <= 1) 
                {
                    MessageError.ShowDialog(Warehouse.Business.Translator.GetString (ResourceKeys.r()), ErrorSeverity.Error);
                    return false;
                }

                // Task.Run followed by Result holds the calling thread until verification ends;
                // the lot is passed under a single resource key.
                if(!Task.Run(() => item.VerifyPayment(new System.Collections.Generic.Dictionary<string, object>
                    {{ResourceKeys.ao(), payWindow.Operation.DetailsBase.First().Lot}})).Result)
                {
                    MessageError.ShowDialog(Warehouse.Business.Translator.GetString (ResourceKeys.R()), ErrorSeverity.Error);
                    return false;
                }
                    
                return true;
            }
            return true;
        }
    }
}
