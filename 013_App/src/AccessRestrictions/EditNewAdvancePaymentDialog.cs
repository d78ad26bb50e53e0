/*
 * Collects one incoming advance payment in a modal dialog. The constructor builds a PaymentWidget
 * bound to the Payments list and turns on payment types in the current shift profile. It takes the
 * first currency as the default and initializes the form, then creates the Payment to be filled
 * and moves the widget's parts into this dialog's containers. On OK the amount must be positive
 * and pass every registered payment validator. The payment is then filled in, added to Payments
 * and the dialog answers Ok, while Cancel only answers Cancel. Cash receipts, sale data, document
 * printing and saving dialog settings are all switched off.
 */
using System;
using App.Resources;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Component;
using Warehouse.Data;
using Warehouse.Data.DataBinding;
using Warehouse.Data.Model;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.Widgets;

namespace AccessRestrictions
{
	public class EditNewAdvancePaymentDialog : EditNewPaymentBase
	{
        [Builder.Object] protected Dialog dlgEditNewAdvancePayment;
		[Builder.Object] protected Button btnOK;
		[Builder.Object] protected Button btnCancel;
		[Builder.Object] protected Box hboxMain, algChooseMoney, algWidgetPayments;

        public override string HelpFile
        {
            get { return StringTable.GetString406(); }
        }

        public override bool PrintCashReceipt
        {
            get { return false; }
        }

        public override bool CollectSaleData
        {
            get { return false; }
        }

        public override bool PrintDocument
        {
            get { return false; }
        }

        public override Dialog DialogControl
        {
            get { return dlgEditNewAdvancePayment; }
        }

		/// <summary>
		/// The constructor always assigns a new Payment here, so the OK handler fills in this
		/// object.
		/// </summary>
		readonly Payment paymentToEdit;  // if this value is set (not null) it will get filled in and added to the Payment list after user clicks OK
	    public BindList<Payment> Payments { get; } = new BindList<Payment>();

        Currency defaultCurrency;
        PaymentType defaultPaymentType;
        
		protected override bool SaveDialogSettings
		{
			get { return false; }
		}

		public EditNewAdvancePaymentDialog (PaymentType paymentType)
		{
		    defaultPaymentType = paymentType;

            // The widget must exist before Initialize, because InitializeForm and
            // InitializeFormStrings call into paymentWidget.
            paymentWidget = new PaymentWidget(Payments, PriceType.Sale);

            var profile = ShiftSettingsProfileDB.CurrentProfile(false);
            profile.UsePaymentTypesEnable = true;

            var currencies = Currency.GetAll();
            // Indexing element 0 assumes at least one currency is defined; an empty collection
            // would throw here.
            defaultCurrency = currencies[0];

            Initialize();

            paymentToEdit = new Payment();

		    // Runs after Initialize because it moves widgets into dlgEditNewAdvancePayment,
		    // algChooseMoney, hboxMain and algWidgetPayments, which are Builder objects filled
		    // when the layout loads.
		    AttachPaymentWidget();
		}

		protected override void InitializeForm ()
		{
			ComponentHelper.LoadLocalGlade (this, StringTable.GetString407(), StringTable.GetString408());

            btnOK.SetChildImage(FormHelper.LoadImage(StringTable.GetString58(), 24, 24));
            btnCancel.SetChildImage(FormHelper.LoadImage(StringTable.GetString59(), 24, 24));

			// The base form setup runs only after the local layout and the button images are in
			// place.
			base.InitializeForm ();

			InitializeFormStrings();

		    paymentWidget.RefreshGrid(null, false);
		}

