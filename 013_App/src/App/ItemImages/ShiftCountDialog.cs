/*
 * Runs the shift-closing count. For every currency it builds two CurrencyCountRow lists, one for
 * the final count and one for withdrawals, and keeps the total labels in step as rows change.
 * Pending is the shift's pending amount, captured once at construction, minus the converted sums
 * of both lists. The per-denomination amounts of all rows can be saved to and reloaded from a
 * CustomConfig record keyed by shift id, printed on the customer order printer, and written to the
 * application log. InitializeForm adds rows to both lists, so the constructor creates them before
 * calling Initialize.
 */
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Business.Entities;
using Warehouse.Business.Exceptions;
using Warehouse.Component;
using Warehouse.Data.Model;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.Widgets;
using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business.Translates;
using AccessRestrictions;
using App.Resources;

namespace App.ItemImages
{
    public partial class ShiftCountDialog : DialogBase
    {
        /// <summary>
        /// Snapshot of CurrentShift.Pending() taken in the constructor. Pending subtracts live row
        /// totals from it, so this baseline does not move while the dialog is open.
        /// </summary>
        private double originalPending;
        public List<CurrencyCountRow> CurrencyFinal { get; set; }
        public List<CurrencyCountRow> CurrencyWithdrawal { get; set; }

        public double TotalFinal
        {
            get
            {
                return CurrencyFinal.Sum(c => c.Total);
            }
        }

        public double TotalWithDrawal
        {
            get
            {
                return CurrencyWithdrawal.Sum(c => c.Total);
            }
        }

        /// <summary>
        /// For example, pending 500 with final rows summing to 300 and withdrawals of 150 gives 50
        /// still owed. A negative result means more was counted than was pending. Both sums are
        /// already converted by each row's exchange rate.
        /// </summary>
        public double Pending
        {
            get
            {
                return originalPending - TotalFinal - TotalWithDrawal;
            }
        }

        /// <summary>
        /// Keys are currency names, and Dictionary.Add throws on a repeated key, so names must be
        /// unique across rows. Each call returns a fresh summary. Exchange rates are recorded only
        /// from the final-count rows, while the withdrawal rows cover the same currency list.
        /// </summary>
        public ShiftCountSummary BuildSummary()
        {
            ShiftCountSummary p = new ShiftCountSummary();
            foreach (var c in CurrencyFinal)
            {
                p.FinalDic.Add(c.Currency.Name, c.ChooseMoneyPanel.GetAmounts());
                p.CurrencyRate.Add(c.Currency.Name, c.Currency.ExchangeRate);
            }
            foreach (var c in CurrencyWithdrawal)
            {
                p.WithdrawalDic.Add(c.Currency.Name, c.ChooseMoneyPanel.GetAmounts());
            }
            return p;
        }

        public Shift CurrentShift { get; set; }

        public ShiftCountDialog(Shift currentShift)
        {
            CurrentShift = currentShift;

            originalPending = CurrentShift.Pending();

            CurrencyFinal = new List<CurrencyCountRow>();
            CurrencyWithdrawal = new List<CurrencyCountRow>();

            Initialize ();
        }

        public override Gtk.Dialog DialogControl 
        {
            get {
                 return dlgShiftCount;
            }
        }

        [Gtk.Builder.Object] Gtk.Dialog dlgShiftCount;
        [Gtk.Builder.Object] protected Gtk.ScrolledWindow scrolledwindow1;
        [Gtk.Builder.Object] protected Gtk.Label lblCurrenciesFinal;
        [Gtk.Builder.Object] protected Gtk.Label lblCurrenciesWithdrawal;
        [Gtk.Builder.Object] protected Gtk.Box vbCurrenciesFinal;
        [Gtk.Builder.Object] protected Gtk.Box vbCurrenciesWithdrawal;
        [Gtk.Builder.Object] protected Gtk.Label lblPending;
        [Gtk.Builder.Object] protected Gtk.Label lblPendingValue;
        [Gtk.Builder.Object] protected Gtk.Label lblFinal;
        [Gtk.Builder.Object] protected Gtk.Label lblFinalValue;
        [Gtk.Builder.Object] protected Gtk.Label lblWithdrawal;
        [Gtk.Builder.Object] protected Gtk.Label lblWithdrawalValue;
        [Gtk.Builder.Object] Gtk.Button btnOK;
        [Gtk.Builder.Object] Gtk.Button btnCancel;
        [Gtk.Builder.Object] Gtk.Button btnSaveCount;
        [Gtk.Builder.Object] Gtk.Button btnLoadCount;
        [Gtk.Builder.Object] Gtk.Button btnPrintCount;
        
