using System.Collections.Generic;
using System.Linq;
using ValtaTro.Addins;
using Warehouse.Presentation.Dialogs;

namespace Warehouse.Presentation
{
	public static partial class PresentationDomain
	{
		private static List<EPaymentManager> ePayments;
		private static List<IPaymentValidator> paymentValidators;

		/// <summary>The e-payment managers the add-ins register, made when first asked for.</summary>
		public static List<EPaymentManager> ePaymentsManagers =>
			ePayments ??= AddinManager.GetExtensionObjects<EPaymentManager> (EPaymentManager.AddinPath).ToList ();

		/// <summary>The checks of a payment the add-ins register.</summary>
		public static List<IPaymentValidator> PaymentValidators =>
			paymentValidators ??= AddinManager.GetExtensionObjects<IPaymentValidator> (PaymentValidation.AddinPath).ToList ();
	}
}
