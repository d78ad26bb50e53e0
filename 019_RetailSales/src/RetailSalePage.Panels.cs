/*
 * Builds three panels of the retail sale page and handles the actions behind them: the action
 * toolbar, the note editor and the partner/discount/VAT summary group. It also turns the current
 * sale into a retail transfer and refreshes the summary labels and the customer screen. Each
 * builder creates its buttons, registers them in the shared buttons list and stores them in page
 * fields. Handlers and refresh methods later read those fields, so the builders must run before
 * RefreshTotals, UpdateDiscountLabel, SaveRowNote or SendToTransferOrder touch lblAmount,
 * lblTotal, lblDiscountValue, btnTaxVAT or txtNote. Secondary actions such as drafts, sales,
 * refund, transfer order and clear-all on compact screens are not packed into the toolbar; they
 * sit in drop-down menus hung off toolbar buttons.
 */
using System;
using System.Linq;
using Gtk;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Display;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Component;
using Warehouse.Component.ListView;
using Warehouse.Component.MVC;
using Warehouse.Data;
using Warehouse.FrontOffice.Common;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.Operations;

using static Retail.Sales.AppContext;
using static App.Text.TextTable;
using static Warehouse.Business.Entities.PriceType;
using static Warehouse.Component.PangoStyle;
using static Warehouse.Presentation.FormHelper;
using static Warehouse.Business.Translator;
using Currency = Warehouse.Business.Entities.Currency;