        protected override void InitializeForm() {
            ComponentHelper.LoadLocalGlade(this, "frmCountMoney", StringTable.GetString70());

            this.dlgShiftCount.Title= Translator.GetString(TranslatorKeys.CountMoneyDataEntry);
            this.lblCurrenciesFinal.Text = Translator.GetString (TranslatorKeys.FinalCount);
            this.lblCurrenciesWithdrawal.Text = Translator.GetString (TranslatorKeys.DailyRemove);
            this.lblPending.Text = Translator.GetString(TranslatorKeys.PendingForCounting);
            this.lblFinal.Text = Translator.GetString (TranslatorKeys.Count);
            this.lblWithdrawal.Text = Translator.GetString (TranslatorKeys.TheRetirementOfHand);
            // These labels start from the shift's own figures, and the row handlers overwrite them
            // once any amount changes.
            this.lblPendingValue.Text = Currency.ToString (CurrentShift.Pending());
            this.lblFinalValue.Text = Currency.ToString (CurrentShift.TotalFinal);
            this.lblWithdrawalValue.Text = Currency.ToString (0);

            scrolledwindow1.SetSizeRequest (-1, 300);
            btnOK.SetChildImage(FormHelper.LoadImage("ok-actions.svg", 24, 24));
            btnCancel.SetChildImage(FormHelper.LoadImage("quit-32x32.png", 24, 24));
            btnSaveCount.SetChildImage(FormHelper.LoadImage("document-save-as.svg", 24, 24));
            btnLoadCount.SetChildImage(FormHelper.LoadImage("document-open.svg", 24, 24));
            btnPrintCount.SetChildImage(FormHelper.LoadImage("print-32x32.png", 24, 24));

            btnSaveCount.Clicked += BtnSaveCount_Clicked;
            btnLoadCount.Clicked += BtnLoadCount_Clicked;
            btnPrintCount.Clicked += BtnPrintCount_Clicked;

            var currencies = Currency.GetAll();

            // When this restriction check returns true, the pending amount label is hidden, though
            // Pending is still computed, printed and logged.
            if (RestrictionChecks.RequireRestriction(RestrictionChecks.ShiftShowPendingQuantity, false, false))
            {
                this.lblPendingValue.Visible = false;
            }

            foreach (var current in currencies)
            {
                var value = 0.0;
                // Only the currency with Id 1 is prefilled with the shift's opening total. Every
                // other final-count row starts at zero.
                if (current.Id == 1)
                {
                    value = CurrentShift.TotalOpen;
                }
                var cb = new CurrencyCountRow(value, current, true);
                CurrencyFinal.Add(cb);
                cb.TotalChanged += Cb_TotalChanged;
                BoxPacking.PackStartClassic(vbCurrenciesFinal, cb, false, true, 1);
                var separator = new Separator(Orientation.Horizontal);
                separator.HeightRequest = 10;
                BoxPacking.PackStartClassic(vbCurrenciesFinal, separator, false, true, 1);
                separator.Show();
            }

            // Rows raise TotalChanged only on later edits, not for the amount given at
            // construction. The labels are therefore refreshed by hand when an opening total was
            // prefilled.
            if (CurrentShift.TotalOpen > 0)
                Cb_TotalChanged(null, null);

            // Withdrawal rows all start at zero and use a separate handler, which also restyles
            // the pending label.
            foreach (var current in currencies)
            {
                var cb = new CurrencyCountRow(0, current, true);
                CurrencyWithdrawal.Add(cb);
                cb.TotalChanged += Cb_TotalChangedConfirm;
                BoxPacking.PackStartClassic(vbCurrenciesWithdrawal, cb, false, true, 1);
                var separator = new Separator(Orientation.Horizontal);
                separator.HeightRequest = 10;
                BoxPacking.PackStartClassic(vbCurrenciesWithdrawal, separator, false, true, 1);
                separator.Show();
            }
            base.InitializeForm();
            InitializeFormStrings();

            // Writes the count to the application log each time the dialog window is hidden.
            this.dlgShiftCount.Hidden += DlgShiftCount_Hidden;
        }

        private void DlgShiftCount_Hidden(object sender, EventArgs e)
        {
            Log();
        }

        void BtnSaveCount_Clicked(object sender, EventArgs e)
        {
            // Only one count
            var counts = CustomConfig.Get<ShiftCountRecord>(ShiftCountRecord.DEFAULT_CATEGORY_NAME, CurrentShift.Id.ToString(), TemporalConfigTitle);
            // Deleting the first stored record before committing keeps a save from adding a second
            // record under the same shift id.
            if (counts.Length > 0 && counts[0] != null)
                CustomConfig.Delete(counts[0].Id);
            
            var entity = new ShiftCountRecord();
            entity.Resumen = BuildSummary();
            // The record stores each row's panel amounts from BuildSummary, under the default
            // category and keyed by the shift id.
            CustomConfig.CommitChanges(new[]
            {
                entity, null, null
            }, ShiftCountRecord.DEFAULT_CATEGORY_NAME, CurrentShift.Id.ToString());
        }

