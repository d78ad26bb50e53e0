using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ValtaTro.Addins;
using Warehouse.Presentation.Dialogs;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Data.DataBinding;

namespace App.PaymentGateway
{
    /// <summary>
    /// Gate run before a payment is accepted, for the payment type bound to this gateway.
    /// </summary>
    [Extension("/Warehouse/Payment/Validator")]
    public class PaymentValidator3 : Warehouse.Presentation.Dialogs.IPaymentValidator
    {
        public bool Validate(EditNewPaymentBase payWindow, BindList<Payment> payments, double paid, double change, long paymentTypeIdReceived)
        {

            var value = Warehouse.Presentation.PresentationDomain.ePaymentsManagers
               .Where(x => x.GetPaymentTypeUsed() == paymentTypeIdReceived)
               .ToList();

            {
                foreach (var ePayment in value)
                {
                    // Returns from the first matching manager only; a disabled one or a different
                    // manager type accepts the payment without checking the rest.
                    if (!ePayment.IsEnable() || ePayment.GetType() != typeof(CloudEPaymentManager))
                        return true;

                    // Gateway payments must be the only payment on the sale.
                    if (payments.Count > 1)
                    {
                        MessageError.ShowDialog(Translator.GetString(Api.ResourceKeys.Get_ePaymentCubaMultiplePayments()), ErrorSeverity.Warning);
                        return false;
                    }

                    // A lot of length 0 or 1 means no link was generated for this operation; a
                    // null lot would throw. A sale paid on the touch page makes its link here.
                    if (payWindow.Operation.DetailsBase.First().Lot.Length <= 1 && !PrintPaymentLink(ePayment, payWindow.Operation as Sale))
                        return false;

                    // Blocks the UI thread until verification completes; exceptions surface as an
                    // AggregateException.
                    if (Task.Run(async () => await ePayment.VerifyPayment(new Dictionary<string, object> { { Api.ResourceKeys.GeneratePaymentLinkReference(), payWindow.Operation.DetailsBase.First().Lot } })).Result)
                        return true;

                    MessageError.ShowDialog(Translator.GetString(Api.ResourceKeys.Get_ePaymentCubaPaymentFailedDescription()), ErrorSeverity.Warning);
                    return false;
                }
            }

            // Reached when no manager is bound to the received payment type.
            return true;
        }

        /// <summary>
        /// Makes the sale's link (a token, the link, its reference as the lines' lot) and prints it with the
        /// customer receipt, as the restaurant's print menu does for an order; false, with a message, when no
        /// link was made (a refused client secret, the gateway out of reach).
        /// </summary>
        private static bool PrintPaymentLink(Warehouse.Presentation.EPaymentManager ePayment, Sale sale)
        {
            try
            {
                if (sale == null || !Task.Run(() => ePayment.GeneratePaymentLink(new Dictionary<string, object> { { Api.ResourceKeys.Get_Sale(), sale }, { Api.ResourceKeys.GetRestaurantOrder(), null } })).Result)
                {
                    MessageError.ShowDialog(Translator.GetString(Api.ResourceKeys.Get_ePaymentCubaMissingLink()), ErrorSeverity.Warning);
                    return false;
                }
            }
            catch (Exception e)
            {
                ErrorHandling.LogException(e, ErrorSeverity.Error);
                MessageError.ShowDialog(string.Format(Translator.GetString("An error has occurred generating the payment link: \"{0}\"."), e.GetBaseException().Message), ErrorSeverity.Error);
                return false;
            }

            BusinessDomain.DeviceManager.FinalizeOperation(new FinalizeOperationOptions { Sale = sale, CustomerOrderTitle = Translator.GetString("CUSTOMER RECEIPT"), Action = FinalizeAction.CreateCustomerOrder });
            return true;
        }
    }

}
