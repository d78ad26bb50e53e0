/*
 * A modal dialog that gathers a start date, an end date, an item, a location and a cost, with
 * optional hour and minute spin buttons for each date. The constructor binds the widgets from a
 * builder file, and InitializeForm connects each pick button to a chooser dialog. Each chooser
 * writes its result both into a text box and into a public field (Date, DateTo, Item or Location)
 * that the caller can read after Run returns. The hour and minute spin buttons appear only in
 * 24-hour mode, where key handlers restrict how focus moves between them.
 */
using System;
using App.Text;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Component;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace ProductionSetup
{
    public partial class RepairCostDialog : DialogBase
    {
        /// <summary>
        /// The Gtk.Builder.Object attribute binds each field by name to an object in the loaded
        /// builder file, so each field name must match an object id there.
        /// </summary>
        [Gtk.Builder.Object]
        protected Gtk.Dialog dlgRepareCost;
        [Gtk.Builder.Object]
        protected Gtk.Label lblDateFrom;
        [Gtk.Builder.Object]
        protected Gtk.Entry txtDateFrom;
        [Gtk.Builder.Object]
        protected Gtk.Button btnPickDateFrom;
        [Gtk.Builder.Object]
        protected Gtk.SpinButton spbHours;
        [Gtk.Builder.Object]
        protected Gtk.SpinButton spbMinutes;
        [Gtk.Builder.Object]
        protected Gtk.Box hboxDateTo;
        [Gtk.Builder.Object]
        protected Gtk.Label lblDateTo;
        [Gtk.Builder.Object]
        protected Gtk.Entry txtDateTo;
        [Gtk.Builder.Object]
        protected Gtk.Button btnPickDateTo;
        [Gtk.Builder.Object]
        protected Gtk.SpinButton spbHoursTo;
        [Gtk.Builder.Object]
        protected Gtk.SpinButton spbMinutesTo;
        [Gtk.Builder.Object]
        protected Gtk.Label lblItem;
        [Gtk.Builder.Object]
        protected Gtk.Entry txtItem;
        [Gtk.Builder.Object]
        protected Gtk.Button btnPickItem;
        [Gtk.Builder.Object]
        protected Gtk.Label lblLocation;
        [Gtk.Builder.Object]
        protected Gtk.Entry txtLocation;
        [Gtk.Builder.Object]
        protected Gtk.Button btnPickLocation;
        [Gtk.Builder.Object]
        protected Gtk.Label lblCost;
        [Gtk.Builder.Object]
        protected Gtk.Entry txtCost;
        [Gtk.Builder.Object]
        protected Gtk.Button btnRepare;

        /// <summary>
        /// ConnectBefore makes this handler run ahead of the spin button's own key handling, so
        /// setting RetVal to true keeps the key from it. Shift+Tab and Up are swallowed, so they
        /// neither change the hour nor move focus backward. Return, Tab, KP_Enter and KP_Right jump
        /// to the minutes field.
        /// </summary>
        [GLib.ConnectBefore]
        void spbHours_KeyPress(object o, Gtk.KeyPressEventArgs args)
        {
            switch (args.Event.Key)
            {
                // Ignore move keys.
                case Gdk.Key.ISO_Left_Tab:
                case Gdk.Key.Up:
                case Gdk.Key.KP_Up:
                    args.RetVal = true;
                    break;

                // Move focus to spbMinutes if the user press "Enter"
                case Gdk.Key.Return:
                case Gdk.Key.Tab:
                case Gdk.Key.KP_Enter:
                case Gdk.Key.KP_Right:
                    args.RetVal = true;
                    spbMinutes.GrabFocus();
                    break;
            }
        }

        /// <summary>
        /// The minutes field swallows the same backward and Up keys. The forward keys are consumed
        /// here without moving focus, so focus stays on the minutes field.
        /// </summary>
        [GLib.ConnectBefore]
        void spbMinutes_KeyPress(object o, Gtk.KeyPressEventArgs args)
        {
            switch (args.Event.Key)
            {
                // Ignore move keys.
                case Gdk.Key.ISO_Left_Tab:
                case Gdk.Key.Up:
                case Gdk.Key.KP_Up:
                    args.RetVal = true;
                    break;

                case Gdk.Key.Return:
                case Gdk.Key.Tab:
                case Gdk.Key.KP_Enter:
                case Gdk.Key.KP_Right:
                    args.RetVal = true;
                    break;
            }
        }

        /// <summary>
        /// Mirrors spbHours_KeyPress for the end time, sending the forward keys to spbMinutesTo.
        /// </summary>
        [GLib.ConnectBefore]
        void spbHoursTo_KeyPress(object o, Gtk.KeyPressEventArgs args)
        {
            switch (args.Event.Key)
            {
                // Ignore move keys.
                case Gdk.Key.ISO_Left_Tab:
                case Gdk.Key.Up:
                case Gdk.Key.KP_Up:
                    args.RetVal = true;
                    break;

                // Move focus to spbMinutesTo if the user press "Enter"
                case Gdk.Key.Return:
                case Gdk.Key.Tab:
                case Gdk.Key.KP_Enter:
                case Gdk.Key.KP_Right:
                    args.RetVal = true;
                    spbMinutesTo.GrabFocus();
                    break;
            }

        }

        /// <summary>
        /// Mirrors spbMinutes_KeyPress for the end time, so focus stays on spbMinutesTo.
        /// </summary>
        [GLib.ConnectBefore]
        void spbMinutesTo_KeyPress(object o, Gtk.KeyPressEventArgs args)
        {
            switch (args.Event.Key)
            {
                // Ignore move keys.
                case Gdk.Key.ISO_Left_Tab:
                case Gdk.Key.Up:
                case Gdk.Key.KP_Up:
                    args.RetVal = true;
                    break;

                case Gdk.Key.Return:
                case Gdk.Key.Tab:
                case Gdk.Key.KP_Enter:
                case Gdk.Key.KP_Right:
                    args.RetVal = true;
                    break;
            }
        }

        public RepairCostDialog()
        {
            // The builder file must be loaded first, because every later line uses the bound
            // widget fields, which are null until then.
            ComponentHelper.LoadLocalGlade(this, StringTable.GetString500(), StringTable.GetString501());

            btnRepare.SetChildImage(FormHelper.LoadImage(StringTable.GetString60(), 24, 24));

            dlgRepareCost.Title = Translator.GetString(StringTable.GetString502());
            Initialize();

            dlgRepareCost.SetSizeRequest(400, 200);

            // In 24-hour mode, the key handlers are attached and both times are reset to 0:00.
            // Otherwise all four time spin buttons are hidden, and only the dates can be chosen.
            if (BusinessDomain.AppConfiguration.Mode24Hours == true)
            {
                spbHours.KeyPressEvent += spbHours_KeyPress;
                spbMinutes.KeyPressEvent += spbMinutes_KeyPress;
                spbHoursTo.KeyPressEvent += spbHoursTo_KeyPress;
                spbMinutesTo.KeyPressEvent += spbMinutesTo_KeyPress;
                spbHours.Value = 0;
                spbMinutes.Value = 0;
                spbHoursTo.Value = 0;
                spbMinutesTo.Value = 0;
            }
            else
            {
                spbHours.Visible = false;
                spbMinutes.Visible = false;
                spbHoursTo.Visible = false;
                spbMinutesTo.Visible = false;
            }
        }

        /// <summary>
        /// Gives DialogBase the builder-loaded window that it works with.
        /// </summary>
        public override Gtk.Dialog DialogControl
        {
            get
            {
                return this.dlgRepareCost;
            }
        }

        /// <summary>
        /// Both dates stay DateTime.MinValue until a date is picked. The pick handlers treat
        /// MinValue as "nothing chosen yet" and then open the chooser without a preset date.
        /// </summary>
        public DateTime Date;
        public DateTime DateTo;

        /// <summary>
        /// Item and Location stay null until a chooser returns Ok with at least one selection.
        /// </summary>
        public Item Item;

        public Location Location;

        public double Cost = 0;

        /// <summary>
        /// The location picker and text box are enabled only when items are managed by lot/serial.
        /// In every other mode they stay disabled and read-only.
        /// </summary>
        protected override void InitializeForm()
        {
            btnPickDateFrom.Clicked += BtnPickDateFrom_Clicked;
            btnPickItem.Clicked += BtnPickItem_Clicked;
            btnPickDateTo.Clicked += BtnPickDateTo_Clicked;
            btnPickLocation.Clicked += BtnPickLocation_Clicked;
            btnRepare.Clicked+=BtnRepare_Clicked;

            btnPickLocation.Sensitive = false;
            txtLocation.IsEditable = false;
            if (BusinessDomain.AppConfiguration.ItemsManagementType == ItemsManagementType.LotSerial)
            {
                btnPickLocation.Sensitive = true;
                txtLocation.IsEditable = true;
            }

            base.InitializeForm();
            InitializeFormStrings();
        }

        /// <summary>
        /// Only an Ok response changes Location, and only the first selected entry is used. An
        /// empty selection sets Location to null but leaves the text box showing its previous text.
        /// </summary>
        void BtnPickLocation_Clicked(object sender, EventArgs e)
        {
            using (ChooseEditLocation cr = new ChooseEditLocation())
            {
                int response = (int)cr.Run();
                if (response == (int)Gtk.ResponseType.Ok)
                {
                    Location = cr.SelectedItems.Length > 0 ? cr.SelectedItems[0] : null;
                    if (Location != null)
                    {
                        txtLocation.Text = Location.Name;
                    }
                }
            }
        }
        /// <summary>
        /// The chooser opens on the current Date unless Date is still MinValue. Cancelling leaves
        /// both Date and txtDateFrom unchanged.
        /// </summary>
        void BtnPickDateFrom_Clicked(object sender, EventArgs e)
        {
            ChooseDate cd = Date == DateTime.MinValue ? new ChooseDate() : new ChooseDate(Date);
            int response = (int)cd.Run();

            if (response == (int)Gtk.ResponseType.Ok)
            {
                txtDateFrom.Text = BusinessDomain.GetFormattedDate(cd.Selection.Date);
                // Selection.Date keeps only the day part (midnight), so the stored value does not
                // include the hour and minute spin buttons.
                Date = cd.Selection.Date;
                return;
            }
        }
        void BtnPickDateTo_Clicked(object sender, EventArgs e)
        {
            // Works the same way as the start-date picker, but for DateTo and txtDateTo.
            ChooseDate cd = DateTo == DateTime.MinValue ? new ChooseDate() : new ChooseDate(DateTo);
            int response = (int)cd.Run();

            if (response == (int)Gtk.ResponseType.Ok)
            {
                txtDateTo.Text = BusinessDomain.GetFormattedDate(cd.Selection.Date);
                DateTo = cd.Selection.Date;
                return;
            }
        }

        /// <summary>
        /// Also makes txtDateFrom read-only, so the start date can be set only through its picker.
        /// </summary>
        protected override void InitializeFormStrings()
        {
            dlgRepareCost.Title = Translator.GetString(StringTable.GetString502());
            lblDateFrom.Text = Translator.GetString(StringTable.GetString490());
            lblDateTo.Text = Translator.GetString(StringTable.GetString491());
            lblItem.Text = Translator.GetString(StringTable.GetString503());
            lblLocation.Text = Translator.GetString(StringTable.GetString370());
            lblCost.Text = Translator.GetString(StringTable.GetString504());
            btnRepare.SetChildLabelText(Translator.GetString(StringTable.GetString505()), false);
            txtDateFrom.IsEditable = false;
        }

        /// <summary>
        /// Works like the location picker: only an Ok response changes Item, and only the first
        /// selected entry is used. An empty selection sets Item to null without clearing txtItem.
        /// </summary>
        void BtnPickItem_Clicked(object sender, EventArgs e)
        {
            using (ChooseEditItem itemsForm = new ChooseEditItem(true))
            {
                int response = (int)itemsForm.Run();
                if (response == (int)Gtk.ResponseType.Ok)
                {
                    Item = itemsForm.SelectedItems.Length > 0 ? itemsForm.SelectedItems[0] : null;
                    if (Item != null)
                    {
                        txtItem.Text = Item.Name;
                    }
                }
            }

        }

        /// <summary>
        /// Answers the dialog with Cancel, which ends its Run with that response.
        /// </summary>
        protected void btnCancel_Clicked(object o, EventArgs args)
        {
            dlgRepareCost.Respond(
                Gtk.ResponseType.Cancel);
        }
    }
}
