/*
 * Shows a modal dialog listing waybill entries for a chosen number of recent days, optionally only
 * pending and failed ones, and lets the user send, retry, cancel or open the PDF of the selected
 * entry. Changing either filter calls Reload, which refills `rows` from RsGeWaybill.GetList and
 * rebuilds the list widget in the same order. Because of that shared order, Selected maps the
 * selected list row back to its entry by index. Selection changes drive UpdateButtons, and each
 * action hands off to RsGeActions or RsGeLauncher and reloads afterwards.
 */
using System;
using System.Collections.Generic;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Operations;
using Warehouse.Business.RsGe;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace ValtaTro.RsGe
{
    public class RsGeWaybillsDialog : DialogBase
    {
        public override Dialog DialogControl { get { return this.dlg; } }

        private Dialog dlg;
        private ListBox list;
        private CheckButton chkProblems;
        private SpinButton spbDays;
        private Label lblEmpty;
        private Button btnRetry;
        private Button btnCancel;
        private Button btnPdf;
        private Button btnRunNow;
        /// <summary>
        /// Holds the loaded entries in the same order as the list rows, so a list row index is also
        /// an index into this list.
        /// </summary>
        private readonly List<RsGeWaybill> rows = new List<RsGeWaybill>();

        public RsGeWaybillsDialog()
        {
            Initialize();
        }

        protected override void InitializeForm()
        {
            // TransientFor is left null when there is no main form, so the dialog then has no
            // parent window.
            dlg = new Dialog()
            {
                Modal = true,
                TransientFor = PresentationDomain.MainForm != null ? PresentationDomain.MainForm.Window : null,
                Title = RsGeActions.Title,
                DefaultWidth = 860,
                DefaultHeight = 560
            };

            Box box = new Box(Orientation.Vertical, 8);
            box.MarginTop = 12;
            box.MarginBottom = 12;
            box.MarginStart = 12;
            box.MarginEnd = 12;
            box.Vexpand = true;

            Box filters = new Box(Orientation.Horizontal, 8);
            filters.Append(new Label(Translator.GetString("Last days:")));
            // Allows 1 to 366 days and starts at 30. Every change reloads the list at once.
            spbDays = new SpinButton(1, 366, 1) { Name = "spbRsGeDays", Value = 30 };
            spbDays.ValueChanged += (o, e) => Reload();
            filters.Append(spbDays);
            chkProblems = new CheckButton()
            {
                Name = "chkRsGeProblems",
                Label = Translator.GetString("Only pending and with errors")
            };
            chkProblems.Toggled += (o, e) => Reload();
            filters.Append(chkProblems);
            box.Append(filters);

            list = new ListBox() { SelectionMode = SelectionMode.Single };
            list.RowSelected += (o, e) => UpdateButtons();
            // Reload shows this label only when no entries were loaded.
            lblEmpty = new Label(Translator.GetString("There are no waybills in this period.")) { MarginTop = 24 };
            lblEmpty.AddCssClass("axis-muted");
            box.Append(lblEmpty);
            box.Append(new ScrolledWindow()
            {
                Child = list,
                Vexpand = true,
                HasFrame = true,
                HscrollbarPolicy = PolicyType.Never
            });

            Box buttons = new Box(Orientation.Horizontal, 6);
            btnRunNow = new Button()
            {
                Label = Translator.GetString("Send now"),
                TooltipText = Translator.GetString("Sends the pending waybills now instead of waiting for the next automatic round")
            };
            // Before the launcher runs, every failed entry currently loaded is requested again
            // with its own action. Because the filters decide what is loaded, failed entries
            // outside the shown period are not re-queued. The button stays disabled until the
            // launcher's callback enables it again and reloads.
            btnRunNow.Clicked += (o, e) =>
            {
                // When RsGeActions.CheckConfigured returns false, nothing is queued or run.
                if (!RsGeActions.CheckConfigured())
                    return;
                foreach (RsGeWaybill row in rows)
                    if (row.Failed)
                        RsGeWaybill.Request(row.OperationType, row.Acct, row.LocationId, row.Action);
                btnRunNow.Sensitive = false;
                RsGeLauncher.RunNow(delegate
                {
                    btnRunNow.Sensitive = true;
                    Reload();
                });
            };
            buttons.Append(btnRunNow);
            Box spacer = new Box(Orientation.Horizontal, 0);
            spacer.Hexpand = true;
            buttons.Append(spacer);
            btnRetry = new Button() { Label = Translator.GetString("Send / retry") };
            btnRetry.Clicked += BtnRetry_Click;
            buttons.Append(btnRetry);
            btnCancel = new Button() { Label = Translator.GetString("Cancel waybill") };
            btnCancel.Clicked += (o, e) =>
            {
                // Reload is passed to Cancel as a callback, and it is also called at once when
                // Cancel returns true.
                if (RsGeActions.Cancel(Selected, Reload))
                    Reload();
            };
            buttons.Append(btnCancel);
            btnPdf = new Button() { Label = "PDF" };
            btnPdf.Clicked += (o, e) => RsGeActions.ShowPdf(Selected);
            buttons.Append(btnPdf);
            Button btnClose = new Button() { Label = Translator.GetString("Close") };
            btnClose.Clicked += (o, e) => dlg.Respond(ResponseType.Close);
            buttons.Append(btnClose);
            box.Append(buttons);

            dlg.ContentArea.Append(box);
            base.InitializeForm();
            Reload();
        }

        protected override void InitializeFormStrings()
        {
        }

        private RsGeWaybill Selected
        {
            get
            {
                // With no selected row the index becomes -1, so the property returns null.
                int index = list.SelectedRow?.Index ?? -1;
                // The bounds check returns null for any index that has no matching entry, for
                // example index 3 when only 3 entries are loaded.
                return index >= 0 && index < rows.Count ? rows[index] : null;
            }
        }

        private void Reload()
        {
            try
            {
                // If GetList throws, `rows` stays empty after the clear, so the error is logged
                // and the dialog shows the empty label.
                this.rows.Clear();
                // The start is today plus (1 − days) and the end is tomorrow. With the default of
                // 30 the start is 29 days before today, and with 1 it is today.
                this.rows.AddRange(RsGeWaybill.GetList(DateTime.Today.AddDays(1 - spbDays.ValueAsInt), DateTime.Today.AddDays(1), chkProblems.Active));
            }
            catch (Exception ex)
            {
                ErrorHandling.LogException(ex, ErrorSeverity.Error);
            }

            ListBoxRow row;
            // Removes index 0 until the list is empty, then appends one row per entry in `rows`
            // order.
            while ((row = list.GetRowAtIndex(0)) != null)
                list.Remove(row);
            foreach (RsGeWaybill item in this.rows)
                list.Append(CreateRow(item));
            lblEmpty.Visible = this.rows.Count == 0;
            // The buttons are recomputed because the widgets that matched the old selection have
            // been replaced.
            UpdateButtons();
        }

        private static Widget CreateRow(RsGeWaybill row)
        {
            // Row 0 holds four columns: document name, creation time, waybill number and state.
            // When there is an error, its text takes row 1 and spans all four columns.
            Grid grid = new Grid()
            {
                ColumnSpacing = 12,
                RowSpacing = 2,
                MarginTop = 6,
                MarginBottom = 6,
                MarginStart = 8,
                MarginEnd = 8
            };
            Label number = new Label(WaybillBuilder.DocumentName(row.OperationType, row.Acct)) { Xalign = 0 };
            number.Hexpand = true;
            grid.Attach(number, 0, 0, 1, 1);
            // The date cell is left empty when CreatedAt has no value.
            Label date = new Label(row.CreatedAt.HasValue ? BusinessDomain.GetFormattedDate(row.CreatedAt.Value) + " " + row.CreatedAt.Value.ToString("HH:mm") : string.Empty) { Xalign = 0, WidthChars = 16 };
            grid.Attach(date, 1, 0, 1, 1);
            Label waybill = new Label(row.WaybillNumber ?? string.Empty) { Xalign = 0, WidthChars = 14, Selectable = true };
            grid.Attach(waybill, 2, 0, 1, 1);
            Label state = new Label(RsGeActions.StateText(row)) { Xalign = 0, WidthChars = 12 };
            if (row.Failed)
                state.AddCssClass("error");
            grid.Attach(state, 3, 0, 1, 1);
            if (!string.IsNullOrEmpty(row.LastError))
            {
                string text = row.LastError;
                // The next attempt time is added only for pending entries that have one.
                if (row.Pending && row.NextAttempt.HasValue)
                    text += " · " + string.Format(Translator.GetString("next attempt at {0}"), row.NextAttempt.Value.ToString("HH:mm"));
                Label error = new Label(text) { Xalign = 0, Wrap = true };
                error.AddCssClass("axis-muted");
                grid.Attach(error, 0, 1, 4, 1);
            }
            return grid;
        }

        private void UpdateButtons()
        {
            RsGeWaybill row = Selected;
            bool purchase = row != null && row.OperationType == OperationType.Purchase;
            // Failed rows other than a failed cancel can be retried. Otherwise only non-purchase
            // send entries in Added, Temporary or Sent state can be sent again.
            this.btnRetry.Sensitive = row != null && ((row.Failed && row.Action != RsGeAction.Cancel) ||
                (!purchase && row.Action == RsGeAction.Send && (row.State == RsGeState.Added ||
                row.State == RsGeState.Temporary || row.State == RsGeState.Sent)));
            // Cancelling needs a non-purchase entry already on the server (Sent, Confirmed or
            // Returned) that is not itself a cancel request, unless that cancel failed.
            this.btnCancel.Sensitive = row != null && !purchase && (row.Action != RsGeAction.Cancel || row.Failed) &&
                (row.State == RsGeState.Sent || row.State == RsGeState.Confirmed || row.State == RsGeState.Returned);
            // The PDF needs a positive waybill id, and it is not offered for entries in Temporary
            // state.
            this.btnPdf.Sensitive = row != null && row.WaybillId > 0 && row.State != RsGeState.Temporary;
        }

        private void BtnRetry_Click(object sender, EventArgs e)
        {
            RsGeWaybill row = Selected;
            if (row == null)
                return;
            // A partner id is looked up only for sales. Other operation types, or a sale that
            // GetById does not return, pass 0.
            Sale sale = row.OperationType == OperationType.Sale ? Sale.GetById(row.Acct) : null;
            long partnerId = sale != null ? sale.PartnerId : 0;
            // Reload is given to Send as a callback and is also called right after, so the list is
            // refreshed as soon as Send returns.
            RsGeActions.Send(row.OperationType, row.Acct, row.LocationId, partnerId, Reload);
            Reload();
        }
    }
}