namespace Retail.Sales
{
    public partial class RetailSalePage : PageBase
    {
        /// <summary>
        /// Creates every toolbar button and wires its click handler and access-right name. Only a
        /// subset goes into the horizontal box; the rest is reachable through DropDownMenu entries
        /// on btnSaveDraft, btnClearRow and btnFinishOperation.
        /// </summary>
        private AxisGroup BuildToolbar()
        {
            Box toolbarBox = new Box(Orientation.Horizontal, 2) { Homogeneous = true };

            // The icon reflects whether a shift is open when the toolbar is built. The shift
            // button itself is packed only on non-compact screens.
            Image shiftIcon = GetIcon(!IsShiftOpen() ? GetString120() : GetString119(), ToolbarIconSize, ToolbarIconSize);
            btnShift = new AxisButton(shiftIcon) { Name = AccessRights.Shift };
            btnShift.DrawBackground = true;
            btnShift.OpaqueBackground = false;
            // Enabled comes from the access right whose key is also used as the button Name, so
            // the same string drives both lookup and identification.
            btnShift.Enabled = AccessRights.HasAccess(btnShift.Name);
            btnShift.Clicked += OnShiftClicked;

            btnSaveDraft = new AxisButton(GetIcon(GetString121(), ToolbarIconSize, ToolbarIconSize));
            btnSaveDraft.DrawBackground = true;
            btnSaveDraft.OpaqueBackground = false;
            btnSaveDraft.Child.SetForegroundCss(StateType.Selected, new Gdk.Color(0, 0, 0));
            btnSaveDraft.Child.SetForegroundCss(StateType.Normal, new Gdk.Color(255, 255, 255));
            btnSaveDraft.TooltipText = GetString(GetString122(), null);
            btnSaveDraft.Enabled = AccessRights.HasAccess(AccessRights.SaveDraft);
            btnSaveDraft.Clicked += OnSaveClicked;
            btnSaveDraft.ShowPopupOnDisable = true;
            btnSaveDraft.Name = AccessRights.SaveDraft;
            buttons.Add(btnSaveDraft);

            // The drafts button is never packed into the toolbar; it becomes the child of the
            // first entry in the save-draft drop-down menu.
            btnShowDrafts = new AxisButton(GetIcon(GetString123(), 48, 48), GetString(GetString124(), null))
            {
                TooltipText = GetString(GetString124(), null),
                Name = AccessRights.ShowDraft,
                Enabled = AccessRights.HasAccess(AccessRights.ShowDraft)
            };
            btnShowDrafts.GtkLabel.Xalign = 0.05f;
            btnShowDrafts.GtkLabel.Yalign = 0.5f;
            btnShowDrafts.GtkLabel.Markup = FormatMarkup(btnShowDrafts.Label, TextSize.Subtitle);
            btnShowDrafts.Clicked += OnChooseDraftClicked;
            buttons.Add(btnShowDrafts);

            Gtk.Menu menu = new Gtk.Menu();
            MenuItem item = new MenuItem();
            item.SetSizeRequest(300, 64);
            item.Child = btnShowDrafts;
            item.Activated += OnShowDraftsClick;
            menu.Append(item);

            // The sale-browsing entry is added only when access is granted, so the save-draft menu
            // holds either one or two entries.
            if (AccessRights.HasAccess(GetString125()))
            {
                btnShowSale = new AxisButton(GetIcon(GetString123(), 48, 48), GetString(GetString126(), null))
                {
                    TooltipText = GetString(GetString126(), null),
                    Name = AccessRights.EditSale
                };
                btnShowSale.GtkLabel.Xalign = 0.05f;
                btnShowSale.GtkLabel.Yalign = 0.5f;
                btnShowSale.GtkLabel.Markup = FormatMarkup(btnShowSale.Label, TextSize.Subtitle);
                btnShowSale.Clicked += OnChooseSaleClicked;
                buttons.Add(btnShowSale);

                // The item variable is reused here, so after this block it refers to the last menu
                // entry created: the sale entry if access was granted, otherwise the drafts entry.
                item = new MenuItem();
                item.SetSizeRequest(300, 64);
                item.Child = btnShowSale;
                item.Activated += OnShowSaleClick;
                menu.Append(item);
            }

            btnSaveDraft.DropDownMenu = menu;


            btnClearRow = new AxisButton(GetIcon(GetString127(), ToolbarIconSize, ToolbarIconSize));
            btnClearRow.DrawBackground = true;
            btnClearRow.OpaqueBackground = false;
            btnClearRow.TooltipText = GetString(GetString128(), null);
            btnClearRow.Name = AccessRights.DeleteRow;
            btnClearRow.Clicked += OnCloseSaleClicked;
            buttons.Add(btnClearRow);


            // On a non-compact screen the wide button from OperationFormBase is used and packed
            // directly into the toolbar. On a compact screen it is replaced by a labelled button
            // that lives only inside the clear-row drop-down menu.
            btnClearAllRows = OperationFormBase.CreateWideButton();

            if (CompactScreen)
            {
                btnClearAllRows = new AxisButton(GetIcon(GetString129(), 48, 48), GetString(GetString130(), null));
                btnClearAllRows.GtkLabel.Xalign = 0.05f;
                btnClearAllRows.GtkLabel.Yalign = 0.5f;
                btnClearAllRows.GtkLabel.Markup = FormatMarkup(btnClearAllRows.Label, TextSize.Subtitle);

                clearAllRowsItem = new MenuItem();
                clearAllRowsItem.SetSizeRequest(300, 64);
                clearAllRowsItem.Child = btnClearAllRows;
                clearAllRowsItem.Activated += OnClearAllClick;

                Gtk.Menu dropMenu = new Gtk.Menu();
                dropMenu.Append(clearAllRowsItem);

                btnClearRow.DropDownMenu = dropMenu;
            }

            // The tooltip, background, name and click handler below apply to whichever of the two
            // clear-all buttons was kept.
            btnClearAllRows.TooltipText = GetString(GetString130(), null);
            btnClearAllRows.DrawBackground = true;
            btnClearAllRows.OpaqueBackground = false;
            btnClearAllRows.Name = AccessRights.DeleteAllRows;
            btnClearAllRows.Clicked += OnNewSaleClicked;
            buttons.Add(btnClearAllRows);

            // The finish button is built for the payment type named by ShiftDefaultPaymentType in
            // the shift profile. Its DropDownMenu later receives the refund and transfer-order
            // entries.
            btnFinishOperation = FinishButtonCreate(PaymentType.Cache.GetById(ShiftSettingProfile.ShiftDefaultPaymentType), false);
            btnFinishOperation.Clicked += OnFinishOperationClicked;
            btnFinishOperation.Enabled = AccessRights.HasAccess(AccessRights.SalesTouchFinishOperation);
            btnFinishOperation.ShowPopupOnDisable = true;
            btnFinishOperation.Name = AccessRights.SalesTouchFinishOperation;
            buttons.Add(btnFinishOperation);


            btnRefund = new AxisButton(GetIcon(GetString131(), 48, 48), GetString42())
            {
                TooltipText = GetString(GetString42(), null),
                OpaqueBackground = false,
                DrawBackground = false,
                Enabled = true
            };
            // The Enabled = true set in the initializer is overridden here by the sale-return
            // access check.
            btnRefund.Enabled = AccessRights.HasAccess(AccessRights.SaleReturn);
            btnRefund.Name = AccessRights.SaleReturn;
            btnRefund.GtkLabel.Xalign = 0f;
            btnRefund.GtkLabel.Yalign = 0.5f;
            btnRefund.GtkLabel.Markup = FormatMarkup(GetString(GetString42(), null), TextSize.Subtitle);
            btnRefund.Child.SetForegroundCss(StateType.Selected, new Gdk.Color(0, 0, 0));
            btnRefund.Child.SetForegroundCss(StateType.Normal, new Gdk.Color(255, 255, 255));
            btnRefund.Clicked += OnRefundButtonClicked;
            btnRefund.SetSizeRequest(-1, 64);

            MenuItem refundItem = new MenuItem();
            refundItem.Add(btnRefund);
            // The menu entry's sensitivity follows the same access right, so the entry cannot be
            // activated when the embedded button is disabled.
            refundItem.Sensitive = AccessRights.HasAccess(AccessRights.SaleReturn);
            refundItem.Activated += OnRefundClick;

            item.SetSizeRequest(-1, 64);
            btnFinishOperation.DropDownMenu.Add(refundItem);

            buttons.Add(btnRefund);


            // The transfer-order entry mirrors the refund entry: its button is placed inside a
            // menu item in the finish button's drop-down, and its sensitivity is tied to the
            // TransferOrder right.
            btnTransferOrder = new AxisButton(GetIcon(GetString132(), 48, 48), GetString133())
            {
                TooltipText = GetString(GetString134(), null),
                OpaqueBackground = false,
                DrawBackground = false,
                Enabled = true
            };
            btnTransferOrder.Enabled = AccessRights.HasAccess(AccessRights.TransferOrder);
            btnTransferOrder.Name = AccessRights.TransferOrder;
            btnTransferOrder.GtkLabel.Xalign = 0f;
            btnTransferOrder.GtkLabel.Yalign = 0.5f;
            btnTransferOrder.GtkLabel.Markup = FormatMarkup(GetString(GetString134(), null), TextSize.Subtitle);
            btnTransferOrder.Child.SetForegroundCss(StateType.Selected, new Gdk.Color(0, 0, 0));
            btnTransferOrder.Child.SetForegroundCss(StateType.Normal, new Gdk.Color(255, 255, 255));
            btnTransferOrder.Clicked += SendToTransferOrder;
            btnTransferOrder.SetSizeRequest(-1, 64);

            MenuItem transferItem = new MenuItem();
            transferItem.Add(btnTransferOrder);
            transferItem.Sensitive = AccessRights.HasAccess(AccessRights.TransferOrder);
            transferItem.Activated += OnTransferOrderClick;
            btnFinishOperation.DropDownMenu.Add(transferItem);

            buttons.Add(btnTransferOrder);


            // The packing order is shift, save draft, clear row, clear all and finish. On a
            // compact screen only save draft, clear row and finish appear.
            if (!CompactScreen)
            {
                toolbarBox.PackStart(btnShift, true, true, 0);
            }

            toolbarBox.PackStart(btnSaveDraft, true, true, 0);
            toolbarBox.PackStart(btnClearRow, true, true, 0);

            if (!CompactScreen)
            {
                toolbarBox.PackStart(btnClearAllRows, true, true, 0);
            }

            toolbarBox.PackStart(btnFinishOperation, true, true, 0);

            AxisGroup axisGroup = new AxisGroup();
            axisGroup.Add(toolbarBox);

            return axisGroup;
        }

