/*
 * Decides whether a payment may be accepted by using the first payment manager whose payment type
 * matches the one received. At most one payment may already be recorded. An enabled
 * PaymentGatewayManager then needs either a gateway-confirmed payment for the operation's first
 * detail Lot or the user's explicit Yes. Every other case passes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Warehouse.Business;
using Warehouse.Data.DataBinding;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace App.PaymentGateway
{
    public class PaymentValidator : IPaymentValidator
	{
		public bool Validate(EditNewPaymentBase payWindow, BindList<Warehouse.Business.Entities.Payment> PaymentsDone, double PayInMN, double PayInUsd, long paymentTypeIdReceived)
		{
			// Every branch in the loop body returns, so only the first matching manager counts; no
			// match lets the payment through.
			foreach (var p in PresentationDomain.ePaymentsManagers.Where(u => u.GetPaymentTypeUsed() == paymentTypeIdReceived))
			{				
				if (PaymentsDone.Count <= 1)
				{
					if (p.IsEnable())
					{
						// An exact type test, so a subclass of PaymentGatewayManager skips
						// verification.
						if (p.GetType() == typeof(PaymentGatewayManager))
						{
							if (payWindow.Operation.DetailsBase.First().Lot.Length > 1)
							{
								// Blocks the calling thread until verification ends; an exception
								// from VerifyPayment arrives wrapped in an AggregateException.
								var ret = Task.Run(async () => { return await p.VerifyPayment(new Dictionary<string, object>() { { Api.ResourceKeys.ao(), payWindow.Operation.DetailsBase.First().Lot } }); }).Result;

								if (!ret)
								{
									MessageError.ShowDialog(Translator.GetString(Api.ResourceKeys.d()), Warehouse.Business.ErrorSeverity.Warning);
									return false;
								}

								return true;							
							}
							else
							{
								using (Message msg = new Message(string.Empty, string.Empty,
									Translator.GetString(Api.ResourceKeys.E()), Api.ResourceKeys.e()))
								{
									msg.Buttons = Warehouse.Business.MessageButtons.AcceptCancel;
									// Only a Yes response accepts; any other result returns false.
									return msg.Run() == Gtk.ResponseType.Yes;
								}
							}
						}
					}

					return true;
				}
				else
				{
					MessageError.ShowDialog(Translator.GetString(Api.ResourceKeys.F()), Warehouse.Business.ErrorSeverity.Warning);
					return false;
				}
			}

			return true;
		}
	}
}
