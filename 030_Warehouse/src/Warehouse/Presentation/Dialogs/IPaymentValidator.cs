using Warehouse.Business.Entities;
using Warehouse.Data.DataBinding;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>
	/// Asked by a payment window before it accepts an amount (at <see cref="AddinPath"/>): false keeps the
	/// window open. Given the payments so far, the amount due in the local currency, the amount received and
	/// the payment type's id.
	/// </summary>
	[ValtaTro.Addins.TypeExtensionPoint (AddinPath)]
	public interface IPaymentValidator
	{
		public const string AddinPath = "/Warehouse/Payment/Validator";

		bool Validate (EditNewPaymentBase payWindow, BindList<Payment> payments, double total, double received, long paymentTypeIdReceived);
	}

	public static class PaymentValidation
	{
		public const string AddinPath = IPaymentValidator.AddinPath;
	}
}