        /// <summary>
        /// Converts the named lines of the current sale into a RetailTransfer operation aimed at
        /// the discount location. After the user confirms, it commits the transfer and resets the
        /// page to an empty sale with the default partner.
        /// </summary>
        private void SendToTransferOrder(object s, EventArgs t)
        {
            // If the user lacks the TransferOrder right, the method returns before anything is
            // built.
            if (AccessRights.IsRestricted(AccessRights.TransferOrder, true, false))
            {
                return;
            }

            // A sale whose details all have blank item names, for example only the empty entry
            // row, is treated as empty and leaves without a dialog.
            if (!saleOperation.Details.Any(detail => !string.IsNullOrWhiteSpace(detail.ItemName)))
            {
                return;
            }

            TransferOperation retailTransfer = new TransferOperation();
            // Populate copies data from the sale first. The fields set next override what was
            // copied, so this order matters.
            retailTransfer.Populate(saleOperation);
            retailTransfer.TimeStamp = BusinessDomain.Now;
            retailTransfer.OperationType = OperationType.RetailTransfer;
            retailTransfer.LocationId = 1;
            // The null-conditional leaves TargetLocation null when no cached location matches
            // DiscountLocationId, while the id is still stored.
            retailTransfer.TargetLocation = Location.Cache.GetById(stItems.DiscountLocationId)?.Name;
            retailTransfer.TargetLocationId = stItems.DiscountLocationId;
            retailTransfer.Note = txtNote.Buffer.Text;
            retailTransfer.Id = -1;

            // Blank rows are skipped just as in the emptiness check, so each sale line that has an
            // item name produces exactly one transfer line.
            foreach (SaleDetail detail in saleOperation.Details)
            {
                if (string.IsNullOrWhiteSpace(detail.ItemName))
                {
                    continue;
                }

                TransferDetail transferDetail = retailTransfer.AddNewDetail();

                transferDetail.ItemName = detail.ItemName;
                // The picked item is preferred over the detail's item, and the price is evaluated
                // against the page's resolved price group.
                transferDetail.ItemEvaluate(detail.PickedItem ?? detail.Item, ResolvePriceGroup(), false);
                transferDetail.Quantity = detail.Quantity;
                transferDetail.TimeStamp = retailTransfer.TimeStamp;
            }

            // Confirmation is asked only after the transfer is fully built. Cancelling discards it
            // uncommitted and leaves the sale on screen untouched.
            DialogResponse response = new MessageOkCancel(GetString(GetString135(), null), string.Empty, GetString(GetString136(), null), GetString56()).Run();

            if (response != DialogResponse.Ok)
            {
                return;
            }

            retailTransfer.Commit();

            // After the commit the page is reset: default partner, redrawn grid, no loaded sale,
            // refreshed totals and focus back on the grid.
            SetPartner(RetailDefaultPartner);

            retailGrid.Hide();
            retailGrid.ShowAll();

            LoadSale(null);

            RefreshTotals();
            FocusRetailGrid();

            OperationFormBase.openFiscalParameter = GetString40();
        }

