/*
 * Builds the retail sale screen's widget tree and manages the quantity pad and the sale being
 * edited on it. BuildLayout assembles a left column (toolbar, summaries, optional cash-drawer
 * button, partner panel, grid, note, status line) and, unless hidden by the profile, a right
 * column of item groups with an optional quantity pad. The quantity pad owns entryQtty and
 * btnClear, which the quantity helpers read. LoadSale picks a stored or new sale.
 * InitializeSaleOperation then seeds it and appends an empty detail before the grid is rebuilt.
 */
#nullable disable
using System;
using System.Data;
using System.Linq;
using System.Text;

using ValtaTro.Addins;

using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Business.Operations.Receipt;
using Warehouse.Component;
using Warehouse.Component.Dialog.Question;
using Warehouse.Component.Helper;
using Warehouse.Component.ListView;
using Warehouse.Data;
using Warehouse.OperationsPeldevio.Core.PluginPeldevio;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.Receipts;
using Warehouse.FrontOffice.Common.Hardware;
using Warehouse.FrontOffice.Common.WSClientPeldevio;


using Gtk;

using Warehouse.AxisWidgets;
using Warehouse.OperationsPeldevio.Core;

using App.Text;

namespace Retail.Sales
{
    public partial class RetailSalePage : PageBase
    {
        /// <summary>
        /// Packs the page from top-left to bottom-right and finishes by refreshing totals and
        /// action buttons. Widths scale from AppConfiguration.ScreenWidth, so at 1920 pixels the
        /// left column asks for 640 and the summary groups for 460 (1920 / 4 - 20).
        /// </summary>
        protected override void BuildLayout()
        {
            base.BuildLayout();

            VBox leftSideBox = new VBox();

            leftSideBox.SetSizeRequest(AppConfiguration.ScreenWidth / 3, -1);

            HBox firstRow = new HBox();
            AxisButton btnExitPOS = btnAxisMenu();
            AxisGroup grpExitPOS = BuildToolbar();

            // On compact screens the exit button is not packed itself; AttachExitMenu returns
            // btnShift carrying an exit entry in its drop-down menu.
            firstRow.PackStart(AppConfiguration.CompactScreen ? AttachExitMenu(btnExitPOS) : btnExitPOS, false, false, 0);
            firstRow.PackStart(grpExitPOS, true, true, 0);

            VBox auxVB0 = new VBox();
            auxVB0.PackStart(firstRow, true, true, 0);


            // The three summary labels share one font, and the operation labels ellipsize so long
            // text cannot widen the fixed-width left column.
            CssHelper.SetFontCss(lblDetailSummary, ExtraFonts.FromString(TextTable.GetString107()));
            lblDetailSummary.Xalign = 0f;
            lblDetailSummary.Yalign = .5f;
            lblDetailSummary.Ellipsize = Pango.EllipsizeMode.End;

            lblOperationSummary.Ellipsize = Pango.EllipsizeMode.End;
            lblLastOperationTotal.Ellipsize = Pango.EllipsizeMode.End;

            CssHelper.SetFontCss(lblOperationSummary, ExtraFonts.FromString(TextTable.GetString107()));

            // Compact screens use a 28-pixel row for the summaries instead of 40.
            lblOperationSummary.SetSizeRequest(-1, AppConfiguration.CompactScreen ? 28 : 40);

            CssHelper.SetFontCss(lblLastOperationTotal, ExtraFonts.FromString(TextTable.GetString107()));
            lblLastOperationTotal.SetSizeRequest(-1, AppConfiguration.CompactScreen ? 28 : 40);

            AxisGroup grpDetailsSummary = new AxisGroup();
            grpDetailsSummary.SetSizeRequest(AppConfiguration.ScreenWidth / 4 - 20, -1);
            grpDetailsSummary.Add(lblDetailSummary);

            firstRow = new HBox();
            firstRow.PackStart(grpDetailsSummary, true, true, 0);

            // The cash-drawer button exists only when the license permits it. Adding it to buttons
            // lets the accelerator loop at the end give it a shortcut too.
            if (License.PermittedAction(License.OpenCashDrawer))
            {
                btnOpenCashDrawer = GetOpenCashDrawerButton(true);
                buttons.Add(btnOpenCashDrawer);

                grpDetailsSummary = new AxisGroup();
                grpDetailsSummary.Add(btnOpenCashDrawer);

                grpDetailsSummary.SetSizeRequest(AppConfiguration.ToolbarIconSize + 4, AppConfiguration.ToolbarIconSize + 4);
                firstRow.PackStart(grpDetailsSummary, false, false, 0);

                btnOpenCashDrawer.Clicked += BtnClick;
            }

            auxVB0.PackStart(firstRow, true, true, 0);

            firstRow = new HBox();
            firstRow.PackStart(auxVB0, true, true, 0);

            VBox leftside = new VBox();
            // PackEnd keeps the partner panel at the bottom of its box, aligned with the second
            // summary row.
            leftside.PackEnd(BuildPartnerPanel(), false, false, 0);

            firstRow.PackStart(leftside, true, true, 0);

            leftSideBox.PackStart(firstRow, false, false, 0);

            leftSideBox.PackStart(gridContainer, true, true, 0);

            leftSideBox.PackStart(BuildNotePanel(), false, false, 0);
            AxisGroup axG = new AxisGroup();
            // Plugins come from the add-in extension point; each node is cast to IRetailPlugin, so
            // a node of another type throws here.
            var extensionNodes = AddinManager.GetExtensionNodes(TextTable.GetString108());

            IRetailPlugin[] addedPlugins = extensionNodes.Cast<TypeExtensionNode>().Select(node => (IRetailPlugin)node.CreateInstance()).ToArray();


            var auxHB0 = new HBox();

            auxHB0.PackStart(lblOperationSummary, true, true, 0);
            auxHB0.PackEnd(lblLastOperationTotal, true, true, 0);

            // Only the first plugin's status widget is shown, beside the operation totals; any
            // further plugins are created but not packed.
            if (addedPlugins.Length > 0)
            {
                BoxPacking.PackEndClassic(auxHB0, addedPlugins[0].StatusWidget, false, false, 2);
                auxHB0.ShowAll();
            }

            // ShowAll runs before auxHB0 is added, so the later ShowAll on mainWidget and the page
            // is what makes the status row visible.
            axG.SetSizeRequest(AppConfiguration.ScreenWidth / 4 - 20, -1);
            axG.ShowAll();

            axG.Add(auxHB0);

            leftSideBox.PackStart(axG, false, false, 0);

            AxisSurfaces.Set(leftSideBox, AxisSurface.Left);

            // Card and ink colours are applied only under the web-style theme; other themes keep
            // the default grid colours.
            var theme = AxisTheme.DefaultTheme as AxisThemeAxisWeb;
            if (theme != null)
            {
                var cardColor = AxisWebPalette.ToGdk(theme.Palette.Card);
                CssHelper.SetBackgroundCss(retailGrid, StateType.Normal, cardColor);
                CssHelper.SetForegroundCss(retailGrid, StateType.Normal, AxisWebPalette.ToGdk(theme.Palette.Ink));
                CssHelper.SetBackgroundCss(gridContainer, StateType.Normal, cardColor);
            }

            mainWidget.PackStart(leftSideBox, true, true, 0);

            // With HideItemPanel set, the right column, item buttons and quantity pad are never
            // built, so entryQtty and btnClear stay null.
            if (!AppConfiguration.RetailProfile.HideItemPanel)
            {
                VBox rightSideBox = new VBox();
                int groupButtonHeight = AppConfiguration.GroupButtonHeight;

                // Item groups take half the screen when the grid is at least 3 wide and the screen
                // is wider than 1024, else a third. For example, 1280 gives 640 and 1024 gives
                // 341.
                if (AppConfiguration.RetailProfile.ItemsGridWidth >= 3
                    && AppConfiguration.ScreenWidth > 1024)
                {
                    itemsGroupTabs.SetSizeRequest(AppConfiguration.ScreenWidth / 2, -1);
                }
                else
                {
                    itemsGroupTabs.SetSizeRequest(AppConfiguration.ScreenWidth / 3, -1);
                }

                itemsContainer.PackStart(stItems.ItemsView, true, true, 0);

                BoxPacking.PackStartClassic(itemsContainer, stItems.GetPageButtons(buttons), false, false, 3);

                // Delegate buttons are sized to a ninth of the screen width, 213 pixels at 1920,
                // with the configured group button height.
                foreach (AxisButton mDelegateButton in stItems.GetDelegateButtons(AppConfiguration.ScreenWidth / 9, groupButtonHeight))
                {
                    mDelegateButton.SetSizeRequest(AppConfiguration.ScreenWidth / 9, groupButtonHeight);

                    AxisButton(mDelegateButton);
                }

                // The quantity pad, and with it the quantity entry, is only created for item grids
                // at least 3 wide.
                if (AppConfiguration.RetailProfile.ItemsGridWidth >= 3)
                {
                    BoxPacking.PackStartClassic(rightSideBox, BuildQuantityPad(), false, false, 2);
                }

                rightSideBox.PackStart(itemsGroupTabs, true, true, 0);

                mainWidget.PackStart(rightSideBox, false, true, 0);
            }

            Add(mainWidget);
            mainWidget.ShowAll();
            ShowAll();

            // Totals and button states are refreshed only after everything is shown, so they act
            // on realized widgets.
            RefreshTotals();

            RefreshActionButtons();

            // Each collected button gets the accelerator registered under its widget Name in the
            // main form's accelerator group.
            foreach (AxisBaseButton button in buttons)
            {
                AppConfiguration.SetMenuAccelerator(button, FrmMain.AccelGroup, button.Name);
            }
        }