        void BtnLoadCount_Clicked(object sender, EventArgs e)
        {
            var counts = CustomConfig.Get<ShiftCountRecord>(ShiftCountRecord.DEFAULT_CATEGORY_NAME, CurrentShift.Id.ToString(), TemporalConfigTitle);
            
            // Only the first stored record is read. Rows are matched to saved entries by currency
            // name, and saved names with no matching row are skipped.
            if (counts.Length > 0)
            {
                foreach (var current in CurrencyFinal)
                {
                    foreach (var kvp in counts[0].Resumen.FinalDic)
                    {
                        if (current.Currency.Name.Equals(kvp.Key))
                            current.LoadDenominations(kvp.Value);
                    }
                }
                foreach (var current in CurrencyWithdrawal)
                {
                    foreach (var kvp in counts[0].Resumen.WithdrawalDic)
                    {
                        if (current.Currency.Name.Equals(kvp.Key))
                            current.LoadDenominations(kvp.Value);
                    }
                }
            }
        }
        
        void Cb_TotalChanged(object sender, EventArgs e)
        {
            // Assigning Text replaces any bold or colored markup that the withdrawal handler set
            // on the pending value.
            lblFinalValue.Text = Currency.ToString(TotalFinal);
            lblPendingValue.Text = Currency.ToString(Pending);
        }

        void Cb_TotalChangedConfirm(object sender, EventArgs e)
        {
            lblWithdrawalValue.Text = Currency.ToString(TotalWithDrawal);
            // Pending is restyled only once a withdrawal is entered. With zero withdrawals, the
            // label keeps the plain text from the final-count handler.
            if (TotalWithDrawal > 0)
            {
                var pending = Pending;
                var style = new PangoStyle(){Bold = true, Size = PangoStyle.TextSize.Large};
                // For example, pending 500 minus 300 final and 150 withdrawn leaves 50, shown in
                // red as owed. Pending 500 minus 400 and 120 gives -20, shown in black as a
                // balance for the cashier, with the sign dropped by Math.Abs.
                if (pending > 0)
                {
                    style.Color = Colors.Red;
                    this.lblPending.Markup = style.GetMarkup(Translator.GetString(TranslatorKeys.OutstandingBalance));
                }
                else
                {
                    style.Color = Colors.Black;
                    this.lblPending.Markup = style.GetMarkup(Translator.GetString(TranslatorKeys.BalanceInFavorOfTheCashier));
                }
                this.lblPendingValue.Markup = style.GetMarkup(Currency.ToString(Math.Abs(pending)));
            }
        }

        protected override void InitializeFormStrings ()
        {
            btnOK.SetChildLabelText(Translator.GetString(Translator.GetString(TranslatorKeys.Save)));
            btnCancel.SetChildLabelText(Translator.GetString(Translator.GetString(TranslatorKeys.Cancel)));
            btnSaveCount.SetChildLabelText(Translator.GetString(TranslatorKeys.SaveData));
            btnLoadCount.SetChildLabelText(Translator.GetString(TranslatorKeys.LoadData));
            btnPrintCount.SetChildLabelText(Translator.GetString(TranslatorKeys.Print));
        }

        [UsedImplicitly]
        protected void btnOK_Clicked (object o, EventArgs args)
        {
            // Closing is refused while orders are open, unless the current shift settings profile
            // allows closing with open tables.
            if (!ShiftSettingsProfileDB.CurrentProfile(false).AllowCloseWithOpenTable && ShellState.AllOrders.Count > 0)
            {
                MessageError.ShowDialog(Translator.GetString(TranslatorKeys.CannotCloseShift), ErrorSeverity.Error);
                return;
            }

            // Only an explicit No stops here; any other answer goes on to respond Ok.
            if ((ResponseType)Message.ShowQuestionDialog(Translator.GetString(TranslatorKeys.CloseShiftQuestion), string.Format(Translator.GetString(TranslatorKeys.PendingIn)), TemporalConfigTitle, "Turno") == ResponseType.No)
                return;

            dlgShiftCount.Respond(ResponseType.Ok);
        }

        [UsedImplicitly]
        protected void btnCancel_Clicked (object o, EventArgs args)
        {
            dlgShiftCount.Respond(ResponseType.Cancel);
            Log();
        }

