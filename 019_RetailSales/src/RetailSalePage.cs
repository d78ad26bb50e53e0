/*
 * Part of the point-of-sale page: it shows the current sale's lines in an editable grid, builds
 * that grid's columns from configuration flags, and checks the lines before the sale goes further.
 * The grid is bound to saleOperation.Details, and each list change recalculates totals, the
 * discount label and the action buttons. Validation walks the lines from last to first, removes
 * empty rows other than the first, and stops at the first bad line with an optional warning and
 * the cursor placed in the cell to fix. Quantity entries must pass configured limits and then
 * every sell extender in turn, and cell styling marks lines with notes, short stock, unknown items
 * or duplicates.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Gtk;
using Warehouse.Component;
using Warehouse.Component.ListView;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Licensing;
using Warehouse.Business.Operations;
using Warehouse.Data;
using Warehouse.Data.DataBinding;
using Warehouse.Data.Model;
using Warehouse.Presentation.Dialogs;
using Warehouse.AxisWidgets;
using App.Text;

namespace Retail.Sales;

/// <summary>
/// Controls POS interface.
/// </summary>
public partial class RetailSalePage : PageBase
{
    private Entry entryQtty;
    protected AxisButton btnClear;

    private double codeQtty;
    private int cursorAtColumn;

    private string codeLot;

    private bool pendingCompletionAcknowledged;
    private bool barcodeUsed;

    /// <summary>
    /// Set while the page is closing; ApplyQuantity then rejects every quantity, and
    /// ValidateDetails stops showing the insufficient-quantity warning.
    /// </summary>
    private bool pageCloseRequested;

    private bool editMode;

    private RetailProfile retailProfile;
    
    protected ListView retailGrid;
    protected Viewport gridContainer;
    protected Warehouse.Presentation.GridNavigator gridNavigator;
    protected Label lblAmount;
    protected Label lblTotal;
    protected Label lblDiscountValue;
    protected Label lblDetailSummary;
    protected Label lblOperationSummary;
    protected Label lblLastOperationTotal;
    protected TextView txtNote;
    
    private MenuItem clearAllRowsItem;
    protected AxisButton btnShift;
    protected AxisButton btnSaveDraft;
    protected AxisButton btnShowDrafts;
    protected AxisButton btnShowSale;
    protected AxisButton btnClearRow;
    protected AxisButton btnOpenCashDrawer;
    protected AxisButton btnClearAllRows;
    protected AxisButton btnRefund;
    protected AxisButton btnTransferOrder;
    
    private Column colLineNumber;
    private Column colItemCode;
    private Column colItem;
    private Column colMeasure;
    private Column colQuantity;
    private Column colSalePrice;
    private Column colDiscount;
    private Column colDiscountValue;
    private Column colLot;
    private Column colSerialNo;
    private Column colExpirationDate;
    private Column colProductionDate;
    private Column colLotLocation;
    private Column colTotal;

    /// <summary>
    /// The four highlight styles are applied by OnCellStyleQuery in a fixed order of precedence:
    /// note, insufficient quantity, unknown item, duplicate.
    /// </summary>
    private readonly PangoStyle insufficiencyHighlight;
    private readonly PangoStyle invalidItemHighlight;
    private readonly PangoStyle duplicatedItemHighlight;
    private readonly PangoStyle noteHighlight;
    private IManageableListModel<PriceRule> priceRules;
    /// <summary>
    /// Remembers, per location id, whether the user agreed to the location warning in
    /// CheckLocationAllowed; only a stored true skips the question next time.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<long, bool> canUseLocationIdWarning;

    /// <summary>
    /// The old model's handler is removed first so a replaced model no longer triggers refreshes,
    /// then a new binding over the current details list is attached.
    /// </summary>
    private void RebindGridModel()
    {
        if (retailGrid.Model != null)
        {
            retailGrid.Model.ListChanged -= OnGridModelListChanged;
        }

        retailGrid.Model = new BindingListModel(saleOperation.Details);
        retailGrid.Model.ListChanged += OnGridModelListChanged;
    }

    /// <summary>
    /// Any change to the lines (add, remove, edit) refreshes the totals, the discount label and
    /// which action buttons are enabled.
    /// </summary>
    private void OnGridModelListChanged(object s, ListChangedEventArgs t)
    {
        RefreshTotals();
        UpdateDiscountLabel(double.MinValue);
        RefreshActionButtons();
    }

    /// <summary>
    /// Runs once: after the grid gets its first size, OnChooseSaleKeyPressed is queued on a 1 ms
    /// GLib timeout, and the handler removes itself so later resizes do not queue it again.
    /// </summary>
    private void OnGridSizeAllocated(object sender, EventArgs args)
    {
        GLib.Timeout.Add(1, OnChooseSaleKeyPressed);
        retailGrid.SizeAllocated -= OnGridSizeAllocated;
    }

    private PriceGroup ResolvePriceGroup()
    {
        return Operation.GetPriceGroup(CurrentPartner.PriceGroup, DiscountLocation.PriceGroup);
    }

    /// <summary>
    /// Rows marked as combo children cannot be edited; the bounds check keeps an out-of-range row
    /// from indexing the details list.
    /// </summary>
    private void OnCellEditBegin(object sender, CellEditBeginEventArgs e)
    {
        int selectedRow = e.Cell.Row;
        if (selectedRow >= 0 && selectedRow < saleOperation.Details.Count && saleOperation.Details[selectedRow].IsComboChild)
        {
            e.Cancel = true;
        }
    }

    /// <summary>
    /// When the key press comes from a cell in a column other than the focused one, editing
    /// restarts at the focused row and column; a press in the focused column itself is left alone.
    /// </summary>
    private void OnCellKeyPress(object sender, CellKeyPressEventArgs e)
    {
        int selectedRow = retailGrid.FocusedRow;
        int selectedColumn = retailGrid.FocusedCell.Column;

        if (e.Cell.Column == retailGrid.FocusedCell.Column)
        {
            return;
        }

        BeginCellEditAt(selectedRow, selectedColumn);
    }

    /// <summary>
    /// Styles are checked in order and the first match wins. Example: a line with a note and short
    /// stock is drawn with the note style in every column, so the quantity highlight does not
    /// appear for it.
    /// </summary>
    private void OnCellStyleQuery(object sender, CellStyleQueryEventArgs args)
    {
        if (!string.IsNullOrWhiteSpace(saleOperation.Details[args.Cell.Row].Note))
        {
            args.Style = noteHighlight;
            return;
        }

        if (saleOperation.Details[args.Cell.Row].InsufficientQuantity)
        {
            if (args.Cell.Column == colQuantity.Index)
            {
                args.Style = insufficiencyHighlight;
                return;
            }
        }

        // A negative item id marks a line whose item was not resolved; only the item column is
        // highlighted.
        if (saleOperation.Details[args.Cell.Row].ItemId < 0)
        {
            if (args.Cell.Column == colItem.Index)
            {
                args.Style = invalidItemHighlight;
                return;
            }
        }

        // Each item cell counts all lines matching this one, so a line is marked as duplicate when
        // at least one other line matches it.
        if (saleOperation.Details.Count(d => MatchesDetailAt(d, args.Cell.Row)) > 1)
        {
            if (args.Cell.Column == colItem.Index)
            {
                args.Style = duplicatedItemHighlight;
            }
        }
    }

    /// <summary>
    /// Two lines match when item and unit item ids are equal; the lot is compared only when lot
    /// names are enabled, otherwise lines of different lots still count as the same.
    /// </summary>
    private bool MatchesDetailAt(SaleDetail d1, int row)
    {
        SaleDetail d2 = saleOperation.Details[row];

        if (d1.ItemId != d2.ItemId || d1.UnitItemId != d2.UnitItemId)
        {
            return false;
        }

        return !AppContext.AppConfig.AllowItemLotName || d1.Lot == d2.Lot;
    }

    /// <summary>
    /// A warning lets the user decide with a Yes/No question, and the answer is stored per
    /// location. A stored true skips the question; a stored false or no entry asks again. An error
    /// without a warning blocks the operation outright.
    /// </summary>
    private bool CheckLocationAllowed()
    {
        if (!BusinessDomain.CanUseLocationInOperation(saleOperation.OperationType, DiscountLocation.Id, out string errorMessage, out string warningMessage))
        {
            if (warningMessage != null)
            {
                if (!canUseLocationIdWarning.TryGetValue(DiscountLocation.Id, out bool result) || !result)
                {
                    if (Message.ShowQuestionDialog(null, warningMessage, TextTable.GetString40(), TextTable.GetString56(), MessageButtons.YesNo) != ResponseType.Yes)
                    {
                        canUseLocationIdWarning[DiscountLocation.Id] = false;
                        return false;
                    }

                    canUseLocationIdWarning[DiscountLocation.Id] = true;
                }
            }
            else
            {
                if (errorMessage != null)
                {
                    MessageError.ShowDialog(errorMessage, ErrorSeverity.Warning);
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Validates the lines, then evaluates lots for both the main and the additional detail lists
    /// whatever the outcome. A true result from validation cancels any open cell edit.
    /// </summary>
    private bool EvaluateSaleDetails(bool showErrors)
    {
        bool showError = ValidateDetails(saleOperation.Details, showErrors);
        saleOperation.LotsEvaluate(saleOperation.Details);
        saleOperation.LotsEvaluate(saleOperation.AdditionalDetails);
        if (showError)
        {
            retailGrid.CancelCellEdit();
        }

        return showError;
    }

    /// <summary>
    /// Returns true only when all lines pass and a cell edit was committed or a row being edited
    /// was removed. It returns false both when a line fails and when everything passes with nothing
    /// changed, so callers cannot tell these apart from the result.
    /// </summary>
    private bool ValidateDetails(BindList<SaleDetail> saleDetails, bool showErrors)
    {
        if (saleDetails.Count == 0)
        {
            return false;
        }

        // Commits the cell being edited so the checks below see the value just typed.
        bool modified = CommitEditedCell();

        // Goes backwards so that removing a row does not shift the indexes of rows still to be
        // checked.
        for (int d = saleDetails.Count - 1; d >= 0; d--)
        {
            try
            {
                string itemName = saleDetails[d].ItemName;
                if (itemName.Length == 0)
                {
                    // An empty name on any row but the first removes that row. Example: with three
                    // rows and row 2 blank, row 2 is dropped and rows 1 and 0 are still checked; a
                    // blank row 0 instead raises the name-required message.
                    if (d > 0)
                    {
                        if (retailGrid != null)
                        {
                            if (retailGrid.EditedCell.IsValid)
                            {
                                // If the removed row was the one being edited, the result reports
                                // a modification.
                                if (retailGrid.EditedCell.Row == d)
                                {
                                    modified = true;
                                }
                            }
                        }
                        saleOperation.RemoveDetail(d, false);
                        continue;
                    }

                    string message = GetNameRequiredMessage();
                    ShowErrorIf(message, showErrors);
                    BeginCellEditAt(0, colItem.Index);
                    return false;
                }

                // The item must still exist in the cache under the same name as the line shows; a
                // renamed or deleted item fails here.
                Item item = Item.Cache.GetById(saleDetails[d].ItemId);
                if (item == null || item.Name != itemName)
                {
                    string message = string.Format(Translator.GetString(TextTable.GetString58()), d + 1);
                    ShowErrorIf(message, showErrors);
                    BeginCellEditAt(d, colItem.Index);
                    return false;
                }

                string unitMeasureName = saleDetails[d].MUnitName;
                // Lines without a presentation need their unit name to match the item's unit;
                // lines with one need a positive unit ratio and a cached unit item.
                if (!saleDetails[d].UsesPresentation ? unitMeasureName != item.MUnit : saleDetails[d].UnitRatio <= 0 || Item.Cache.GetById(saleDetails[d].UnitItemId) == null)
                {
                    string msg = string.Format(Translator.GetString(TextTable.GetString59()), item.Name);
                    ShowErrorIf(msg, showErrors);
                    BeginCellEditAt(d, colItem.Index);
                    return false;
                }

                if (!ValidateItemQuantity(item, saleDetails, d, showErrors))
                {
                    return false;
                }

                if (!ValidateItemLot(item, saleDetails, d, showErrors))
                {
                    return false;
                }

                if (!ValidateItemPrice(item, d, showErrors))
                {
                    return false;
                }
            }
            catch
            {
                string message = string.Format(Translator.GetString(TextTable.GetString60()), d + 1);
                ShowErrorIf(message, showErrors);
                BeginCellEditAt(d, colItem.Index);
                return false;
            }
        }

        // Short stock is checked after every line passes, and only the first such line is reported
        // and focused.
        SaleDetail invalid = saleDetails.FirstOrDefault(x => x.InsufficientQuantity);
        if (invalid == null)
        {
            return modified;
        }

        if (pageCloseRequested)
        {
            // At least one line is short at this point, so this expression is true and closing
            // goes ahead without the warning dialog.
            return !saleDetails.All(x => !x.InsufficientQuantity);
        }
        
        MessageError.ShowDialog(string.Format(GetInvalidItemMessage(), invalid.ItemName), ErrorSeverity.Warning);
        BeginCellEditAt(saleOperation.Details.IndexOf(invalid), colQuantity.Index);
        return false;
    }

    private bool ValidateItemQuantity(Item item, BindList<SaleDetail> saleDetails, int d, bool showErrors)
    {
        if (!saleDetails[d].ValidateQuantity())
        {
            ShowErrorIf(string.Format(Translator.GetString(TextTable.GetString61()), item.Name), showErrors);
            BeginCellEditAt(d, colQuantity.Index);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Lots are required only when lot management is on and automatic production is off; a line
    /// with no lot id (zero or less) fails.
    /// </summary>
    private bool ValidateItemLot(Item item, BindList<SaleDetail> saleDetails, int d, bool showErrors)
    {
        if (!AppContext.AppConfig.AutoProduction && AppContext.AppConfig.ItemsManagementUseLots)
        {
            if (saleDetails[d].LotId <= 0)
            {
                ShowErrorIf(string.Format(GetInvalidItemMessage(), item.Name), showErrors);
                BeginCellEditAt(d, colQuantity.Index);
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Pricing is skipped when there is no price column. The original price is checked, not the
    /// price after discount.
    /// </summary>
    private bool ValidateItemPrice(Item item, int d, bool showErrors)
    {
        if (colSalePrice == null)
        {
            return true;
        }

        double price = saleOperation.Details[d].OriginalPriceOut;
        bool showWarning = false;

        // A negative price and a zero price cannot both hold, so at most one of these two messages
        // appears.
        if (price < 0)
        {
            ShowErrorIf(string.Format(Translator.GetString(TextTable.GetString62()), item.Name), showErrors);
            showWarning = true;
        }

        // A zero price is accepted only when the logged-in user is allowed zero prices.
        if (Number.IsZero(price) && !BusinessDomain.LoggedUser.AllowZeroPrices)
        {
            ShowErrorIf(string.Format(Translator.GetString(TextTable.GetString63()), item.Name), showErrors);
            showWarning = true;
        }

        if (showWarning)
        {
            // Focus goes to the price cell if it can be edited, otherwise to the item cell.
            BeginCellEditAt(d, colSalePrice.ListCell.IsEditable ? colSalePrice.Index : colItem.Index);
            return false;
        }

        // Under a trial license any line priced at 10 or more stops validation with a message
        // naming the product.
        if (price >= 10 && AppContext.LicenseConsumer.Status == LicenseConsumerStatus.Trial)
        {
            MessageError.ShowDialog(string.Format(Translator.GetString(TextTable.GetString64()), DataHelper.ProductName), ErrorSeverity.Warning);
            return false;
        }

        return true;
    }

    private string GetNameRequiredMessage()
    {
        return Translator.GetString(TextTable.GetString65());
    }

    private string GetInvalidItemMessage()
    {
        return Translator.GetString(TextTable.GetString66());
    }

    /// <summary>
    /// Lets batch validation run the same checks silently while still moving the cursor to the
    /// failing cell.
    /// </summary>
    private void ShowErrorIf(string message, bool showIndividualMessages)
    {
        if (!showIndividualMessages)
        {
            return;
        }

        MessageError.ShowDialog(message, ErrorSeverity.Warning);
    }

    /// <summary>
    /// The hard limit rejects outright; the soft limit asks. Example: with a maximum of 100 and a
    /// warning level of 50, a quantity of 150 is refused, 60 asks Yes/No, and 40 passes straight to
    /// the extenders. A zero limit turns that check off.
    /// </summary>
    private bool ApplyQuantity(double quantity, int index)
    {
        if (pageCloseRequested)
        {
            return false;
        }

        bool accepted = true;
        if (AppContext.AppConfig.MaximumAllowedQuantity > 0 && quantity > AppContext.AppConfig.MaximumAllowedQuantity)
        {
            MessageError.ShowDialog(string.Format(Translator.GetString(TextTable.GetString67()), AppContext.AppConfig.MaximumAllowedQuantity), ErrorSeverity.Error);
            accepted = false;
        }
        else if (AppContext.AppConfig.WarningMaximumQuantity > 0 && quantity > AppContext.AppConfig.WarningMaximumQuantity)
        {
            accepted = MessageError.ShowDialog(string.Format(Translator.GetString(TextTable.GetString68()), AppContext.AppConfig.WarningMaximumQuantity), ErrorSeverity.Warning, null, MessageButtons.YesNo) == ResponseType.Yes;
        }

        // The quantity is written to the line just before each extender call, and the first
        // extender that refuses stops the chain.
        foreach (ISellExtenderAddin extender in sellExtenders)
        {
            if (!accepted)
            {
                break;
            }

            saleOperation.Details[index].Quantity = quantity;
            if (!(accepted = extender.AddSaleDetail(saleOperation.Details[index])))
            {
                break;
            }
        }

        // On rejection the quantity cell is reopened so the user can correct it.
        if (!accepted)
        {
            EditCellIfValid(index, colQuantity.Index);
        }

        return accepted;
    }

    /// <summary>
    /// The scrolled container is created only on the first call; the columns are rebuilt on every
    /// call from the current configuration flags.
    /// </summary>
    private void BuildRetailGrid()
    {
        if (retailGrid == null)
        {
            gridContainer = new Viewport();
            retailGrid = new ListView
            {
                Name = TextTable.GetString69(),
                EnableAutoFilter = false
            };
            
            ScrolledWindow scrolledWindow = new() { HscrollbarPolicy = PolicyType.Automatic, VscrollbarPolicy = PolicyType.Automatic };
            // Narrow layouts use two thirds of the screen minus 30 pixels, wide ones half minus
            // 30. Example: a 1024-pixel screen gives 1024 - 341 - 30 = 653; a 1920-pixel screen
            // with grid width setting 3 gives 1920 - 960 - 30 = 930.
            int containerWidth = (AppContext.RetailProfile.ItemsGridWidth < 3 || AppContext.ScreenWidth <= 1024) ? (AppContext.ScreenWidth - (AppContext.ScreenWidth / 3)) - 30 : (AppContext.ScreenWidth - (AppContext.ScreenWidth / 2)) - 30;

            if (AppContext.RetailProfile.ItemsGridWidth >= 3 && AppContext.ScreenWidth > 1024)
            {
                scrolledWindow.SetSizeRequest((AppContext.ScreenWidth - (AppContext.ScreenWidth / 2)) - 30, -1);
            }

            scrolledWindow.Add(retailGrid);
            scrolledWindow.SetSizeRequest(containerWidth, -1);
            gridContainer.Add(scrolledWindow);
            gridContainer.SetSizeRequest(containerWidth, -1);
        }

        // Columns are added in display order: optional line number and item code, then item,
        // quantity, measure, price, optional discounts and lot details, and total last.
        ColumnController controller = new ();
        if (AppContext.AppConfig.EnableLineNumber)
        {
            AddLineNumberColumn(controller);
        }

        if (AppContext.AppConfig.EnableItemCode)
        {
            AddItemCodeColumn(controller);
        }

        AddItemColumn(controller);
        AddQuantityColumn(controller);

        colMeasure = new Column(Translator.GetString(TextTable.GetString70()), TextTable.GetString71(), 0.1)
        {
            MinWidth = 50
        };

        ((CellTextHeader)colMeasure.HeaderCell).Alignment = Pango.Alignment.Center;
        controller.Add(colMeasure);

        AddSalePriceColumn(controller);
        
        if (AppContext.AppConfig.AllowPercentDiscounts)
        {
            AddDiscountColumn(controller);
        }

        if (AppContext.AppConfig.AllowValueDiscounts)
        {
            AddDiscountValueColumn(controller);
        }

        if (AppContext.AppConfig.AllowItemLotName)
        {
            AddLotColumn(controller);
        }

        if (AppContext.AppConfig.AllowItemSerialNumber)
        {
            AddSerialNumberColumn(controller);
        }

        if (AppContext.AppConfig.AllowItemExpirationDate)
        {
            AddExpirationDateColumn(controller);
        }

        if (AppContext.AppConfig.AllowItemManufacturedDate)
        {
            AddProductionDateColumn(controller);
        }

        if (AppContext.AppConfig.AllowItemLocation)
        {
            AddLotLocationColumn(controller);
        }

        AddTotalColumn(controller);

        retailGrid.ColumnController = controller;
        retailGrid.AllowSelect = false;
        retailGrid.CellsFucusable = true;
        retailGrid.ManualFucusChange = true;
        retailGrid.RulesHint = true;

        // Handlers are removed before being added so rebuilding the grid does not subscribe them
        // twice.
        retailGrid.CellKeyPressEvent -= OnCellKeyPress;
        retailGrid.CellKeyPressEvent += OnCellKeyPress;

        retailGrid.CellEditBegin -= OnCellEditBegin;
        retailGrid.CellEditBegin += OnCellEditBegin;

        // The style callback runs for every drawn cell and picks the highlight from the line's
        // state.
        retailGrid.CellStyleProvider = OnCellStyleQuery;
        FocusFirstEditableCell();
    }

    private void OnPageKeyPress(object sender, Gtk.KeyPressEventArgs args)
    {
    }

    private void AddLineNumberColumn(ColumnController controller)
    {
        CellTextEnumerator lineNumberCell = new CellTextEnumerator();

        colLineNumber = new Column(TextTable.GetString72(), lineNumberCell, 0.01) { MinWidth = 25 };
        controller.Add(colLineNumber);
    }

    private void AddItemCodeColumn(ColumnController controller)
    {
        CellText itemCodeCell = new CellText(TextTable.GetString73())
        {
            Alignment = Pango.Alignment.Center
        };

        colItemCode = new Column(Translator.GetString(TextTable.GetString74()), itemCodeCell, 0.1) { MinWidth = 70 };
        ((CellTextHeader)colItemCode.HeaderCell).Alignment = Pango.Alignment.Center;
        controller.Add(colItemCode);
    }

    private void AddItemColumn(ColumnController controller)
    {
        EntryAutoComplete<Item> itemAutoComplete = new EntryAutoComplete<Item>(TextTable.GetString75())
        {
            SourceModel = Item.GetForAutoComplete(null, true)
        };
        itemAutoComplete.Selected += OnItemAutoCompleted;
        
        // A plain, editable text cell is used when auto-complete is disabled; otherwise the
        // configuration picks either the item cell type or a text cell using the auto-complete
        // source built above.
        Cell itemCell = new CellText(TextTable.GetString76());
        if (!retailProfile.DisableAutoComplete)
        {
            if (BusinessDomain.AppConfiguration.UseDefaultEntryAutocomplete)
            {
                itemCell = new CellTextItem(TextTable.GetString76()){ IsEditable = true };
            }
            else
            {
                itemCell = new CellText(TextTable.GetString76()) { AutoComplete = itemAutoComplete };
            }
        }

        // Set after the branch so every choice of cell ends up editable.
        itemCell.IsEditable = true;
        colItem = new Column(Translator.GetString(TextTable.GetString77()), itemCell, 0.1) { Width = 50 };
        colItem.ButtonPressEvent += OnCellButtonPress;
        colItem.KeyPressEvent += OnCellKeyPress2;
        controller.Add(colItem);
    }

    private void AddQuantityColumn(ColumnController controller)
    {
        CellTextQuantity quantityCell = new CellTextQuantity(TextTable.GetString78())
        {
            IsEditable = true,
            Alignment = Pango.Alignment.Center
        };

        colQuantity = new Column(Translator.GetString(TextTable.GetString79()), quantityCell, 0.1) { MinWidth = 50 };
        ((CellTextHeader)colQuantity.HeaderCell).Alignment = Pango.Alignment.Center;
        colQuantity.ButtonPressEvent += OnQuantityButtonPressed;
        colQuantity.KeyPressEvent += OnQuantityKeyPress;
        controller.Add(colQuantity);
    }

    private void AddSalePriceColumn(ColumnController controller)
    {
        CellTextCurrency salePriceCell = new CellTextCurrency(TextTable.GetString80())
        {
            Alignment = Pango.Alignment.Center
        };

        colSalePrice = new Column(Translator.GetString(TextTable.GetString81()), salePriceCell, 0.1) { MinWidth = 50 };
        ((CellTextHeader)colSalePrice.HeaderCell).Alignment = Pango.Alignment.Center;
        controller.Add(colSalePrice);
    }

    /// <summary>
    /// Percent discounts can be edited only by users with the change-discount right, and show the
    /// configured percent precision.
    /// </summary>
    private void AddDiscountColumn(ColumnController controller)
    {
        CellTextDouble discountPercentageCell = new CellTextDouble(TextTable.GetString82())
        {
            IsEditable = AccessRights.Check(AccessRights.ChangeDiscount),
            FixedFaction = AppContext.AppConfig.PercentPrecision,
            Alignment = Pango.Alignment.Center
        };

        colDiscount = new Column(Translator.GetString(TextTable.GetString83()), discountPercentageCell, 0.1) { MinWidth = 50 };
        ((CellTextHeader)colDiscount.HeaderCell).Alignment = Pango.Alignment.Center;
        colDiscount.ButtonPressEvent += OnDiscountButtonPressed;
        colDiscount.KeyPressEvent += OnDiscountKeyPress;
        controller.Add(colDiscount);
    }

    /// <summary>
    /// Value discounts use the same change-discount right as percent discounts.
    /// </summary>
    private void AddDiscountValueColumn(ColumnController controller)
    {
        CellTextCurrency discountValueCell = new CellTextCurrency(TextTable.GetString84())
        {
            IsEditable = AccessRights.Check(AccessRights.ChangeDiscount),
            Alignment = Pango.Alignment.Center
        };

        colDiscountValue = new Column(Translator.GetString(TextTable.GetString85()), discountValueCell, 0.1) { MinWidth = 50 };
        ((CellTextHeader)colDiscountValue.HeaderCell).Alignment = Pango.Alignment.Center;
        colDiscountValue.ButtonPressEvent += OnDiscountValueButtonPressed;
        colDiscountValue.KeyPressEvent += OnDiscountValueKeyPress;
        controller.Add(colDiscountValue);
    }

    private void AddLotColumn(ColumnController controller)
    {
        CellText lotCell = new CellText(TextTable.GetString86())
        {
            Alignment = Pango.Alignment.Center
        };

        colLot = new Column(Translator.GetString(TextTable.GetString86()), lotCell, 0.1) { MinWidth = 50 };
        ((CellTextHeader)colLot.HeaderCell).Alignment = Pango.Alignment.Center;
        colLot.ButtonPressEvent += OnLotButtonPressed;
        colLot.KeyPressEvent += OnLotKeyPress;
        controller.Add(colLot);
    }

    /// <summary>
    /// Added only when serial numbers are enabled; the column has its own click and key handlers
    /// like the lot column.
    /// </summary>
    private void AddSerialNumberColumn(ColumnController controller)
    {
        CellText serialCell = new CellText(TextTable.GetString87())
        {
            Alignment = Pango.Alignment.Center
        };

        colSerialNo = new Column(Translator.GetString(TextTable.GetString88()), serialCell, 0.1) { MinWidth = 80 };
        ((CellTextHeader)colSerialNo.HeaderCell).Alignment = Pango.Alignment.Center;
        colSerialNo.ButtonPressEvent += OnSerialButtonPressed;
        colSerialNo.KeyPressEvent += OnSerialKeyPress;
        controller.Add(colSerialNo);
    }
}