        private void OnShiftClicked(object sender, EventArgs e)
        {
            // When this license evaluation returns true the handler stops before the shift dialog
            // is created.
            if (License.EvaluatePermittedAction(License.Shift, true, false))
            {
                return;
            }

            // The dialog uses the current shift profile's shift entity and the item list's
            // discount location, and is disposed after Run returns.
            using (DlgShiftCntrl mDlgShift = new DlgShiftCntrl(ShiftSettingsProfileDB.CurrentProfile(false).ShiftEntity, this.stItems.DiscountLocationId, this.receiptReports))
            {
                mDlgShift.Run();
            }
        }

        /// <summary>
        /// Returns a horizontal strip: entry, clear button, ten digit keys and a separator key, all
        /// 40 pixels tall.
        /// </summary>
        Gtk.Widget BuildQuantityPad()
        {

            HBox localHBox = new HBox();

            entryQtty = new Entry();

            entryQtty.SetSizeRequest(-1, 40);
            CssHelper.SetFontCss(entryQtty, ExtraFonts.FromString(TextTable.GetString109()));

            entryQtty.GrabFocus();
            // Each edit of the entry filters the item list through OnQuantityChanged.
            entryQtty.Changed += OnQuantityChanged;

            btnClear = new AxisButton(AppConfiguration.LoadIcon(TextTable.GetString110(), 24, 24))
            {
                DrawBackground = true,
                OpaqueBackground = !BusinessDomain.AppConfiguration.UseClasicIntefaceTheme,
                Enabled = true,
                TooltipText = Translator.GetString(TextTable.GetString111())
            };

            btnClear.SetSizeRequest(-1, 40);

            btnClear.Clicked += btnClear_Clicked;
            localHBox.PackStart(entryQtty, true, true, 0);
            localHBox.PackStart(btnClear, true, true, 0);

            // The tenth key is constructed with label 10 % 10, which is 0, but its visible markup
            // text comes from the text table. All digit keys share one click handler.
            for (int i = 1; i <= 10; i++)
            {
                AxisButton btnNumber = new AxisButton((i % 10).ToString()) { DrawBackground = true, OpaqueBackground = !BusinessDomain.AppConfiguration.UseClasicIntefaceTheme };

                CssHelper.SetFontCss(btnNumber.GtkLabel, ExtraFonts.FromString(TextTable.GetString112()));

                btnNumber.GtkLabel.Markup = new
                    PangoStyle
                {
                    Bold = true,
                    Text = i == 10 ? TextTable.GetString113() : i.ToString(),
                    Color = AppConfiguration.ToHexColor()
                };
                btnNumber.Clicked += BtnNumber_Clicked;
                btnNumber.SetSizeRequest(-1, 40);

                localHBox.PackStart(btnNumber, true, true, 0);
            }

            AxisButton btnDot = new AxisButton(TextTable.GetString114());

            btnDot.SetSizeRequest(-1, 40);
            btnDot.DrawBackground = true;
            btnDot.OpaqueBackground = !BusinessDomain.AppConfiguration.UseClasicIntefaceTheme;

            CssHelper.SetFontCss(btnDot.GtkLabel, ExtraFonts.FromString(TextTable.GetString112()));

            btnDot.Clicked += BtnDot_Clicked;
            btnDot.GtkLabel.Markup = new
                PangoStyle
            {
                Bold = true,
                Text = TextTable.GetString114(),
                Color = AppConfiguration.ToHexColor()
            };

            localHBox.PackStart(btnDot, true, true, 0);

            // The strip is styled as a top box surface and the entry as a search field.
            AxisSurfaces.Set(localHBox, AxisSurface.Box_Top);

            AxisSurfaces.StyleSearch(entryQtty);

            return localHBox;
        }