        /// <summary>
        /// Builds the note row: a caption and a word-wrapping editable TextView wrapped in a group.
        /// txtNote is kept as a field because SaveRowNote and SendToTransferOrder read its buffer
        /// text.
        /// </summary>
        private Box BuildNotePanel()
        {
            Box box = new Box(Orientation.Horizontal, 0);

            Label lblNotes = new Label();
            lblNotes.SetFontCss(ExtraFonts.FromString(GetString107()));
            lblNotes.Markup = FormatMarkup(GetString(GetString137(), null), TextSize.Subtitle);
            lblNotes.SetSizeRequest(-1, 50);

            txtNote = new TextView { Name = GetString138() };
            txtNote.SetFontCss(ExtraFonts.FromString(GetString139()));
            txtNote.Editable = txtNote.CursorVisible = true;
            txtNote.WrapMode = WrapMode.Word;
            txtNote.Valign = Align.Fill;
            txtNote.TopMargin = txtNote.BottomMargin = 8;
            txtNote.LeftMargin = txtNote.RightMargin = 6;
            txtNote.KeyReleaseEvent += OnKeyReleased;

            // The on-screen keyboard is scaled to 0.8 on compact screens. Attach can return null,
            // in which case keyboard edits raise no refresh request.
            AxisKeyboard kb = AxisKeyboard.Attach(txtNote, CompactScreen ? 0.8 : 1, true);

            if (kb != null)
            {
                kb.Edited += OnRefreshRequested;
            }

            Box notesBox = new Box(Orientation.Horizontal, 5);
            notesBox.PackStart(lblNotes, false, false, 0);
            Widget txtNoteWrapper = txtNote.Field();
            txtNoteWrapper.MarginTop = txtNoteWrapper.MarginBottom = 4;
            txtNoteWrapper.MarginEnd = 4;
            notesBox.PackStart(txtNoteWrapper, true, true, 0);

            AxisGroup frame = new AxisGroup();
            frame.Add(notesBox);

            box.PackStart(frame, true, true, 0);

            return box;
        }

