/*
 * Builds the inputs of a payment without laying them out; the host window places the four exposed
 * widgets in its own layout. The constructor loads payment types and currencies into combo boxes
 * in list order, so a combo index is also an index into the kept lists. The amount lives only in
 * txtReceived. Typing there, or setting Received, raises ReceivedChanged once; the notes-and-coins
 * panel sets Received whenever its total changes. RefreshGrid rewrites the payment summary label
 * from the payments list each time it is called.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data.DataBinding;

namespace Warehouse.Presentation.Widgets
{
	/// <summary>
	/// The parts of a payment window: the payment type, currency, date and amount received
	/// (<see cref="WidgetPayments"/>, with the payments made so far), the notes and coins counted
	/// (<see cref="WidgetChooseMoney"/>) and the button showing them; a window takes the parts into its own layout.
	/// </summary>
	public class PaymentWidget
	{
		private readonly BindList<Payment> payments;
		private readonly PriceType priceType;
		private readonly ComboBoxText cboType = new ComboBoxText { Name = "cboPaymentType" };
		private readonly ComboBoxText cboCurrency = new ComboBoxText { Name = "cboCurrency" };
		private readonly Entry txtDate = new Entry { Name = "txtDate" };
		private readonly Entry txtReceived = new Entry { Name = "txtReceived" };
		private readonly Label lblPayments = new Label (string.Empty) { Xalign = 0 };
		private readonly ChooseMoneyPanel chooseMoney;
		/// <summary>
		/// Kept in combo order: row i of cboType is types[i], which GetPaymentTypeId and
		/// SetSelectedPaymentType rely on; currencies pairs with cboCurrency the same way.
		/// </summary>
		private List<PaymentType> types = new List<PaymentType> ();
		private List<Currency> currencies = new List<Currency> ();
		/// <summary>
		/// True only while the Received setter writes the text, so the Changed handler stays quiet
		/// and the setter raises ReceivedChanged once itself.
		/// </summary>
		private bool settingReceived;

		public PaymentWidget () : this (new BindList<Payment> (), PriceType.Sale)
		{
		}

		public PaymentWidget (BindList<Payment> payments, PriceType priceType)
		{
			this.payments = payments;
			this.priceType = priceType;
			types = PaymentType.GetAll ();
			foreach (PaymentType type in types)
				cboType.AppendText (Translator.GetString (type.Name));
			cboType.Active = types.Count > 0 ? 0 : -1;
			currencies = Currency.GetAll ();
			foreach (Currency currency in currencies)
				cboCurrency.AppendText (currency.Name);
			cboCurrency.Active = currencies.Count > 0 ? 0 : -1;

			Grid grid = new Grid { RowSpacing = 6, ColumnSpacing = 8 };
			int row = 0;
			// Each pair takes one grid row, with the label in column 0 and the widget in column 1,
			// so Received ends up in row 3.
			foreach ((string label, Widget widget) in new (string, Widget) [] {
				(Translator.GetString ("Payment type:"), cboType), (Translator.GetString ("Currency:"), cboCurrency),
				(Translator.GetString ("Date:"), txtDate), (Translator.GetString ("Received:"), txtReceived) }) {
				grid.Attach (new Label (label) { Xalign = 0 }, 0, row, 1, 1);
				widget.Hexpand = true;
				grid.Attach (widget, 1, row++, 1, 1);
			}
			Box box = new Box (Orientation.Vertical, 6);
			box.Append (grid);
			box.Append (lblPayments);
			WidgetPayments = box;

			// PrimaryCurrency still holds its initializer value, Currency.Default, at this point,
			// so setting PrimaryCurrency later does not change the notes and coins the panel
			// offers; a null currency passes null.
			chooseMoney = new ChooseMoneyPanel (priceType, PrimaryCurrency?.BankNotesAndCoins) { Visible = false };
			chooseMoney.TotalChanged += (o, e) => Received = chooseMoney.GetTotal ();
			WidgetChooseMoney = chooseMoney;
			ToggleButton btnMoney = new ToggleButton { Label = Translator.GetString ("Notes and coins"), Name = "btnChooseMoney" };
			// The panel starts hidden and then follows the toggle button's state.
			btnMoney.Toggled += (o, e) => chooseMoney.Visible = btnMoney.Active;
			WidgetChooseMoneyButtons = btnMoney;
			WidgetSeparator = new Box (Orientation.Vertical, 0) { WidthRequest = 1 };
			txtReceived.Changed += (o, e) => {
				if (!settingReceived)
					ReceivedChanged?.Invoke (this, EventArgs.Empty);
			};
			SetSelectedPaymentDate (BusinessDomain.Today);
			RefreshGrid (null, false);
		}

		/// <summary>The amount typed changed.</summary>
		public event EventHandler ReceivedChanged;

		public Widget WidgetPayments { get; }

		public Widget WidgetChooseMoney { get; }

		public Widget WidgetChooseMoneyButtons { get; }

		public Widget WidgetSeparator { get; }

		public Window ParentWindow { get; set; }

		public Currency PrimaryCurrency { get; set; } = Currency.Default;

		/// <summary>The amount received: what is typed, read as an expression (0 when empty or wrong).</summary>
		public double Received
		{
			get => string.IsNullOrWhiteSpace (txtReceived.Text) ? 0 : Currency.ParseExpression (txtReceived.Text, priceType);
			set {
				settingReceived = true;
				// Zero is shown as an empty box, which the getter reads back as 0.
				txtReceived.Text = value == 0 ? string.Empty : Currency.ToEditString (value, priceType);
				settingReceived = false;
				ReceivedChanged?.Invoke (this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Text that does not parse in the current culture falls back to today instead of throwing;
		/// SetSelectedPaymentDate writes the culture's short date, which parses back.
		/// </summary>
		public DateTime Date => DateTime.TryParse (txtDate.Text, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime date) ? date : BusinessDomain.Today;

		public long GetPaymentTypeId ()
		{
			// With no selection, or an index past the list (for instance no payment types loaded,
			// so Active is -1), the id is 1.
			return cboType.Active >= 0 && cboType.Active < types.Count ? types [cboType.Active].Id : 1;
		}

		public void SetSelectedPaymentType (PaymentType type)
		{
			// Matched by Id rather than by reference; a null or unknown type leaves the current
			// selection unchanged.
			int index = type == null ? -1 : types.FindIndex (t => t.Id == type.Id);
			if (index >= 0)
				cboType.Active = index;
		}

		public void SetSelectedCurrency (Currency currency)
		{
			int index = currency == null ? -1 : currencies.FindIndex (c => c.Id == currency.Id);
			if (index >= 0)
				cboCurrency.Active = index;
		}

		public void SetSelectedPaymentDate (DateTime date)
		{
			txtDate.Text = date.ToString ("d", CultureInfo.CurrentCulture);
		}

		/// <summary>Lists the payments made so far.</summary>
		public void RefreshGrid (object selected, bool select)
		{
			// One line per payment: the translated type name (empty when Type is null), two
			// spaces, then the amount formatted for priceType. An empty payments list gives an
			// empty label.
			lblPayments.SetText (string.Join ("\n", payments.Select (p =>
				(p.Type != null ? Translator.GetString (p.Type.Name) : string.Empty) + "  " + Currency.ToString (p.Quantity, priceType))));
		}
	}
}