        /// <summary>
        /// Uses only the part before the separator, so trailing text never reaches the item filter.
        /// </summary>
        private void OnQuantityChanged(object sender, EventArgs e)
        {

            string vQtty = GetQuantityText();

            // The caret moves to the end of the quantity part, not to the end of the full entry
            // text.
            entryQtty.Position = vQtty.Length;

            // An empty quantity disables the clear button and skips filtering.
            btnClear.Enabled = string.IsNullOrEmpty(vQtty) == false;

            if (string.IsNullOrEmpty(vQtty) == false) StItems.FilterItems(vQtty);
        }

        /// <summary>
        /// Returns the text before the first separator, or the whole text when there is none.
        /// Unlike GetTrailingQuantity it does not check for a missing entry.
        /// </summary>
        public string GetQuantityText() => entryQtty.Text.Contains(TextTable.GetString115()) ? entryQtty.Text.Substring(0, entryQtty.Text.IndexOf(TextTable.GetString115())) : entryQtty.Text;

        /// <summary>
        /// Returns what follows the last separator, or an empty string when the entry was never
        /// built or holds no separator.
        /// </summary>
        public string GetTrailingQuantity()
        {
            if (entryQtty == null) return string.Empty;

            int idx = entryQtty.Text.LastIndexOf(TextTable.GetString115(), StringComparison.Ordinal);
            // The substring starts one character past the match, so it assumes a one-character
            // separator.
            return idx >= 0 && idx < entryQtty.Text.Length ? entryQtty.Text.Substring(idx + 1) : string.Empty;
        }

