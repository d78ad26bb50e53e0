using Warehouse.Business.Entities;
using Warehouse.Data.DataBinding;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>
	/// A check the payment dialogs run before they accept a payment (add-ins at <see cref="AddinPath"/>,
	/// <see cref="PresentationDomain.PaymentValidators"/>); false keeps the dialog open.
	/// </summary>
	public interface IPaymentValidator
	{
		bool Validate (EditNewPaymentBase payWindow, BindList<Payment> payments, double total, double amountReceived, long paymentTypeIdReceived);
	}

	public static class PaymentValidation
	{
		public const string AddinPath = "/Warehouse/Payment/Validator";
	}
}