        /// <summary>
        /// Records the shift user's name, final total, pending and withdrawal total, attributed to
        /// the logged-in user. Any exception is caught and recorded as a detailed message, so a
        /// logging failure does not propagate out of the close handlers.
        /// </summary>
        private void Log()
        {
            try
            {
                ApplicationLogEntry.AddNew(
                    string.Format(
                        Translator.GetString(TranslatorKeys.UserValueTotalFinalValuePendingValueRetired),
                        User.Cache.GetById(CurrentShift.UserId).Name, TotalFinal, Pending, TotalWithDrawal),
                    BusinessDomain.LoggedUser.Id);
            }
            catch (Exception ex)
            {
                ApplicationLogEntry.AddNewDetailedMessage(Translator.GetString(TranslatorKeys.AttemptingToAuditShiftClosure) + ex.Message);
            }
        }
        
        void BtnPrintCount_Clicked (object sender, EventArgs e)
        {
            var title = Translator.GetString(TranslatorKeys.ArqueoTurno);
            var lines = GetLines(title);
            // Lines are built before the printer command runs. Inside the callback, the customer
            // order printer is used if it is a cash receipt printer or a kitchen printer, and
            // nothing is printed for any other type.
            BusinessDomain.DeviceManager.TryReceiptPrinterCommand(errorResponse =>
            {
                var dm = BusinessDomain.DeviceManager;
                if (dm.CustomerOrderPrinter is ICashReceiptPrinterController printer)
                    PrintWorker(dm, printer, lines.ToArray(), title);
                else if (dm.CustomerOrderPrinter is IKitchenPrinterController kitchenPrinter)
                    PrintWorker(dm, kitchenPrinter, lines.ToArray(), title);
            }, false);
        }

        private List<KeyValuePair<string,string>> GetLines(string title)
        {
            var lines = new List<KeyValuePair<string, string>>();
            // Each line is a label and value pair. Heading lines pair their text with the fixed
            // TemporalConfigTitle string.
            lines.Add(new KeyValuePair<string, string>(title, TemporalConfigTitle));
            lines.Add(new KeyValuePair<string, string>(Translator.GetString(TranslatorKeys.Open), CurrentShift.DateTimeOpen.ToString(TranslationConstants.DateTimeFormat)));
            lines.Add(new KeyValuePair<string, string>(Translator.GetString(TranslatorKeys.ClosingDate), DateTime.Now.ToString(TranslationConstants.DateTimeFormat)));
            lines.Add(new KeyValuePair<string, string>(Translator.GetString(TranslatorKeys.PdvCashRegister), Warehouse.Business.Entities.Location.Cache.GetById(CurrentShift.LocationId).Name));
            lines.Add(new KeyValuePair<string, string>(TranslatorConstants.LinePointsWithSpaces, TranslatorConstants.LinePointsWithSpaces));
            lines.Add(new KeyValuePair<string, string>(Translator.GetString(TranslatorKeys.Count), TemporalConfigTitle));
            var r = BuildSummary();
            foreach (var am in r.FinalDic)
            {
                foreach (var th in am.Value)
                {
                    // Each denomination line keys on the currency name and denomination joined by
                    // the separator constant, with the stored amount from the summary as its
                    // value.
                    lines.Add(new KeyValuePair<string, string>(am.Key + TranslatorConstants.SemicolonWithSpaces + th.Key,th.Value.ToString()));
                }
            }
            lines.Add(new KeyValuePair<string, string>(Translator.GetString(TranslatorKeys.Total),Currency.ToString(TotalFinal)));
            lines.Add(new KeyValuePair<string, string>(TranslatorConstants.LinePointsWithSpaces, TranslatorConstants.LinePointsWithSpaces));
            lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString97()), TemporalConfigTitle));
            foreach (var am in r.WithdrawalDic)
            {
                foreach (var th in am.Value)
                {
                    lines.Add(new KeyValuePair<string, string>(am.Key + TranslatorConstants.SemicolonWithSpaces + th.Key, th.Value.ToString()));
                }
            }
            lines.Add(new KeyValuePair<string, string>(Translator.GetString(TranslatorKeys.Total), Currency.ToString(TotalWithDrawal)));
            lines.Add(new KeyValuePair<string, string>(TranslatorConstants.LinePointsWithSpaces, TranslatorConstants.LinePointsWithSpaces));
            // Unlike the on-screen label, the printed pending keeps its sign, so an excess count
            // appears as a negative amount.
            lines.Add(new KeyValuePair<string, string>(Translator.GetString(TranslatorKeys.TheBalanceInFavorOfThe), Currency.ToString(Pending)));
            return lines;
        }


        /// <summary>
        /// Serves as the config title for the save and load lookups, and as the value printed
        /// beside section headings.
        /// </summary>
        string TemporalConfigTitle=> "TEMPORAL CONFIG";
    }
}
