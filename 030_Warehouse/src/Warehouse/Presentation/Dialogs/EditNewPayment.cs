using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Data.DataBinding;
using Warehouse.Presentation.Widgets;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>
	/// The base of the windows that take a payment: their <see cref="PaymentWidget"/>, the transaction
	/// number of a card payment, and what the window does once paid.
	/// </summary>
	public abstract partial class EditNewPaymentBase : DialogBase
	{
		protected PaymentWidget paymentWidget;

		/// <summary>The operation paid; the payment validators read it.</summary>
		public Operation Operation { get; set; }

		/// <summary>The transaction number of a card or bank payment.</summary>
		public string TransactionNumber { get; set; } = string.Empty;

		public virtual string HelpFile => string.Empty;

		/// <summary>Whether paying prints the cash receipt.</summary>
		public virtual bool PrintCashReceipt => true;

		public virtual bool CollectSaleData => true;

		public virtual bool PrintDocument => true;
	}

	/// <summary>
	/// Pays a document: shows what is due, takes the amount received in a payment type, refuses an empty
	/// or refused amount (<see cref="PresentationDomain.PaymentValidators"/>) and gives the change. On OK,
	/// <see cref="Payments"/> hold the payment of what is due (the amount received, less the change returned)
	/// and <see cref="OriginalPayments"/> the payment as received.
	/// </summary>
	public partial class EditNewPayment : EditNewPaymentBase
	{
		private readonly Operation operation;
		private readonly bool advance;
		private readonly double paidBefore;
		private Dialog dlgEditNewPayment;
		private Label lblTotalValue;
		private Label lblChangeValue;

		public EditNewPayment (Operation operation, PaymentType paymentType, bool advance)
		{
			this.operation = operation;
			Operation = operation;
			this.advance = advance;
			paidBefore = operation?.Payments.Where (p => p.Id > 0).Sum (p => p.Quantity) ?? 0;
			paymentWidget = new PaymentWidget (Payments, PriceType.Sale);
			Initialize ();
			paymentWidget.SetSelectedPaymentType (paymentType);
			paymentWidget.Received = Total;
		}

		public override Dialog DialogControl => dlgEditNewPayment;

		/// <summary>What is due: the document's total with VAT, less what was paid before the dialog (the payments it
		/// takes, once saved, leave it and the change as they were).</summary>
		public double Total => Math.Max (0, (operation?.TotalPlusVAT ?? 0) - paidBefore);

		public double TotalReceived => paymentWidget.Received;

		/// <summary>The received amount over what is due; below zero when short.</summary>
		public double ChangeValue => TotalReceived - Total;

		/// <summary>The change is given back, so the payment kept is what is due (else all that was received).</summary>
		public bool ChangeIsReturned { get; set; } = true;

		public BindList<Payment> Payments { get; } = new BindList<Payment> ();

		public BindList<Payment> OriginalPayments { get; } = new BindList<Payment> ();

		protected override void InitializeForm ()
		{
			dlgEditNewPayment = new Dialog { Title = Translator.GetString ("Payment"), DefaultWidth = 420, Name = "dlgEditNewPayment" };
			Box vbox = new Box (Orientation.Vertical, 8) { MarginTop = 12, MarginBottom = 12, MarginStart = 12, MarginEnd = 12 };
			Grid totals = new Grid { ColumnSpacing = 12, RowSpacing = 4 };
			totals.Attach (new Label (Translator.GetString ("Total:")) { Xalign = 0 }, 0, 0, 1, 1);
			totals.Attach (lblTotalValue = new Label (string.Empty) { Xalign = 1, Hexpand = true, Name = "lblTotalValue" }, 1, 0, 1, 1);
			totals.Attach (new Label (Translator.GetString ("Change:")) { Xalign = 0 }, 0, 1, 1, 1);
			totals.Attach (lblChangeValue = new Label (string.Empty) { Xalign = 1, Hexpand = true, Name = "lblChangeValue" }, 1, 1, 1, 1);
			vbox.Append (totals);
			vbox.Append (paymentWidget.WidgetPayments);
			vbox.Append (paymentWidget.WidgetChooseMoneyButtons);
			vbox.Append (paymentWidget.WidgetChooseMoney);
			Box buttons = new Box (Orientation.Horizontal, 6) { Halign = Align.End };
			Button btnCancel = new Button { Label = Translator.GetString ("Cancel"), Name = "btnCancel" };
			btnCancel.Clicked += (o, e) => dlgEditNewPayment.Respond (ResponseType.Cancel);
			Button btnOK = new Button { Label = Translator.GetString ("OK"), Name = "btnOK" };
			btnOK.Clicked += (o, e) => Accept ();
			buttons.Append (btnCancel);
			buttons.Append (btnOK);
			vbox.Append (buttons);
			dlgEditNewPayment.ContentArea.Append (vbox);
			paymentWidget.ParentWindow = dlgEditNewPayment;
			paymentWidget.ReceivedChanged += (o, e) => ShowTotals ();
			ShowTotals ();
			base.InitializeForm ();
		}

		private void ShowTotals ()
		{
			lblTotalValue.SetText (Currency.ToString (Total, PriceType.Sale));
			lblChangeValue.SetText (Currency.ToString (Math.Max (0, ChangeValue), PriceType.Sale));
		}

		/// <summary>Takes the amount; false (the window stays) when it is empty, short of what is due or refused.</summary>
		public bool Accept ()
		{
			double received = TotalReceived;
			if (received <= 0 || (!advance && ChangeValue < 0 && Total > 0)) {
				MessageError.ShowDialog (Translator.GetString ("Please enter the amount received."), ErrorSeverity.Warning, null, MessageButtons.OK);
				return false;
			}
			long typeId = paymentWidget.GetPaymentTypeId ();
			foreach (IPaymentValidator validator in PresentationDomain.PaymentValidators)
				if (!validator.Validate (this, Payments, Total, received, typeId))
					return false;

			Payments.Clear ();
			OriginalPayments.Clear ();
			Payment kept = CreatePayment (typeId, ChangeIsReturned ? Math.Min (received, Total) : received);
			Payments.Add (kept);
			OriginalPayments.Add (CreatePayment (typeId, received));
			if (operation != null) {
				operation.Payments.RemoveAll (p => p.Id <= 0);
				operation.Payments.Add (kept);
			}
			dlgEditNewPayment.Respond (ResponseType.Ok);
			return true;
		}

		private Payment CreatePayment (long typeId, double amount)
		{
			return new Payment {
				TypeId = typeId,
				Quantity = amount,
				Date = paymentWidget.Date,
				OperationId = operation?.Id ?? 0,
				OperationType = operation?.OperationType ?? Data.OperationType.AdvancePayment,
				PartnerId = operation?.PartnerId ?? 1,
				LocationId = operation?.LocationId ?? 1,
				UserId = BusinessDomain.LoggedUser?.Id ?? 0,
				TransactionNumber = TransactionNumber ?? string.Empty,
				Mode = PaymentMode.Cash,
				Sign = 1,
				ParentOperation = operation
			};
		}

		/// <summary>Prints a slip of the payments (on the order and receipt printers), with the document's lines when given.</summary>
		public void PrintPayments (IEnumerable<Payment> payments, Operation op = null)
		{
			StringBuilder text = new StringBuilder ();
			op ??= operation;
			if (op != null) {
				foreach (OperationDetail detail in op.DetailsBase.Cast<OperationDetail> ())
					text.AppendLine (detail.ItemName + "  " + Quantity.ToString (detail.Quantity) + " x " + Currency.ToString (detail.PriceOut, PriceType.Sale));
				text.AppendLine (Translator.GetString ("Total:") + " " + Currency.ToString (op.TotalPlusVAT, PriceType.Sale));
			}
			foreach (Payment payment in payments)
				text.AppendLine ((payment.Type != null ? Translator.GetString (payment.Type.Name) : string.Empty) + " " + Currency.ToString (payment.Quantity, PriceType.Sale));
			BusinessDomain.DeviceManager.FinalizeOperation (new FinalizeOperationOptions {
				Title = op != null ? op.FormattedOperationNumber : Translator.GetString ("Payment"),
				Text = text.ToString (),
				Sale = op as Sale,
				Action = FinalizeAction.PrintCashReceipt
			});
		}
	}
}