        /// <summary>
        /// Stores the note text on the sale detail under the grid's focused row. A focused row
        /// outside the details list, such as -1 with no focus, or a row index equal to Count, is
        /// ignored.
        /// </summary>
        private void SaveRowNote()
        {
            int curRow = retailGrid.FocusedCell.Row;

            if (curRow < 0 || curRow >= saleOperation.DetailsBase.Count)
            {
                return;
            }

            saleOperation.DetailsBase[curRow].Note = txtNote.Buffer.Text;
        }

        /// <summary>
        /// Builds the summary group with the partner, discount and VAT buttons plus the discount,
        /// amount and total labels. The labels start with placeholder text and are filled later by
        /// UpdateDiscountLabel and RefreshTotals.
        /// </summary>
        private AxisGroup BuildPartnerPanel()
        {
            btnPartner = new AxisButton(GetIcon(GetString140(), 24, 24), GetString(GetString141(), null))
            {
                // CustomData starts as the default retail partner, the same value
                // SendToTransferOrder restores through SetPartner.
                CustomData = RetailDefaultPartner
            };
            // The partner name wraps at about ten characters per line, breaking at words or
            // characters, so long names do not widen the panel.
            btnPartner.GtkLabel.MaxWidthChars = 10;
            btnPartner.GtkLabel.Wrap = true;
            btnPartner.GtkLabel.LineWrapMode = Pango.WrapMode.WordChar;
            btnPartner.Clicked += OnChangePartnerClicked;
            btnPartner.Sensitive = AccessRights.HasAccess(AccessRights.ChangePartner);
            btnPartner.Name = AccessRights.ChangePartner;
            buttons.Add(btnPartner);

            btnDiscount = new AxisButton();
            btnDiscount.SetSizeRequest(-1, -1);

            btnDiscount.Clicked += OnDiscountClicked;
            btnDiscount.Name = AccessRights.ChangeDiscount;
            buttons.Add(btnDiscount);

            lblDiscountValue = new Label(Currency.ToString(0, Default));
            lblAmount = new Label(GetString(GetString142(), null) + GetString143());
            lblTotal = new Label(GetString(GetString144(), null) + GetString143());

            lblDiscountValue.SetFontCss(ExtraFonts.FromString(GetString145()));
            lblAmount.SetFontCss(ExtraFonts.FromString(GetString107()));
            lblTotal.SetFontCss(ExtraFonts.FromString(GetString145()));

            btnTaxVAT = new AxisToggleButton(LoadImage(GetString146(), 16, 16));
            buttons.Add(btnTaxVAT);

            // CreateSummaryGroup lays out the controls. strTaxVAT is passed along here and is also
            // the caption key RefreshTotals uses for the VAT button text.
            AxisGroup group = OperationFormBase.CreateSummaryGroup(btnPartner, btnDiscount, btnTaxVAT, lblDiscountValue, lblAmount, lblTotal, strTaxVAT);

            btnTaxVAT.ToggledChanged += OnVatExemptToggled;
            AxisSurfaces.Set(group, AxisSurface.Alt);
            // A theme-specific ink is applied to the VAT toggle only when the default theme is an
            // AxisThemeAxisWeb.
            AxisThemeAxisWeb axisWeb = AxisTheme.DefaultTheme as AxisThemeAxisWeb;
            if (axisWeb != null)
            {
                btnTaxVAT.SetInk(axisWeb.Palette.TicketVat);
            }

            return group;
        }

