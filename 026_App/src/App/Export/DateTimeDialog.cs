/*
 * Lets the user choose a date and, when the configuration is in 24-hour mode, a time, and returns
 * the result in the public Date field. DateTime.MinValue means no date throughout: in that case
 * the constructor leaves Date at its default, and OK answers Reject instead of Ok. The date part
 * comes from the picker or from the current-time check box. The time part is read from the hour,
 * minute and second spin buttons only when OK is pressed. Outside 24-hour mode the spin buttons
 * are hidden and only the date part is kept.
 */
namespace App.Export
{
    using Warehouse.Business;
    using Warehouse.Business.Licensing;
    using App.Text;
    using Warehouse.Presentation;
    using Warehouse.Component;
    using Warehouse.Presentation.Dialogs;
    using System;
    using Gtk;
    using Action = Gtk.Action;
    using RadioAction = Gtk.RadioAction;

	public class DateTimeDialog : DialogBase
    {
        // Widgets from UI filea
        [Builder.Object]
        protected Dialog dlgChooseDateTime;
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
        [Builder.Object]
        protected SpinButton spbSeconds;
        [Builder.Object]
        protected CheckButton chbUseCurrentDatetime;
        /// <summary>
        /// Holds the dialog's result and is meaningful only after an Ok response. In 24-hour mode
        /// btnOK_Clicked rebuilds its time part from the spin buttons.
        /// </summary>
        public DateTime Date;

        public DateTimeDialog(string title, DateTime date)
        {
            ComponentHelper.LoadLocalGlade(this, StringTable.GetString461(), StringTable.GetString462());
            btnOK.SetChildImage(FormHelper.LoadImage(StringTable.GetString60(), 24, 24));
            btnCancel.SetChildImage(FormHelper.LoadImage(StringTable.GetString61(), 24, 24));

            dlgChooseDateTime.Title = title;
            // The entry is read-only, so it changes only through the picker or the check box.
            txtDate.Text = date == DateTime.MinValue ? StringTable.GetString29() : BusinessDomain.GetFormattedDate(date);
            txtDate.IsEditable = false;
            if (date != DateTime.MinValue) { Date = date; }

            if (BusinessDomain.AppConfiguration.Mode24Hours)
            {
                // The focus-chaining handlers are attached only in the mode where the spin buttons
                // are shown.
                spbHours.KeyPressEvent += new KeyPressEventHandler(SpbHours_KeyPressEvent);
                spbMinutes.KeyPressEvent += new KeyPressEventHandler(SpbMinutes_KeyPressEvent);
                // With no date given, the time defaults to 23:59:59, the last second of the day.
                spbHours.Value = date == DateTime.MinValue ? 23 : date.Hour;
                spbMinutes.Value = date == DateTime.MinValue ? 59 : date.Minute;
                spbSeconds.Value = date == DateTime.MinValue ? 59 : date.Second;
            }
            else
            {
                spbHours.Visible = false;
                spbMinutes.Visible = false;
                spbSeconds.Visible = false;
            }
            this.Initialize();
            dlgChooseDateTime.SetSizeRequest(300, 120);
        }

        /// <summary>
        /// ConnectBefore makes this run ahead of the spin button's own key handling, so setting
        /// RetVal stops the default action. Up and Shift+Tab are ignored, and Tab, Enter or keypad
        /// Right move focus to the minutes spin button instead of changing the value.
        /// </summary>
        [GLib.ConnectBefore]
        private void SpbHours_KeyPressEvent(object o, KeyPressEventArgs args)
        {
            switch (args.Event.Key)
            {
                case Gdk.Key.ISO_Left_Tab:
                case Gdk.Key.Up:
                case Gdk.Key.KP_Up:
                    args.RetVal = true;
                    break;
                case Gdk.Key.Tab:
                case Gdk.Key.Return:
                case Gdk.Key.KP_Enter:
                case Gdk.Key.KP_Right:
                    args.RetVal = true;
                    spbMinutes.GrabFocus();
                    break;
            }
        }

