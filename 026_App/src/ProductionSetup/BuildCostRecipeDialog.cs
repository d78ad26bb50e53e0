/*
 * Collects a from and to date range for a cost recipe, plus hour and minute spin buttons when the
 * application is in 24-hour mode. The date pickers store the chosen day at midnight in the public
 * Date and DateTo fields and show it in read-only entries. Apply checks the license, folds the
 * spin values into both dates, rejects a start later than the end, and only then goes on to
 * DoPostponeGate. The key handlers on the spin buttons stop backward navigation and send Tab or
 * Enter from the hours field to its minutes field.
 */
using System;
using System.Text;
using Gtk;

using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Component;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Business.Licensing;
using App.Export;
using App.Text;

namespace ProductionSetup
{
    public partial class BuildCostRecipeDialog : Warehouse.Presentation.Dialogs.DialogBase
    {


        /// <summary>
        /// DateTime.MinValue marks a date not yet picked. The picker handlers test for it to decide
        /// whether to open the calendar at a previous choice.
        /// </summary>
        public DateTime Date = DateTime.MinValue;
        public DateTime DateTo = DateTime.MinValue;

        [Builder.Object]
        protected Dialog dlgBuildCostRecipe;
        [Builder.Object]
        protected Label lblDateFrom;
        [Builder.Object]
        protected Entry txtDateFrom;
        [Builder.Object]
        protected Button btnPickDateFrom;
        [Builder.Object]
        protected SpinButton spbHours;
        [Builder.Object]
        protected SpinButton spbMinutes;
        [Builder.Object]
        protected Label lblDateTo;
        [Builder.Object]
        protected Entry txtDateTo;
        [Builder.Object]
        protected Button btnPickDateTo;
        [Builder.Object]
        protected SpinButton spbHoursTo;
        [Builder.Object]
        protected SpinButton spbMinutesTo;
        [Builder.Object]
        protected Button btnOk;
        [Builder.Object]
        protected Button btnCancel;
        [Builder.Object]
        protected Button btnApply;
        
        public BuildCostRecipeDialog()
        {
            // The glade load binds the [Builder.Object] fields, so it must precede the button
            // image setup that follows.
            ComponentHelper.LoadLocalGlade(this, StringTable.GetString486(), StringTable.GetString487());
            btnOk.SetChildImage (FormHelper.LoadImage   (StringTable.GetString60(), 24, 24));
            btnApply.SetChildImage(FormHelper.LoadImage (StringTable.GetString60(), 24, 24));
            btnCancel.SetChildImage(FormHelper.LoadImage(StringTable.GetString61(), 24, 24));
            this.dlgBuildCostRecipe.Title = Translator.GetString("COMMON_ADD_CUSTOM_PRICE_RECIPE");
            
            this.Initialize();
            dlgBuildCostRecipe.SetSizeRequest(400, 100);

            
            // In 24-hour mode the spin buttons get key handlers and start at 00:00. Otherwise they
            // are hidden, and Apply compares the picked dates at midnight.
            if (BusinessDomain.AppConfiguration.Mode24Hours) {
                this.spbHours.KeyPressEvent += SpbHours_KeyPressEvent;
                this.spbMinutes.KeyPressEvent += SpbMinutes_KeyPressEvent;

                this.spbHoursTo.KeyPressEvent += SpbHoursTo_KeyPressEvent;
                this.spbMinutesTo.KeyPressEvent += SpbMinutesTo_KeyPressEvent;


				this.spbHours.Value = 0;
				this.spbMinutes.Value = 0;
				this.spbHoursTo.Value = 0;
				this.spbMinutesTo.Value = 0;
            } else {
				this.spbHours.Visible = false;
				this.spbMinutes.Visible = false;
				this.spbHoursTo.Visible = false;
				this.spbMinutesTo.Visible = false;
			}

        }

        /// <summary>
        /// ConnectBefore makes this handler run before the spin button's own key handling, so
        /// setting RetVal to true stops that handling.
        /// </summary>
        [GLib.ConnectBefore]
        private void SpbHours_KeyPressEvent(object o, KeyPressEventArgs args)
        {
            // Shift+Tab and Up are swallowed, which also blocks stepping the value with the Up
            // key. Tab, Enter, keypad Enter and keypad Right move focus to the minutes field.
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
                    this.spbMinutes.GrabFocus();
                    break;
            }
        }