        /// <summary>
        /// A null id starts a new sale and any id loads and closes an existing one. The grid is
        /// rebuilt and rebound afterwards, so it reflects the chosen sale.
        /// </summary>
        private void LoadSale(long? psaleId)
        {
            editMode = psaleId.HasValue;
            if (psaleId != null)
            {
                saleOperation = Sale<SaleDetail>.GetById(psaleId.Value);
                saleOperation.SetState(OperationState.Closed);

                // The handler is detached while the toggle is set in code, so OnVatExemptToggled
                // does not fire on a programmatic change. A loaded sale with nonzero VAT turns the
                // toggle on; zero VAT turns it off and disables it.
                btnTaxVAT.ToggledChanged -= OnVatExemptToggled;
                btnTaxVAT.Toggled = btnTaxVAT.Enabled = btnTaxVAT.DrawBackground = !Number.IsZero(saleOperation.VAT);
                btnTaxVAT.ToggledChanged += OnVatExemptToggled;
            }
            else
            {
                saleOperation = new Sale();
                // For a new sale the toggle is reset to on only if it exists and is currently off,
                // again with the handler detached.
                if (btnTaxVAT != null && btnTaxVAT.Toggled == false)
                {
                    btnTaxVAT.ToggledChanged -= OnVatExemptToggled;
                    btnTaxVAT.Toggled = btnTaxVAT.Enabled = btnTaxVAT.DrawBackground = true;
                    btnTaxVAT.ToggledChanged += OnVatExemptToggled;
                }
            }

            // Passing !editMode keeps a loaded sale's own location, partner, user and dates
            // instead of overwriting them with defaults.
            InitializeSaleOperation(!editMode);
            BuildRetailGrid();
            RebindGridModel();

            // Set after initialization so the flag holds for loaded sales as well as new ones.
            saleOperation.BasePricesOnPricePlusVAT = true;
            FocusFirstEditableCell();
            RefreshActionButtons();
        }

