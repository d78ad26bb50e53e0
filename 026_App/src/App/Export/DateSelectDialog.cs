/*
 * Asks for the date up to which invoices are transferred, plus hour and minute in 24-hour mode.
 * Date starts at DateTime.MinValue, which means nothing was chosen. Only the date picker sets it.
 * On OK the dialog rejects an unset date, checks the license, adds the chosen hour and minute in
 * 24-hour mode and responds Ok. The caller then reads Date.
 */
using System;

using Gtk;
using Warehouse.Business;
using Warehouse.Business.Licensing;
using Warehouse.Component;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace App.Export
{
    /// <summary>
    /// Time for transfer invoices request dialog
    /// </summary>
    public class DateSelectDialog : DialogBase
    {
        #region "Members"
        /// <summary>
        /// DateTime.MinValue marks that no date was picked. btnOK_Clicked and the caller both test
        /// for it.
        /// </summary>
        public DateTime Date = DateTime.MinValue;
        #endregion
        #region "Form Controls"
        [Builder.Object]
        protected Dialog dlgAutoTransferSelectDate;
        [Builder.Object]
        protected Label lblDate;
        [Builder.Object]
        protected Entry txtDate;
        [Builder.Object]
        protected Button btnPickDate;
        [Builder.Object]
        protected Button btnOK;
        [Builder.Object]
        protected Button btnCancel;
        [Builder.Object]
        protected SpinButton spbHours;
        [Builder.Object]
        protected SpinButton spbMinutes;
        #endregion
        /// <summary>
        /// Initializes a new instance of the <see cref="DateSelectDialog"/> class.
        /// </summary>
        public DateSelectDialog() : base()
		{
            // Loading the layout binds the Builder.Object fields, so it must come before any
            // control is touched.
            ComponentHelper.LoadLocalGlade(this, GlobalNorvivan.XmlSelectDateLocal, GlobalNorvivan.NorvivanSelectDate);

			btnOK.SetChildImage(FormHelper.LoadImage(GlobalNorvivan.OKGlade,24,24));
			btnCancel.SetChildImage(FormHelper.LoadImage(GlobalNorvivan.CancelGlade,24,24));
            dlgAutoTransferSelectDate.Title = Translator.GetString(GlobalNorvivan.TransferAtDate);

            // In 24-hour mode the time defaults to 23:59. A day picked at midnight plus 23 h and
            // 59 min therefore covers that whole day. Otherwise the spinners are hidden and Date
            // stays at midnight of the picked day.
            if (BusinessDomain.AppConfiguration.Mode24Hours)
            {
                // The key handler is attached only to the hours spinner and only in 24-hour mode.
                spbHours.KeyPressEvent += new Gtk.KeyPressEventHandler(spinbuttonHourMin_KeyPressEvent);
                spbHours.Value = 23;
                spbMinutes.Value = 59;
            }
            else
            {
                spbHours.Visible = false;
                spbMinutes.Visible = false;
            }

            this.Initialize();

            dlgAutoTransferSelectDate.SetSizeRequest(300, 120);
		}

        /// <summary>
        /// ConnectBefore makes this handler run before the spin button's own key handling, so
        /// setting RetVal to true keeps the key from reaching it.
        /// </summary>
        [GLib.ConnectBefore]
        private void spinbuttonHourMin_KeyPressEvent(object o, KeyPressEventArgs args)
        {

            switch ((int)args.Event.Key)
            {
                // Shift+Tab and the Up keys are swallowed and do nothing.
                case (int)Gdk.Key.ISO_Left_Tab:
                case (int)Gdk.Key.Up:
                case (int)Gdk.Key.KP_Up:
                    args.RetVal = true;
                    break;
                // Tab, Enter and keypad Right are swallowed and move focus to the minutes spinner
                // instead.
                case (int)Gdk.Key.Tab:
                case (int)Gdk.Key.Return:
                case (int)Gdk.Key.KP_Enter:
                case (int)Gdk.Key.KP_Right:
                    args.RetVal = true;
                    spbMinutes.GrabFocus();
                    break;
            }
        }

        /// <summary>
        /// Gets the dialog control.
        /// </summary>
        /// <value>The dialog control.</value>
        public override Dialog DialogControl
		{
			get 
			{ 
				return dlgAutoTransferSelectDate;
			}
		}
	#region "Initialization"

		protected override void InitializeForm()
		{
			// Only an Ok from the picker sets Date and the text field. Cancelling keeps the
			// previous choice, which may still be MinValue.
			btnPickDate.Clicked += delegate
			{
				ChooseDate dateSelector = new ChooseDate();
				if (dateSelector.Run() == (int)ResponseType.Ok)
				{
					txtDate.Text = BusinessDomain.GetFormattedDate(dateSelector.Selection.Date);
                    // Selection.Date is midnight of the chosen day. The hour and minute are added
                    // only when OK is clicked.
                    Date = dateSelector.Selection.Date;
					return;
				}
			};

            base.InitializeForm();
            
			InitializeFormStrings();
		}

		protected override void InitializeFormStrings()
		{
            lblDate.Text = Translator.GetString(GlobalNorvivan.Date);
			btnOK.SetChildLabelText(Translator.GetString("OK"), false);
            btnCancel.SetChildLabelText(Translator.GetString(GlobalNorvivan.Cancel), false);

		}
	#endregion

	#region "Event Handling"

        protected void btnOK_Clicked(object o, EventArgs args)
        {
            // Without a picked date the dialog answers Reject. The caller then sees a response
            // other than Ok and transfers nothing.
            if (Date == DateTime.MinValue)
            {
                dlgAutoTransferSelectDate.Respond(ResponseType.Reject);
                return;
            }
            BackOfficeLicenseConsumer license = new BackOfficeLicenseConsumer();
            // With an invalid license the user sees an error and the dialog closes as Cancel, so
            // no date is returned as accepted.
            if (license.Status == LicenseConsumerStatus.Invalid)
            {
                MessageError.ShowDialog(Translator.GetString("FeatureNotAvailableMessage"), 
                    ErrorSeverity.Error, null, MessageButtons.OK);
 
                dlgAutoTransferSelectDate.Respond(ResponseType.Cancel);
                return;
            }
            
            if (BusinessDomain.AppConfiguration.Mode24Hours)
            {
                // For example, a day picked at midnight with 14 and 30 in the spinners becomes
                // 14:30 on that day.
                Date = Date.AddHours(spbHours.ValueAsInt).AddMinutes(spbMinutes.ValueAsInt);
            }

            dlgAutoTransferSelectDate.Respond(ResponseType.Ok);

            
        }

		protected void btnCancel_Clicked(object o, EventArgs args)
        {
            dlgAutoTransferSelectDate.Respond(ResponseType.Cancel);
        }
	#endregion
	}
}