		protected override void InitializeFormStrings ()
		{
            dlgEditNewAdvancePayment.Title = Translator.GetString(StringTable.GetString409());

		    paymentWidget.SetSelectedPaymentDate(BusinessDomain.Today);
			paymentWidget.SetSelectedPaymentType(defaultPaymentType);
		    paymentWidget.PrimaryCurrency = defaultCurrency;
			paymentWidget.SetSelectedCurrency(defaultCurrency);
		    // Starting at 0 means OK is refused until the user enters a positive amount.
		    paymentWidget.Received = 0;

			btnOK.SetChildLabelText (Translator.GetString(StringTable.GetString62()), false, -1);
			btnCancel.SetChildLabelText (Translator.GetString(StringTable.GetString19()), false, -1);
		}

		void AttachPaymentWidget ()
		{
			paymentWidget.ParentWindow = dlgEditNewAdvancePayment;
			// Each part is unparented first, because a GTK widget can have only one parent at a
			// time.
			paymentWidget.WidgetChooseMoneyButtons.Unparent();
			algChooseMoney.Add(paymentWidget.WidgetChooseMoneyButtons);
			paymentWidget.WidgetSeparator.Unparent();
			hboxMain.PackStartClassic(paymentWidget.WidgetSeparator, false, false, 4);
			paymentWidget.WidgetChooseMoney.Unparent();
			hboxMain.PackStart(paymentWidget.WidgetChooseMoney, false, false, 0);
			paymentWidget.WidgetPayments.Unparent();
		    algWidgetPayments.Add(paymentWidget.WidgetPayments);
			paymentWidget.WidgetPayments.Show();
		}

		[UsedImplicitly]
		protected void btnOK_Clicked (object o, EventArgs args)
		{
            // check that the user has entered a valid Quantity
            if (paymentWidget.Received <= 0)
            {
		        // Rejects zero and negative amounts; for example, pressing OK right after opening,
		        // with Received still 0, shows this error and leaves the dialog open.
		        MessageError.ShowDialog(Translator.GetString(StringTable.GetString410()), ErrorSeverity.High);
                return;
			}

            foreach (var validator in PresentationDomain.PaymentValidators)
            {
                // Every validator gets this dialog, the Payments list, a fixed 0, the amount and
                // the chosen type id. The first one that returns false stops OK without a message
                // from this method.
                if (!validator.Validate(this, Payments, 0, paymentWidget.Received, paymentWidget.GetPaymentTypeId()))
                    return;
            }

			// commit these changes only after all currencies and rates have been checked and confirmed...
			if (paymentToEdit != null) {
			    paymentToEdit.Date = paymentWidget.Date;
                // Partner id 1 and location id 1 are fixed, and their names and code are read from
                // the caches by that id.
                paymentToEdit.PartnerId = 1;
                paymentToEdit.PartnerName = Partner.Cache.GetById(1).Name;
				paymentToEdit.TypeId = paymentWidget.GetPaymentTypeId();

			    paymentToEdit.Quantity = paymentWidget.Received;
                paymentToEdit.OperationType = OperationType.IncomingPayment;

                paymentToEdit.LocationId = 1;
                paymentToEdit.LocationCode = Location.Cache.GetById(1).Code;
                paymentToEdit.LocationName = Location.Cache.GetById(1).Name;

				if (BusinessDomain.AppConfiguration.Mode24Hours)
				{
					DateTime currentTime = BusinessDomain.Now;
					// Adds the current hour and minute, but not seconds, to the chosen date. For
					// example, at 14:35 a date carrying no time of day becomes that date at 14:35.
					paymentToEdit.TimeStamp = paymentWidget.Date.AddHours(currentTime.Hour).AddMinutes(currentTime.Minute);
				}

				// A transaction number is stored only for type ids above 1, and only when one was
				// entered.
				if (paymentToEdit.TypeId > 1 && !string.IsNullOrEmpty(TransactionNumber))
				{
					paymentToEdit.TransactionNumber = TransactionNumber;
				}

				Payments.Add(paymentToEdit);
			}

			dlgEditNewAdvancePayment.Respond(ResponseType.Ok);
		}

		[UsedImplicitly]
		protected void btnCancel_Clicked (object o, EventArgs args)
		{
			dlgEditNewAdvancePayment.Respond(ResponseType.Cancel);
		}
	}
}
