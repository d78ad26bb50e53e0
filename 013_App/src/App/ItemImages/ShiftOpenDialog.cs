/*
 * Builds a shift-opening dialog from a Glade layout and lists one count row per currency, so the
 * user can enter amounts and see their combined total. InitializeForm loads the layout, then
 * creates the rows and subscribes to each row's TotalChanged event. Each change re-sums every row
 * into the total label. OK and Cancel close the dialog with the matching response, and the caller
 * can then read CurrencyFinal or Total.
 */
using System;
using System.Linq;
using Gtk;
using System.Collections.Generic;
using ValtaTro.Addins;
using App.Resources;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Component;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace App.ItemImages
{
    public class ShiftOpenDialog : DialogBase
    {

        #region Gtk Controls

        #pragma warning disable 169
        /// <summary>
        /// These Builder fields stay null until LoadLocalGlade in InitializeForm fills them by
        /// name, so no control may be touched before that call.
        /// </summary>
        [global::Gtk.Builder.Object] private Gtk.Dialog dlgShiftOpen;
        [global::Gtk.Builder.Object] protected Gtk.ScrolledWindow scrolledwindow1;
        [global::Gtk.Builder.Object] protected Gtk.Box vbCurrenciesFinal;
        [global::Gtk.Builder.Object] protected Gtk.Label lblTotal;
        [global::Gtk.Builder.Object] protected Gtk.Label lblTotalValue;
        [global::Gtk.Builder.Object] private Gtk.Button btnOK;
        [global::Gtk.Builder.Object] private Gtk.Button btnCancel;
        #pragma warning restore 169

        #endregion

        public List<CurrencyCountRow> CurrencyFinal { get; set; }

        /// <summary>
        /// The whole list is re-summed on each read, and an empty list gives 0; for example, rows
        /// worth 10 and 5.5 give 15.5.
        /// </summary>
        public double Total => CurrencyFinal.Sum(row => row.Total);
        
        public override Dialog DialogControl => dlgShiftOpen;

        public ShiftOpenDialog()        {
            // The list is created here rather than in InitializeForm, so Total never reads a null
            // list.
            CurrencyFinal = new List<CurrencyCountRow>();
            Initialize();
        }

        protected override void InitializeForm()
        {
            ComponentHelper.LoadLocalGlade(this, StringTable.GetString101(), StringTable.GetString102());

            #region Labels and texts

            dlgShiftOpen.Title = Translator.GetString(StringTable.GetString103(), (string) null);
            lblTotal.Text = Translator.GetString(StringTable.GetString22(), (string) null);
            lblTotalValue.Text = StringTable.GetString104();

            #endregion

            // A width of -1 keeps the natural width, while the fixed height of 200 makes the list
            // scroll when there are many currencies.
            scrolledwindow1.SetSizeRequest(-1, 200);
            btnOK.SetChildImage(FormHelper.LoadImage(StringTable.GetString58(), 24, 24));
            btnCancel.SetChildImage(FormHelper.LoadImage(StringTable.GetString59(), 24, 24));

            var currencies = Currency.GetAll();
            foreach (var currency in currencies) {
                // Each row starts at a count of 0, so the total starts at 0 until the user edits a
                // row.
                var c = new CurrencyCountRow(0, currency, true);
                CurrencyFinal.Add(c);
                c.TotalChanged += CurrencyFinal_TotalChanged;
                BoxPacking.PackStartClassic(vbCurrenciesFinal, c, false, true, 1);
                // Each row is followed by a 10-pixel separator, and the separator is shown
                // explicitly.
                var ac = new global::Gtk.Separator(global::Gtk.Orientation.Horizontal) { HeightRequest = 10 };
                BoxPacking.PackStartClassic(vbCurrenciesFinal, ac, false, true, 1);
                ac.Show();
            }

            base.InitializeForm();
            InitializeFormStrings();
        }

        void CurrencyFinal_TotalChanged(object sender, EventArgs e)
        {
            // The label is rebuilt from the full sum rather than from the changed row alone,
            // formatted with the Buy price type.
            lblTotalValue.Text = Currency.ToString(Total, PriceType.Buy, null);
        }

        protected override void InitializeFormStrings()
        {
            btnOK.SetChildLabelText(
                Translator.GetString(Translator.GetString(StringTable.GetString62(),
                    (string) null), (string) null), false, -1f);
            btnCancel.SetChildLabelText(
                Translator.GetString(Translator.GetString(StringTable.GetString19(), (string) null),
                    (string) null), false, -1f);
        }

        [UsedImplicitly]
        protected void btnOK_Clicked(object o, EventArgs args)
        {
            dlgShiftOpen.Respond(ResponseType.Ok);
        }

        [UsedImplicitly]
        protected void btnCancel_Clicked(object o, EventArgs args)
        {
            dlgShiftOpen.Respond(ResponseType.Cancel);
        }
    }
}
