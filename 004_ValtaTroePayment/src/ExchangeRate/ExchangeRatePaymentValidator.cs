/*
 * Registers a payment validator that accepts everything. Validate ignores the window, the payment
 * list, the amounts and the payment type, and always returns true.
 */
using ValtaTro.Addins;
using Warehouse.Business.Entities;
using Warehouse.Data.DataBinding;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace ValtaTro.ePayment.ExchangeRate;

[Extension("/Warehouse/Payment/Validator")]
public class ExchangeRatePaymentValidator : IPaymentValidator
{
    public bool Validate(EditNewPaymentBase payWindow, BindList<Payment> payments, double total, double amountReceived,
        long paymentTypeIdReceived)
    {
        return true;
    }
}
