using System.Collections.Generic;
using Warehouse.Business.Entities;

namespace Warehouse.Presentation.Dialogs
{
	public abstract partial class EditNewPaymentBase
	{
		/// <summary>The payments an outside terminal took while the window was open.</summary>
		public List<Payment> ExternalPayments { get; } = new List<Payment> ();
	}

	public partial class EditNewAdvancePayment
	{
		/// <summary>A new advance payment of the partner in the payment type.</summary>
		public EditNewAdvancePayment (Partner partner, PaymentType paymentType, bool printReceipt)
			: this (partner, paymentType, true, null, printReceipt)
		{
		}

		/// <summary>Puts the amount in the window as received.</summary>
		public void SetReceived (double amount)
		{
			paymentWidget.Received = amount;
		}
	}
}