        #region Метод обновления показателей в форме
        /// <summary>
        /// Shows how far the discount base exceeds the sale total, clamped at zero. double.MinValue
        /// acts as a sentinel meaning no value was passed, so the base is summed with
        /// GetDiscountBase over the details. For example, a base of 120 against a total of 100
        /// shows 20, while a base of 90 shows 0.
        /// </summary>
        private void UpdateDiscountLabel(double discount = double.MinValue)
        {
            // The total compared against is TotalPlusVAT or Total, depending on the sale's
            // BaseDiscountOnPricePlusVAT flag.
            double dcPrice = saleOperation.BaseDiscountOnPricePlusVAT ? saleOperation.TotalPlusVAT : saleOperation.Total;
            double discountValue = discount != double.MinValue ? discount : saleOperation.Details.Sum(GetDiscountBase);

            lblDiscountValue.Markup = FormatMarkup(Currency.ToString(Math.Max(0, discountValue - dcPrice), Default), TextSize.SubHeading);
        }
        #endregion

        /// <summary>
        ///     Метод обновления информации на клиентском Экране
        /// </summary>
        private void RefreshTotals()
        {
            // When no sale is loaded, the customer screen is cleared, and every figure below falls
            // back to a formatted zero.
            if (saleOperation != null)
            {
                CustomerScreen.ShowOperation(saleOperation);
            }
            else
            {
                CustomerScreen.Clear();
            }

            // The net amount is TotalPlusVAT minus VAT. For example, TotalPlusVAT 120 with VAT 20
            // shows 100, and the total label shows 120. All three figures use
            // AppConfig.CurrencyPrecision.
            string totalValue = saleOperation != null ? Currency.ToString(saleOperation.TotalPlusVAT - saleOperation.VAT, AppConfig.CurrencyPrecision) : Currency.ToString(0, AppConfig.CurrencyPrecision);
            string taxValueVAT = saleOperation != null ? Currency.ToString(saleOperation.VAT, AppConfig.CurrencyPrecision) : Currency.ToString(0, AppConfig.CurrencyPrecision);
            string totalTaxWithValueVAT = saleOperation != null ? Currency.ToString(saleOperation.TotalPlusVAT, AppConfig.CurrencyPrecision) : Currency.ToString(0, AppConfig.CurrencyPrecision);

            lblAmount.Text = GetString(GetString96(), null) + GetString147() + totalValue + GetString143();
            // Text is set first so that the PangoStyle can wrap that same string in bold with the
            // dominant colour when it is assigned as Markup.
            lblAmount.Markup = new PangoStyle { Bold = true, Text = lblAmount.Text, Color = GetDominantColor() };

            // The VAT figure is shown on the VAT toggle button's own label rather than on a
            // separate label.
            btnTaxVAT.GtkLabel.Text = GetString(strTaxVAT, null) + GetString147() + taxValueVAT + GetString143();
            btnTaxVAT.GtkLabel.Markup = new PangoStyle { Bold = true, Text = btnTaxVAT.GtkLabel.Text, Color = GetDominantColor() };

            lblTotal.Text = GetString(GetString8(), null) + GetString147() + totalTaxWithValueVAT + GetString143();
            lblTotal.Markup = new PangoStyle { Bold = true, Text = lblTotal.Text, Color = GetDominantColor() };
        }
    }
}