        /// <summary>
        /// Follows the same scheme as the hours handler but passes focus on to the seconds spin
        /// button; seconds have no key handler of their own.
        /// </summary>
        [GLib.ConnectBefore]
        private void SpbMinutes_KeyPressEvent(object o, KeyPressEventArgs args)
        {
            switch (args.Event.Key)
            {
                case Gdk.Key.ISO_Left_Tab:
                case Gdk.Key.Up:
                case Gdk.Key.KP_Up:
                    args.RetVal = true;
                    break;
                case Gdk.Key.Tab:
                case Gdk.Key.Return:
                case Gdk.Key.KP_Enter:
                case Gdk.Key.KP_Right:
                    args.RetVal = true;
                    spbSeconds.GrabFocus();
                    break;
            }
        }

        public override Dialog DialogControl { get { return dlgChooseDateTime; } }

        /// <summary>
        /// The handlers are attached before base.InitializeForm, and the translated labels are set
        /// after it.
        /// </summary>
        protected override void InitializeForm()
        {
        	btnPickDate.Clicked += btnPickDate_Clicked;
        	chbUseCurrentDatetime.Toggled += ChbUseCurrentDatetime_Toggled;
        	base.InitializeForm();
            this.InitializeFormStrings();
        }

        /// <summary>
        /// Checking the box fills the date and time with BusinessDomain.Now. Unchecking it
        /// reapplies whatever Date holds at that moment.
        /// </summary>
        private void ChbUseCurrentDatetime_Toggled(object sender, EventArgs e)
        {
            if (chbUseCurrentDatetime.Active)
            {
                DateTime now = BusinessDomain.Now;
                SetTimeValues(now);
            }
            else
            {
                DateTime date = Date;
                SetTimeValues(date);
            }
        }

        /// <summary>
        /// Updates the spin buttons, Date and the text together so they stay in step. Outside
        /// 24-hour mode the time of day is dropped from Date, although the shown text is formatted
        /// from the full value.
        /// </summary>
        private void SetTimeValues(DateTime date)
        {
            if (BusinessDomain.AppConfiguration.Mode24Hours)
            {
                spbHours.Value = date.Hour;
                spbMinutes.Value = date.Minute;
                spbSeconds.Value = date.Second;
                Date = date;
            }
            else
            {
                Date = date.Date;
            }
            txtDate.Text = BusinessDomain.GetFormattedDate(date);
        }

        private void btnPickDate_Clicked(object sender, EventArgs e)
        {
            // Opens the picker on the current Date when one is set. The selection's time part is
            // discarded, because the time comes from the spin buttons.
            ChooseDate pickDate = Date == DateTime.MinValue ? new ChooseDate() : new ChooseDate(Date);
            if (pickDate.Run() == (int)ResponseType.Ok)
            {
                txtDate.Text = BusinessDomain.GetFormattedDate(pickDate.Selection.Date);
                Date = pickDate.Selection.Date;
            }
        }

		protected override void InitializeFormStrings()
        {
			lblDate.Text = Translator.GetString(StringTable.GetString368());
            chbUseCurrentDatetime.Label = Translator.GetString(StringTable.GetString463());
            btnOK.SetChildLabelText(Translator.GetString(StringTable.GetString65()), false);
            btnCancel.SetChildLabelText(Translator.GetString(StringTable.GetString89()), false);
        }

        /// <summary>
        /// The order matters. A missing date is rejected before the license check runs, and an
        /// unlicensed community install shows a notice and cancels without changing Date.
        /// </summary>
        protected void btnOK_Clicked(object o, EventArgs args)
        {
            if (Date == DateTime.MinValue) { dlgChooseDateTime.Respond(ResponseType.Reject); return; }
            var license = new BackOfficeLicenseConsumer();
            if (license.Status == LicenseConsumerStatus.UnlicensedCommunity)
            {
                MessageError.ShowDialog(Translator.GetString(StringTable.GetString169()), ErrorSeverity.Notice, null, MessageButtons.OK);
                dlgChooseDateTime.Respond(ResponseType.Cancel); return;
            }
            if (BusinessDomain.AppConfiguration.Mode24Hours)
            {
                // Rebuilds the time from midnight of the chosen day. For example, spins of 14, 30
                // and 5 give 14:30:05, whatever time Date held before.
                Date = Date.Date.AddHours(spbHours.ValueAsInt).AddMinutes(spbMinutes.ValueAsInt).AddSeconds(spbSeconds.ValueAsInt);
            }
            dlgChooseDateTime.Respond(ResponseType.Ok);
        }

        protected void btnCancel_Clicked(object o, EventArgs args)
        {
            dlgChooseDateTime.Respond(ResponseType.Cancel);
        }
    }
}
