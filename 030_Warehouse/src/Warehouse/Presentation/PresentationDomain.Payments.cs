using System.Collections.Generic;
using System.Linq;
using ValtaTro.Addins;
using Warehouse.Presentation.Dialogs;

namespace Warehouse.Presentation
{
	/// <summary>
	/// An electronic payment provider (at <see cref="AddinPath"/>): the payment type it takes, and an
	/// optional menu of its own the sales pages offer.
	/// </summary>
	[TypeExtensionPoint (AddinPath)]
	public abstract class EPaymentManager
	{
		public const string AddinPath = "/Warehouse/Payments/ePayment";

		/// <summary>The id of the payment type the provider takes.</summary>
		public abstract long GetPaymentTypeUsed ();

		public virtual bool HasOptionMenu ()
		{
			return false;
		}

		public virtual string OptionMenuName ()
		{
			return GetType ().Name;
		}

		public virtual void ShowOptionMenuClick ()
		{
		}
	}

	public static partial class PresentationDomain
	{
		private static List<EPaymentManager> paymentsManagers;
		private static List<IPaymentValidator> paymentValidators;

		/// <summary>The electronic payment providers registered.</summary>
		public static List<EPaymentManager> ePaymentsManagers =>
			paymentsManagers ??= AddinManager.GetExtensionObjects<EPaymentManager> (EPaymentManager.AddinPath).ToList ();

		/// <summary>What the payment windows ask before they accept a payment.</summary>
		public static List<IPaymentValidator> PaymentValidators =>
			paymentValidators ??= AddinManager.GetExtensionObjects<IPaymentValidator> (IPaymentValidator.AddinPath).ToList ();
	}
}