        /// <summary>
        /// Swallows the same keys as the hours handler but moves focus nowhere, so Tab and Enter
        /// leave focus in the minutes field.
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
                    break;
            }
        }

        /// <summary>
        /// Same behavior as the from-hours handler, but focus moves to the to-minutes field.
        /// </summary>
        [GLib.ConnectBefore]
        private void SpbHoursTo_KeyPressEvent(object o, KeyPressEventArgs args)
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
                    this.spbMinutesTo.GrabFocus();
                    break;
            }
        }

        /// <summary>
        /// Like the from-minutes handler, the listed keys are swallowed and focus stays put.
        /// </summary>
        [GLib.ConnectBefore]
        private void SpbMinutesTo_KeyPressEvent(object o, KeyPressEventArgs args)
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
                    break;
            }
        }

        public override Dialog DialogControl
        {
            get { return this.dlgBuildCostRecipe; }
        }

        protected override void InitializeForm()
        {
            this.btnPickDateFrom.Clicked += new EventHandler(btnPickDateFrom_Click);
            this.btnPickDateTo.Clicked += new EventHandler(btnPickDateTo_Click);

            this.btnOk.Clicked += OkClicked;
            this.btnApply.Clicked += btnApply_Clicked;
            
            
            // Making the entries insensitive means a date can only come from the picker buttons.
            this.txtDateFrom.Sensitive = false;
            this.txtDateTo.Sensitive = false;

            base.InitializeForm();

            this.InitializeFormStrings();
        }

        /// <summary>
        /// Order matters here. An expired trial closes the dialog with Cancel first, then the times
        /// are merged, then the range is checked, and only a valid range reaches DoPostponeGate.
        /// </summary>
        void btnApply_Clicked(object sender, EventArgs e)
        {
            BackOfficeLicenseConsumer licenseConsumer = new BackOfficeLicenseConsumer();
            if (licenseConsumer.Status == LicenseConsumerStatus.FreeTrialExpired) {
                MessageError.ShowDialog(Translator.GetString ("ITEM_CUSTOM_COST_RECIPE_TRIAL_LIMIT_CONSUMED"), Warehouse.Business.ErrorSeverity.Warning, null, Warehouse.Business.MessageButtons.OK);
                this.dlgBuildCostRecipe.Respond(ResponseType.Cancel);
                return;
            }

            if (BusinessDomain.AppConfiguration.Mode24Hours) {
                // Taking .Date first drops any time from an earlier Apply, so repeated clicks do
                // not add hours twice. For example, a day picked at 00:00 with 14 hours and 30
                // minutes becomes 14:30 on that day.
                this.Date = this.Date.Date.AddHours(spbHours.ValueAsInt).AddMinutes(spbMinutes.ValueAsInt);
                this.DateTo = this.DateTo.Date.AddHours(spbHoursTo.ValueAsInt).AddMinutes(spbMinutesTo.ValueAsInt);

            }

            // Equal values pass the check. If DateTo was never picked it is still MinValue, so any
            // picked start date is rejected here.
            if (this.Date > this.DateTo) {
                MessageError.ShowDialog(Translator.GetString ("ITEM_CUSTOM_COST_RECIPE_PREMATURE"), Warehouse.Business.ErrorSeverity.Warning, null, Warehouse.Business.MessageButtons.OK);

                // Returns without responding, so the dialog stays open for the user to correct the
                // dates.
                return;
            }

            DoPostponeGate();
        }

        void btnPickDateFrom_Click(object sender, EventArgs e)
        {


            // Reopens the calendar at the earlier choice when one exists, and otherwise uses
            // ChooseDate's default.
            ChooseDate dlgDate = (this.Date == DateTime.MinValue ? new ChooseDate() : new ChooseDate(this.Date));

            if (dlgDate.Run() == ResponseType.Ok)
            {
                this.txtDateFrom.Text = BusinessDomain.GetFormattedDate(dlgDate.Selection.Date);
                // Only the day is kept. The time of day comes from the spin buttons at Apply.
                this.Date = dlgDate.Selection.Date;
            }
            
        }

        void btnPickDateTo_Click(object sender, EventArgs e)
        {
            ChooseDate dlgDate = (this.DateTo == DateTime.MinValue ? new ChooseDate() : new ChooseDate(this.DateTo));

            if (dlgDate.Run() == ResponseType.Ok)
            {
                this.txtDateTo.Text = BusinessDomain.GetFormattedDate(dlgDate.Selection.Date);
                this.DateTo = dlgDate.Selection.Date;
            }
        }

        protected override void InitializeFormStrings()
        {
            this.lblDateFrom.Text = Translator.GetString ("ITEM_CUSTOM_COST_RECIPE_DATE_FROM");
            this.lblDateTo.Text = Translator.GetString ("ITEM_CUSTOM_COST_RECIPE_DATE_TO");

            btnOk.SetChildLabelText(Translator.GetString ("COMMON_OK"));
            btnCancel.SetChildLabelText(Translator.GetString ("COMMON_CANCEL"));
            btnApply.SetChildLabelText(Translator.GetString ("COMMON_APPLY"));

            // Only the from entry is made non-editable here. Both entries are already insensitive
            // from InitializeForm.
            this.txtDateFrom.IsEditable = false;
        }

        /// <summary>
        /// Responds Ok directly, skipping the license and range checks that Apply performs.
        /// </summary>
        protected void OkClicked(object o, EventArgs args)
        {
            dlgBuildCostRecipe.Respond(ResponseType.Ok);
        }

        protected void btnCancel_Clicked(object o, EventArgs args)
        {
            dlgBuildCostRecipe.Respond(ResponseType.Cancel);
        }
    }


}
