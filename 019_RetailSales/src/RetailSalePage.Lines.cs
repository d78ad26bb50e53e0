/*
 * Drives line entry on the retail sale grid: it builds extra columns, moves the edit cursor
 * between cells and rows, and commits typed values into the sale's details. A typed or scanned
 * code is resolved to an item, partner, combo or suggestion. A resolved item is written into the
 * row, and the quantity, lot and price rules follow. BeginCellEditAt is the single place that
 * starts an edit, and it records the active column in cursorAtColumn, which CommitEditedCell later
 * reads to pick the setter. The scan state in barcodeUsed, codeQtty and codeLot is filled by
 * AddItemByCode and then used and reset by ConfirmEntryAndAdvance or ResolveScannedCode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Gdk;
using Gtk;
using App.Text;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Component;
using Warehouse.Data;
using Warehouse.Data.Model;
using Warehouse.Presentation;
using Warehouse.Business.BarcodeGenerators;
using Warehouse.Presentation.Dialogs;
using Warehouse.Component.ListView;
using Warehouse.Data.DataBinding;
using Warehouse.Business.Restaurant.Combo;

namespace Retail.Sales
{
	public partial class RetailSalePage : PageBase
	{
		/// <summary>
		/// Builds a centred date column at a tenth of the grid width, with a 70 pixel minimum, and
		/// routes its clicks and keys to the expiration handlers. The header cell is cast so its
		/// text can be centred too.
		/// </summary>
		private void AddExpirationDateColumn(Warehouse.Component.ListView.ColumnController controller)
		{
			var cellText = new Warehouse.Component.ListView.CellTextDate(TextTable.GetString89()) { Alignment = Pango.Alignment.Center };
			this.colExpirationDate = new Warehouse.Component.ListView.Column(Translator.GetString(TextTable.GetString90(), null), cellText, 0.10) { MinWidth = 70 };
			((Warehouse.Component.ListView.CellText)(Warehouse.Component.ListView.CellTextHeader)this.colExpirationDate.HeaderCell).Alignment = Pango.Alignment.Center;
			this.colExpirationDate.ButtonPressEvent += new Warehouse.Component.ListView.CellButtonPressEventHandler(this.OnExpirationButtonPressed);
			this.colExpirationDate.KeyPressEvent += new Warehouse.Component.ListView.CellKeyPressEventHandler(this.OnExpirationKeyPress);
			controller.Add(this.colExpirationDate);
		}

		/// <summary>
		/// Same layout as the expiration column, but clicks and keys go to the production date
		/// handlers.
		/// </summary>
		private void AddProductionDateColumn(Warehouse.Component.ListView.ColumnController controller)
		{
			var cellText = new Warehouse.Component.ListView.CellTextDate(TextTable.GetString91()) { Alignment = Pango.Alignment.Center };
			this.colProductionDate = new Warehouse.Component.ListView.Column(Translator.GetString(TextTable.GetString92(), null), cellText, 0.10) { MinWidth = 70 };
			((Warehouse.Component.ListView.CellText)(Warehouse.Component.ListView.CellTextHeader)this.colProductionDate.HeaderCell).Alignment = Pango.Alignment.Center;
			this.colProductionDate.ButtonPressEvent += new Warehouse.Component.ListView.CellButtonPressEventHandler(this.OnProductionButtonPressed);
			this.colProductionDate.KeyPressEvent += new Warehouse.Component.ListView.CellKeyPressEventHandler(this.OnProductionKeyPress);
			controller.Add(this.colProductionDate);
		}


		/// <summary>
		/// Plain text column for the lot location, laid out like the date columns, with its own
		/// click and key handlers.
		/// </summary>
		private void AddLotLocationColumn(Warehouse.Component.ListView.ColumnController controller)
		{
			var cellText = new Warehouse.Component.ListView.CellText(TextTable.GetString93()) { Alignment = Pango.Alignment.Center };
			this.colLotLocation = new Warehouse.Component.ListView.Column(Translator.GetString(TextTable.GetString94(), null), cellText, 0.10) { MinWidth = 70 };
			((Warehouse.Component.ListView.CellText)(Warehouse.Component.ListView.CellTextHeader)this.colLotLocation.HeaderCell).Alignment = Pango.Alignment.Center;
			this.colLotLocation.ButtonPressEvent += new Warehouse.Component.ListView.CellButtonPressEventHandler(this.OnLotLocationButtonPressed);
			this.colLotLocation.KeyPressEvent += new Warehouse.Component.ListView.CellKeyPressEventHandler(this.OnLotLocationKeyPress);
			controller.Add(this.colLotLocation);
		}


		/// <summary>
		/// Totals column formatted as currency by the operation's TotalsPriceType; no edit handlers
		/// are attached, so it is display only.
		/// </summary>
		private void AddTotalColumn(Warehouse.Component.ListView.ColumnController controller)
		{
			var cellText = new Warehouse.Component.ListView.CellTextCurrency(TextTable.GetString95(), saleOperation.TotalsPriceType) { Alignment = Pango.Alignment.Center };
			this.colTotal = new Warehouse.Component.ListView.Column(Translator.GetString(TextTable.GetString96(), null), cellText, 0.10) { MinWidth = 70 };
			((Warehouse.Component.ListView.CellText)(Warehouse.Component.ListView.CellTextHeader)this.colTotal.HeaderCell).Alignment = Pango.Alignment.Center;
			controller.Add(this.colTotal);
		}


		private void FocusFirstEditableCell()
		{
			// An unmapped grid cannot start an edit yet, so the call is put off until the grid is
			// allocated a size. Removing the handler before adding it keeps a single subscription
			// however often this runs.
			if (!this.retailGrid.IsMapped)
			{
				this.retailGrid.SizeAllocated -= new Gtk.SizeAllocatedHandler(this.OnGridSizeAllocated);
				this.retailGrid.SizeAllocated += new Gtk.SizeAllocatedHandler(this.OnGridSizeAllocated);
				return;
			}
			// Picks the leftmost column whose cell is editable and starts editing it on the first
			// row; if no column is editable, nothing happens.
			Warehouse.Component.ListView.Column firstColumn = this.retailGrid.ColumnController.FirstOrDefault(c => c.ListCell.IsEditable);
			if (firstColumn != null)
				BeginCellEditAt(0, firstColumn.Index);
		}

		/// <summary>
		/// Returns true when there is nothing to commit, so callers can go on moving the cursor.
		/// Otherwise it returns the result of the setter for the column.
		/// </summary>
		private bool CommitEditedCell()
		{
			if (this.retailGrid == null)
				return true;
			Warehouse.Component.ListView.CellPosition cell = this.retailGrid.EditedCell;
			if (!cell.IsValid)
				return true;

			int row = cell.Row;
			string value = this.retailGrid.EditedCellValue.ToString();

			// The column is chosen by cursorAtColumn, the column BeginCellEditAt last opened, not
			// by the edited cell's own column. Columns that are not created are skipped through
			// their null checks.
			if (this.colItem != null && this.cursorAtColumn == this.colItem.Index)
			{
				return AddItemByCode(row, value);
			}
			if (this.colQuantity != null && this.cursorAtColumn == this.colQuantity.Index)
			{
				return TryApplyQuantityExpression(row, value);
			}
			if (this.colSalePrice != null && this.cursorAtColumn == this.colSalePrice.Index)
			{
				return SetUnitPrice(row, value);
			}
			if (this.colDiscount != null && this.cursorAtColumn == this.colDiscount.Index)
			{
				return SetDiscountPercent(row, value);
			}
			if (this.colDiscountValue != null && this.cursorAtColumn == this.colDiscountValue.Index)
			{
				return SetDiscountValue(row, value);
			}
			if (this.colLot != null && this.cursorAtColumn == this.colLot.Index)
			{
				return SetLot(row, value);
			}
			if (this.colSerialNo != null && this.cursorAtColumn == this.colSerialNo.Index)
			{
				return SetSerialNumber(row, value);
			}
			if (this.colExpirationDate != null && this.cursorAtColumn == this.colExpirationDate.Index)
			{
				return SetExpirationDate(row, value);
			}
			if (this.colProductionDate != null && this.cursorAtColumn == this.colProductionDate.Index)
			{
				return this.SetProductionDate(row, value);
			}
			if (this.colLotLocation != null && this.cursorAtColumn == this.colLotLocation.Index)
			{
				return this.SetLotLocation(row, value);
			}

			return true;
		}

		private void FocusDetailByItemName(string itemName)
		{
			// Only the first detail with an exactly equal item name is focused, on the item
			// column; if none matches, the cursor stays where it is.
			for (int i = 0; i < this.saleOperation.Details.Count; i++)
			{
				if (this.saleOperation.Details[i].ItemName == itemName)
				{
					BeginCellEditAt(i, colItem.Index);
					break;
				}
			}
		}

		private bool BeginCellEditAt(int row, int col)
		{
			this.retailGrid.DisableEdit = false;

			// Before leaving a valid row for another one, the old row's detail is shown once more,
			// so the display reflects the row being left.
			if (row != this.retailGrid.FocusedRow && retailGrid.FocusedRow >= 0 && retailGrid.FocusedRow < saleOperation.Details.Count)
			{
				this.ShowFocusedDetail();
			}

			// If the grid refuses the edit, the cursor column and the clear-row button are left
			// unchanged.
			if (this.retailGrid.BeginCellEdit(new Warehouse.Component.ListView.CellEventArgs(col, row)) == false)
				return false;

			retailGrid.ScrollToRow(row);
			cursorAtColumn = col;

			this.ShowFocusedDetail();

			// Clearing is offered only for a row that already holds a real item (ItemId above
			// zero) and only outside edit mode.
			this.btnClearRow.Enabled = this.saleOperation.Details[retailGrid.FocusedRow].ItemId > 0 && editMode == false;

			return true;
		}

		private bool EditCellIfValid(int row, int col)
		{
			this.retailGrid.DisableEdit = false;

			// Editing is allowed only after the location check passes; a row or column of -1 means
			// re-check without moving the cursor. A failed check locks the grid against editing.
			if (this.CheckLocationAllowed())
				return (row >= 0 && col >= 0) ? BeginCellEditAt(row, col) : true;

			this.retailGrid.DisableEdit = true;

			return false;
		}

		private void MoveToNextRow(int col)
		{
			if (!this.retailGrid.EditedCell.IsValid)
				return;

			// Stops at the last model row; moving down never adds a new line.
			if (this.retailGrid.EditedCell.Row + 1 >= this.retailGrid.Model.Count)
				return;

			BeginCellEditAt(this.retailGrid.EditedCell.Row + 1, col);
		}

		private void MoveToPreviousRow(int col)
		{
			if (!this.retailGrid.EditedCell.IsValid)
				return;

			if (this.retailGrid.EditedCell.Row <= 0)
				return;

			BeginCellEditAt(this.retailGrid.EditedCell.Row - 1, col);
		}

		private void DeleteCurrentRow(bool beginEdit, bool undo = true)
		{
			if (!this.retailGrid.EditedCell.IsValid || AccessRights.IsDenied(AccessRights.DeleteRow, true, true))
				return;

			// In edit mode no detail is removed: a quantity edit is cancelled and the same cell is
			// reopened.
			if (this.editMode)
			{
				Warehouse.Component.ListView.CellPosition cell = this.retailGrid.EditedCell;
				if (cell.Column == this.colQuantity.Index)
				{
					this.retailGrid.CancelCellEdit();
				}
				BeginCellEditAt(cell.Row, cell.Column);
			}
			else
			{
				if (this.saleOperation.Details.Count > 1)
				{
					int col = this.retailGrid.EditedCell.Column;
					int row = this.retailGrid.EditedCell.Row;

					int nextRow;
					if (row < this.saleOperation.Details.Count)
					{
						// Check for Combo Deletion
						SaleDetail curDetail = this.saleOperation.Details[row];
						// A combo child cannot be removed on its own. Deleting its parent removes
						// the whole combo, and the row index is then clamped to the shortened
						// list.
						if (curDetail.IsComboChild)
						{
							return;
						}
						else if (ComboService.HasChildren(this.saleOperation.Details, curDetail))
						{
							ComboService.Remove(this.saleOperation, curDetail, undo);
							BeginCellEditAt(Math.Min(row, this.saleOperation.Details.Count - 1), col);
							return;
						}
					}
					// When the last line is deleted, the cursor moves up one row; otherwise it
					// stays on the same index, where the following line has moved up.
					if (row == this.saleOperation.Details.Count - 1)
					{
						// If last row
						this.saleOperation.RemoveDetail(row, undo);
						nextRow = row - 1;
					}
					else
					{
						string unitItemName = this.saleOperation.Details[row].UnitItemName;
						double unitRatio = this.saleOperation.Details[row].UnitQuantity;
						// Sends the removed line to the customer display as a negative quantity at
						// unit price. For example, UnitQuantity 2 and Total 10 show as -2 at 5.
						double pricesTotals = this.saleOperation.Details[row].Total / unitRatio;
						BusinessDomain.DeviceManager.DisplayNameQttyPrice(unitItemName, (unitRatio * -1), pricesTotals);
						this.saleOperation.RemoveDetail(row, undo);
						nextRow = row;
					}
					if (beginEdit)
					{
						BeginCellEditAt(nextRow, col);
					}
					else
					{ 
						EditPreviousCell(row, Gdk.Key.Left);
					}
				}
				else
				{
					// With a single line, the sale is emptied and one blank detail is added, so
					// the grid always keeps a row to type into.
					this.saleOperation.ClearDetails(undo);
					this.saleOperation.AddNewDetail();
					BeginCellEditAt(0, this.colItem.Index);
				}
			}
		}

		private void AddItemWithQuantity(Item item, double qtty = 1)
		{
			// The item goes into the last grid row, its quantity is set, and the cursor then moves
			// on as if Return were pressed in the discount value column. Any failing step stops
			// the chain.
			int lastRow = retailGrid.Model.Count - 1;
			if (this.AddItemByCode(lastRow, item.Name) == false)
				return;

			if (this.TryApplyQuantityExpression(lastRow, qtty.ToString()) == false)
				return;

			this.NavigateForwardFromDiscountValue(lastRow, Gdk.Key.Return);
		}

		private void AssignLotToDetail(BindList<SaleDetail> details, SaleDetail detail, bool forceChooseLot = false)
		{
			// Nothing is done when lots are turned off or the detail has no item yet (ItemId below
			// zero).
			if (!AppContext.AppConfig.ItemsManagementUseLots)
				return;
			if (detail.ItemId < 0)
				return;

			// Details that do not use saved lots only take the lot read from the scanned code, if
			// any.
			if (!detail.UsesSavedLots)
			{
				if (this.codeLot != null)
					detail.Lot = this.codeLot;
				return;
			}
			if (detail.LotId > 0)
				return;

			Warehouse.Business.Entities.Lot lot;
			// Outside restaurant mode, and unless a choice is forced, the operation picks lots by
			// itself.
			if (forceChooseLot == false && AppContext.AppConfig.ItemsManagementType != ItemsManagementType.Restaurant)
			{
				saleOperation.LotsEvaluate(details, detail, this.codeLot, false);
				return;
			}

			// When exactly one lot is available it is taken without showing the dialog. Otherwise
			// the user chooses, and cancelling or choosing nothing leaves the detail as it was.
			using (var chooseLot = new Warehouse.Presentation.Dialogs.ChooseLot(detail.ItemId, detail.ItemName, saleOperation.LocationId))
			{
				var availableLots = Warehouse.Business.Entities.Lot.GetAvailable(detail.ItemId, saleOperation.LocationId);
				if (availableLots.Count == 1)
				{
					lot = availableLots.First();
				}
				else if (chooseLot.Run() == (int)ResponseType.Ok)
				{
					lot = chooseLot.SelectedItem;
				}
				else
					return;

				if (lot == null)
					return;
			}

			// The quantity assigned to the lot is capped by what the lot holds: with 3 available
			// and a line quantity of 5, 3 is used.
			double qttyLot = Math.Min(lot.AvailableQuantity, saleOperation.GetDetailQuantityForLot(detail));
			saleOperation.EvaluateQuantityForLot(detail, qttyLot, qttyLot);

			detail.LotEvaluate(lot);
		}

		private bool AddItemByCode(int row, string val)
		{
			lblLastOperationTotal.Markup = TextTable.GetString40();
			// Under a trial license, entry stops from the sixth line on (row index above 4).
			if (row > 4 && AppContext.LicenseConsumer.Status == Warehouse.Business.Licensing.LicenseConsumerStatus.Trial)
			{
				MessageError.ShowDialog(string.Format(Translator.GetString(TextTable.GetString97(), null), DataHelper.ProductName), ErrorSeverity.Warning, null, MessageButtons.Ok);
				return false;
			}
			barcodeUsed = false;
			int focusedRow = this.retailGrid.FocusedRow;

			// Changing the item on any row but the last counts as a deletion, so it is refused
			// when deleting rows is denied.
			if (AccessRights.IsDenied(AccessRights.DeleteRow, false, true) && focusedRow < this.retailGrid.Model.Count - 1)// if is not last line
				return false;

			var curDetail = this.saleOperation.Details[row];
			// When the edited row sits below the focused row, the detail is moved to just after
			// the focused row. For example, focused 2 and row 5 moves it to index 3, and row is
			// updated to match.
			if (focusedRow < row)
			{
				saleOperation.Details.RemoveAt(row);
				saleOperation.Details.Insert(focusedRow + 1, curDetail);
				row = focusedRow + 1;
			}
			// Re-entering the item's own name or unit item name keeps the line without a new
			// lookup.
			if (curDetail.ItemId >= 0 && (curDetail.ItemName == val || curDetail.UnitItemName == val))
				return true;

			var qtty = curDetail.Quantity;
			long savedLotId = 0;
			Item item;
			// The lookup also fills the scan state (barcodeUsed, codeQtty, codeLot, savedLotId).
			// Passing the sale's location restricts it only when the detail uses saved lots.
			if (saleOperation.Details[row].UsesSavedLots)
				item = Item.GetByAny(val, ref barcodeUsed, ref codeQtty, ref codeLot, ref savedLotId, this.saleOperation.LocationId);
			else
				item = Warehouse.Business.Entities.Item.GetByAny(val, ref barcodeUsed, ref codeQtty, ref codeLot, ref savedLotId, null);

			// if is a combo
			if (item != null && curDetail.ItemId < 0 && ComboDefinition.Cache.IsCombo(item.Id))
			{
				// Combos are expanded only onto an empty line. False is returned, so callers such
				// as CommitEditedCell and AddItemWithQuantity do not go on with this row.
				this.AddComboItem(item);
				return false;
			}

			if (this.EvaluateItemForRow(row, item, false) == false)
				return false;

			// With no quantity in the code, the line's previous quantity is kept as the pending
			// quantity for ConfirmEntryAndAdvance.
			if (Number.IsZero(this.codeQtty))
				this.codeQtty = qtty;

			// A lot recorded against the scanned code is applied to the line when it can be found.
			if (curDetail.UsesSavedLots && savedLotId >= 0)
			{
				Warehouse.Business.Entities.Lot lot = Warehouse.Business.Entities.Lot.GetByStoreId(savedLotId);
				if (lot != null)
					curDetail.LotEvaluate(lot);
			}

			return true;
		}

		private bool EvaluateItemForRow(int row, Item item, bool isMissing)
		{
			Warehouse.Business.Operations.SaleDetail det = this.saleOperation.Details[row];

			// Computed before ItemEvaluate, because that call replaces the detail's item and its
			// Id.
			bool itsChangingDetailItem = item != null && det.ItemId != item.Id;

			// The line takes the item's price in the sale's price group (ItemEvaluate's third argument updates the
			// price, as 016 reads it; an item picked for a missing code was given the price typed before).
			bool updateRules = this.saleOperation.Details[row].ItemEvaluate(item, this.ResolvePriceGroup(), true);

			if (updateRules == false)
				return false;

			// Price rules are re-run for the line. The flag is set only when a different item
			// replaced one that had price rules applied.
			this.ApplyPriceRules2(det, itsChangingDetailItem && det.AppliedPriceRules != PriceRule.AppliedActions.None);

			return true;
		}

		private long AvailabilityLocationId => this.DiscountLocation.Id;

		private void SaveDetailItemData(Warehouse.Business.Operations.SaleDetail det, Item item)
		{
			// Acts only when the line holds an unsaved temporary item (Id not above zero) that has
			// a name, such as a code typed for a missing item.
			Item tempItem = det.Item;
			if (tempItem == null || tempItem.Id > 0 || string.IsNullOrWhiteSpace(tempItem.Name))
				return;

			string tempItemCode;
			if (item.Id > 0)
			{
				// Include original catalog, barcodes, or name on the chosen item
				bool verifiable = false;
				// The code to keep is picked in order: first, second and third barcode, then the
				// three catalog numbers, then the name. Only barcodes are checked as valid global
				// barcodes.
				if (!string.IsNullOrWhiteSpace(tempItem.BarCode))
				{
					tempItemCode = tempItem.BarCode;
					verifiable = BarcodeGenerator.IsValidGlobalBarcode(tempItemCode);
				}
				else if (!string.IsNullOrWhiteSpace(tempItem.BarCode2))
				{
					tempItemCode = tempItem.BarCode2;
					verifiable = BarcodeGenerator.IsValidGlobalBarcode(tempItemCode);
				}
				else if (!string.IsNullOrWhiteSpace(tempItem.BarCode3))
				{
					tempItemCode = tempItem.BarCode3;
					verifiable = BarcodeGenerator.IsValidGlobalBarcode(tempItemCode);
				}
				else if (!string.IsNullOrWhiteSpace(tempItem.Catalog))
				{
					tempItemCode = tempItem.Catalog;
				}
				else if (!string.IsNullOrWhiteSpace(tempItem.Catalog2))
				{
					tempItemCode = tempItem.Catalog2;
				}
				else if (!string.IsNullOrWhiteSpace(tempItem.Catalog3))
				{
					tempItemCode = tempItem.Catalog3;
				}
				else
				{
					tempItemCode = tempItem.Name;
				}

				// A valid barcode goes into the chosen item's first empty barcode slot; any other
				// code goes into its first empty catalog slot. The item is saved only if a slot
				// was free.
				if (verifiable || item.Name != tempItem.Name)
				{
					bool itsChanged = true;
					if (verifiable && string.IsNullOrWhiteSpace(item.BarCode))
						item.BarCode = tempItemCode;
					else if (verifiable && string.IsNullOrWhiteSpace(item.BarCode2))
						item.BarCode2 = tempItemCode;
					else if (verifiable && string.IsNullOrWhiteSpace(item.BarCode3))
						item.BarCode3 = tempItemCode;
					else if (string.IsNullOrWhiteSpace(item.Catalog))
						item.Catalog = tempItemCode;
					else if (string.IsNullOrWhiteSpace(item.Catalog2))
						item.Catalog2 = tempItemCode;
					else if (string.IsNullOrWhiteSpace(item.Catalog3))
						item.Catalog3 = tempItemCode;
					else
						itsChanged = false;

					if (itsChanged)
						item.CommitChanges();
				}
			}
			// Runs for saved and unsaved items alike: the temporary item's cost or retail price is
			// carried over, depending on which price the line uses.
			if (det.GetUsePriceIn())
				item.Cost = tempItem.Cost;
			else
				item.SetPriceGroupPrice(this.ResolvePriceGroup(), tempItem.RetailPrice);
		}

		private void ResolveScannedCode(string val)
		{
			int row = this.retailGrid.EditedCell.Row;

			// When a non-last row is being edited and deleting rows is denied, the grid is locked
			// and the code is not resolved.
			if ((row != this.retailGrid.Model.Count - 1)
				&& AccessRights.IsDenied(AccessRights.DeleteRow, true, true)
				&& row <= this.retailGrid.Model.Count - 2)
			{
				this.retailGrid.DisableEdit = true;
				return;
			}

			Warehouse.Business.Entities.Item[] items = null;
			if (AppContext.AppConfig.ShowItemSuggestionsWhenNotFound)
			{
				items = Warehouse.Presentation.Suggestion.EntityMissing.ShowItemMissing(val, (Warehouse.Business.Operations.Operation)(this.saleOperation), (Warehouse.Business.Operations.OperationDetail)(this.saleOperation.Details)[row]);
			}
			if (items == null)
			{
				// Without suggestions, the code is tried as a partner card first; a match sets the
				// sale's partner instead of adding an item.
				Warehouse.Business.Entities.Partner partner = Warehouse.Business.Entities.Partner.GetByCard(val);
				if (partner != null && !string.IsNullOrWhiteSpace(val))
				{
					this.SetPartner(partner);
				}
				else if (AppContext.RetailProfile.ShowChooseItemOnWrongCode
					&& BusinessDomain.RestrictionTree.GetRestriction(TextTable.GetString17()) == UserRestrictionState.NotRestricted)
				{
					// The item chooser opens only when the retail profile asks for it on wrong
					// codes and the user is not restricted. Otherwise a warning naming the code is
					// shown.
					var dialog = new ChooseEditItem(this.AvailabilityLocationId, this.ResolvePriceGroup(), val, true);
					if (dialog.Run() == (int)ResponseType.Ok)
					{
						items = dialog.SelectedItems.ToArray();
					}
				}
				else
				{
					MessageError.ShowDialog(string.Format(Translator.GetString(TextTable.GetString98(), null), val), ErrorSeverity.Warning, null, MessageButtons.Ok);
				}
			}

			// The scan state is cleared here, so nothing read from the rejected code reaches the
			// lines.
			this.barcodeUsed = false;
			this.codeQtty = 0;
			this.codeLot = null;

			bool atLeastOneAdded = false;
			if (items != null)
			{
				// Chosen items fill consecutive rows, adding details as needed. The row index
				// advances only when an item is accepted, so a rejected item's row is reused by
				// the next one.
				foreach (Warehouse.Business.Entities.Item item in items)
				{
					if (row >= this.saleOperation.Details.Count)
					{
						this.saleOperation.AddNewDetail();
					}
					SaveDetailItemData(this.saleOperation.Details[row], item);

					if (EvaluateItemForRow(row, item, true))
					{
						atLeastOneAdded = true;
						row++;
					}
				}
			}

			if (atLeastOneAdded)
			{
				// After at least one item is added, the cursor advances from the row where editing
				// started. If none was added, it returns to the item column.
				this.ConfirmEntryAndAdvance(this.retailGrid.EditedCell.Row, Gdk.Key.Return);
				return;
			}
			BeginCellEditAt(row, colItem.Index);
		}

		private void OnCellButtonPress(object o, Warehouse.Component.ListView.CellButtonPressEventArgs args)
		{
			// Clicking another cell first commits the current edit and then moves there; clicking
			// the same cell only repeats the location check.
			if (this.retailGrid.EditedCell != args.Cell)
			{
				CommitEditedCell();
				this.EditCellIfValid(args.Cell.Row, args.Cell.Column);
			}
			else
			{
				this.EditCellIfValid(-1, -1);
			}

			if (this.retailGrid.DisableEdit)
				return;

			// Only a double click opens the value chooser for the cell.
			if (args.EventButton.NPress != 2)
				return;

			object value = this.retailGrid.EditedCellValue;
			this.GridNavigator.ChooseCellValue(AddItemByCode, ResolveScannedCode, (value == null) ? string.Empty : value.ToString());
		}

		private void OnCellKeyPress2(object o, Warehouse.Component.ListView.CellKeyPressEventArgs args)
		{
			// The navigator handles the key first; otherwise the key is looked up among the quick
			// item shortcuts.
			if (this.GridNavigator.ColumnKeyPress(args, this.colItem.Index, ResolveScannedCode, AddItemByCode, EditPreviousCell,
													this.ConfirmEntryAndAdvance))
				return;
			string itemName;
			bool foundTemplateKey = BusinessDomain.QuickItems.TryGetValue(KeyShortcuts.KeyToString(args.EventKey), out itemName);
			if (!foundTemplateKey)
				return;
			if (!AddItemByCode(this.retailGrid.EditedCell.Row, itemName))
				return;
			int row = this.retailGrid.EditedCell.Row;
			// A shortcut item is raised by one unit ratio, and the cursor goes to the item column
			// of the next row, which is added if missing.
			TryChangeQuantity(ref row, this.saleOperation.Details[row].UnitRatio);
			if (this.saleOperation.Details.Count <= row + 1)
			{
				this.saleOperation.AddNewDetail();
			}
			BeginCellEditAt(row + 1, this.colItem.Index);
			args.MarkAsHandled();
		}

		private void EditPreviousCell(int row, Gdk.Key key)
		{
			GridNavigator.EditPrevOnFirst(row, key, this.colDiscountValue, this.NavigateBackFromDiscountValue, this.ConfirmPriceRules);
		}

		private void ConfirmEntryAndAdvance(int row, Gdk.Key key)
		{
			// A quantity read from the scanned code is applied before any navigation.
			if (Number.IsZero(this.codeQtty) == false)
			{
				TryChangeQuantity(ref row, codeQtty);
			}

			if (this.barcodeUsed)
			{
				if (Number.IsZero(this.codeQtty))
				{
					string qtty = GetTrailingQuantity();
					// A plain barcode scan adds one step of QuantityIncrement times UnitRatio: an
					// increment of 1 with a ratio of 6 adds 6. A trailing quantity overrides the
					// step and is then cleared.
					double increment = this.saleOperation.Details[row].QuantityIncrement * saleOperation.Details[row].UnitRatio;
					if (!string.IsNullOrEmpty(qtty))
					{
						increment = Quantity.ParseExpression(qtty) * saleOperation.Details[row].UnitRatio;
						this.entryQtty.Text = TextTable.GetString40();
					}
					TryChangeQuantity(ref row, increment);
				}

				// After a scan, entry goes straight to the next row's item column, adding a blank
				// line when the current one is last.
				if (this.saleOperation.Details.Count <= row + 1)
				{
					this.saleOperation.AddNewDetail();
				}
				BeginCellEditAt(row + 1, this.colItem.Index);
			}
			else
			{

				// A typed code goes on to the quantity cell, or skips past it when that column
				// cannot be edited.
				if (this.colQuantity != null && this.colQuantity.ListCell.IsEditable)
				{
					BeginCellEditAt(row, this.colQuantity.Index);
				}
				else
				{
					this.NavigateForwardFromQuantity(row, key);
				}
			}

			// When the code carried a quantity above 1, the cursor also skips past the discount
			// columns.
			if (this.codeQtty > 1)
			{
				this.NavigateForwardFromDiscount(row, key);
			}

			this.codeQtty = 0;
		}

		private bool TryApplyQuantityExpression(int row, string val)
		{
			// The typed expression is in display units and is multiplied by the line's unit ratio,
			// so "2" with a ratio of 12 sets 24.
			return TryChangeQuantity(ref row, Quantity.ParseExpression(val) * this.saleOperation.Details[row].UnitRatio);
		}
	}
}