        /// <summary>
        /// Seeds a new operation with the discount location, the default retail partner, the logged
        /// user and the current date and time, then clears its details. The note box and the
        /// trailing empty detail are applied in both cases.
        /// </summary>
        private void InitializeSaleOperation(bool pNewOperation = true)
        {
            if (pNewOperation)
            {
                saleOperation.LocationId = DiscountLocation.Id;
                saleOperation.Location = DiscountLocation.Name;
                saleOperation.LocationCode = DiscountLocation.Code;
                saleOperation.PartnerId = AppConfiguration.RetailDefaultPartner.Id;
                saleOperation.PartnerName = AppConfiguration.RetailDefaultPartner.Name;
                saleOperation.PartnerName2 = AppConfiguration.RetailDefaultPartner.Name2;
                saleOperation.PartnerCode = AppConfiguration.RetailDefaultPartner.Code;
                // Both the logged and the operating user fields receive the same user.
                saleOperation.LoggedUserId = saleOperation.UserId = BusinessDomain.LoggedUser.Id;
                saleOperation.LoggedUserName = saleOperation.UserName = BusinessDomain.LoggedUser.Name;
                saleOperation.LoggedUserName2 = saleOperation.UserName2 = BusinessDomain.LoggedUser.Name2;
                saleOperation.Date = BusinessDomain.Today;
                saleOperation.TimeStamp = BusinessDomain.Now;
                saleOperation.BasePricesOnPricePlusVAT = true;

                saleOperation.ClearDetails(true);
            }
            // A blank or whitespace note clears the text buffer instead of copying the whitespace.
            if (txtNote != null)
            {
                var note = saleOperation.Note;
                if (string.IsNullOrWhiteSpace(note))
                {
                    txtNote.Buffer.Clear();
                }
                else
                {
                    txtNote.Buffer.Text = note;
                }
            }
            // An empty detail is appended every time, including for a loaded sale, and gives the
            // grid an editable row.
            saleOperation.AddNewDetail();

            RefreshOperationSummary();

            // Resetting this flag makes each initialized sale start without an earlier completion
            // acknowledgement.
            pendingCompletionAcknowledged = false;
        }

        /// <summary>
        /// Adds an exit entry to pButton's drop-down menu, or to a new one, and hangs that menu on
        /// btnShift. It returns btnShift, not pButton.
        /// </summary>
        AxisButton AttachExitMenu(AxisButton pButton)
        {
            Menu dropDownMenu = pButton.DropDownMenu ?? new Menu();
            Gtk.MenuItem menuItem;

            AxisButton buttonOut = new AxisButton(
                AppConfiguration.LoadIcon(TextTable.GetString116(), 32, 32),
                Translator.GetString(TextTable.GetString117()))
            {
                Name = License.LogoOut,
            };

            buttonOut.GtkLabel.Xalign = .05f;
            buttonOut.GtkLabel.Yalign = .5f;

            buttonOut.GtkLabel.Markup =
                AppConfiguration.ToHexColor(
                    buttonOut.Label,
                    PangoStyle.TextSize.X4,
                    null
                    );
            // Both the inner button and the menu item trigger BtnClick_ExitPOS, the item with null
            // sender and arguments.
            buttonOut.Clicked += BtnClick_ExitPOS;
            menuItem = new Gtk.MenuItem();
            menuItem.SetSizeRequest(200, 64);
            menuItem.Child = buttonOut;
            menuItem.Activated += delegate { BtnClick_ExitPOS(null, null); };
            dropDownMenu.Append(menuItem);
            btnShift.OpaqueBackground = !BusinessDomain.AppConfiguration.UseClasicIntefaceTheme;
            btnShift.TooltipText = Translator.GetString(TextTable.GetString118());
            btnShift.SetSizeRequest(60, -1);
            // The shift button takes the menu, so on compact screens exit is reached through the
            // shift button.
            btnShift.DropDownMenu = dropDownMenu;

            return btnShift;
        }
    }
}
