/*
 * Handles in-place editing of the retail sale grid's detail columns. Each editable column has a
 * setter that parses the typed text into the row's SaleDetail, a button-press handler that commits
 * the previous cell and opens the clicked one, a key-press handler that hands the setter and
 * back/forward navigators to the shared GridNavigator, and navigators that chain quantity,
 * discount, discount value, lot, serial number, expiration date, production date and lot location
 * in that order. Date columns can also open a ChooseDate dialog. Quantity edits feed price-rule
 * evaluation, and the last methods apply, confirm or roll back price rules around saving
 * saleOperation; the three rule-applying methods do nothing when editMode is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Text;
using Gdk;
using GLib;
using Gtk;
using GtkSharp;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Exceptions;
using Warehouse.Business.Licensing;
using Warehouse.Business.Operations;
using Warehouse.Component.ListView;
using Warehouse.Data;
using Warehouse.Data.Model;
using Warehouse.Data.Reflection;
using Warehouse.Data.Xsd;
using Warehouse.FrontOffice.Common;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.Mvc;

namespace Retail.Sales
{
	public partial class RetailSalePage : PageBase
	{
		#region Properties
		public override string HelpFile => TextTable.GetString105();
		public Location DiscountLocation { get; }
		public List<AxisBaseButton> Buttons => buttons;
		public Q StItems => stItems;
		public Partner CurrentPartner => btnPartner.CustomData as Partner;

		/// <summary>
		/// Created on first access and then reused by every column's key handler, bound to
		/// retailGrid with BeginCellEditAt for opening cells and the row-move callbacks for leaving
		/// a row.
		/// </summary>
		public GridNavigator GridNavigator => gridNavigator ?? (gridNavigator =
			new GridNavigator(retailGrid, BeginCellEditAt, MoveToPreviousRow, MoveToNextRow, null));

		/// <summary>
		/// Loaded on first access and kept in priceRules, so every later rule evaluation on this
		/// page works on the same list.
		/// </summary>
		public IManageableListModel<PriceRule> PriceRules => priceRules ?? (priceRules = PriceRule.GetAll());
		#endregion

		#region Events
		public event EventHandler<OperationSavedEventArgs> OperationSaved;
		#endregion

		/// <summary>
		/// Drops the sign first, so -2 is treated as 2. Refusals return false without touching the
		/// detail. Row is passed by reference through to ApplyQuantity. After applying, price rules
		/// are re-evaluated and the customer display is updated; a display failure is only logged
		/// so it cannot undo or block the edit. The result is whatever ApplyQuantity reported.
		/// </summary>
		private bool TryChangeQuantity(ref int row, double quantity)
		{
			quantity = Math.Abs(quantity);
			if (Math.Abs(quantity) > 3 && AppContext.LicenseConsumer.Status == LicenseConsumerStatus.Trial)
			{
				MessageError.ShowDialog(string.Format(Translator.GetString(TextTable.GetString99()), DataHelper.ProductName),
					ErrorSeverity.Information);
				return false;
			}
			SaleDetail detail = saleOperation.Details[row];
			bool quantityChanged = !Number.IsEqualTo(detail.Quantity, quantity);
			// Lowering the quantity counts as partly deleting the row. Example: a row holding 5,
			// not the last of 3 rows, set to 2 while DeleteRow is restricted, disables editing and
			// writes a log entry instead. The last row (row + 1 == Count) is exempt.
			if (row + 1 != retailGrid.Model.Count && detail.Quantity > quantity &&
				AccessRights.IsRestricted(AccessRights.DeleteRow, true, true))
			{
				retailGrid.DisableEdit = true;
				ApplicationLogEntry.AddNew(string.Format(Translator.GetString(TextTable.GetString100()),
					Translator.GetOperationTypeGlobalName(OperationType.Sale), detail.ItemName, detail.Quantity,
					quantity));
				return false;
			}
			bool applied = ApplyQuantity(ref row, quantity);
			// Runs whether or not ApplyQuantity succeeded. Rules are recomputed when the quantity
			// really changed, or when no rule has been applied to the detail yet.
			ApplyPriceRules2(detail, quantityChanged || detail.AppliedPriceRules == PriceRule.AppliedActions.None);
			try
			{
				BusinessDomain.DeviceManager.DisplayNameQttyPrice(detail.UnitItemName, detail.UnitQuantity, detail.UnitPriceOut);
			}
			catch (Exception ex)
			{
				ErrorHandling.LogException(ex);
			}
			return applied;
		}

		/// <summary>
		/// The (quantity, row) overload acts as a gate; only when it accepts is the quantity
		/// stored, stock sufficiency checked against DiscountLocation, and a lot assigned.
		/// </summary>
		private bool ApplyQuantity(ref int row, double quantity)
		{
			if (!ApplyQuantity(quantity, row))
			{
				return false;
			}
			SaleDetail detail = saleOperation.Details[row];
			detail.Quantity = quantity;
			detail.CheckForInsufficiency(saleOperation, DiscountLocation.Id);
			AssignLotToDetail(saleOperation.Details, detail, false);
			return true;
		}

		/// <summary>
		/// Committing first stores the value of the cell being left before editing moves to the
		/// clicked cell; every column's button handler follows this order.
		/// </summary>
		private void OnQuantityButtonPressed(object sender, CellButtonPressEventArgs e)
		{
			CommitEditedCell();
			EditCellIfValid(e.Cell.Row, e.Cell.Column);
		}

		private void OnQuantityKeyPress(object sender, CellKeyPressEventArgs e)
		{
			// TryApplyQuantityExpression serves as this column's setter, with the two quantity
			// navigators for moving out of the cell.
			GridNavigator.ColumnKeyPress(e, colQuantity.Index, TryApplyQuantityExpression, NavigateBackFromQuantity, NavigateForwardFromQuantity);
		}

		private void NavigateBackFromQuantity(int row, Gdk.Key move)
		{
			// Moving back from quantity leaves the chain of detail columns and returns to the item
			// column.
			GridNavigator.EditPrev(row, move, colItem, EditPreviousCell);
		}

		private void NavigateForwardFromQuantity(int row, Gdk.Key move)
		{
			GridNavigator.EditNext(row, move, colDiscount, NavigateForwardFromDiscount);
		}

		/// <summary>
		/// Trial licenses refuse prices of 10 or more. ManualSalePrice is only set when the entry
		/// differs from the original price, so retyping the same price leaves the flag as it was.
		/// </summary>
		private bool SetUnitPrice(int row, string text)
		{
			double unitPriceOut = Currency.ParseExpression(text);
			if (unitPriceOut >= 10 && AppContext.LicenseConsumer.Status == LicenseConsumerStatus.Trial)
			{
				MessageError.ShowDialog(string.Format(Translator.GetString(TextTable.GetString64()), DataHelper.ProductName),
					ErrorSeverity.Information);
				return false;
			}
			SaleDetail detail = saleOperation.Details[row];
			if (!Number.IsEqualTo(detail.UnitOriginalPriceOut, unitPriceOut))
			{
				detail.ManualSalePrice = true;
			}
			saleOperation.Details[row].UnitOriginalPriceOutEvaluate(Currency.ParseExpression(text));
			return true;
		}

		private bool SetDiscountPercent(int row, string text)
		{
			// Zero is accepted; only a negative percentage is rejected, after which the same cell
			// is reopened for correction.
			double discount = Percent.ParseExpression(text);
			if (discount < 0)
			{
				MessageError.ShowDialog(Translator.GetString(TextTable.GetString101()));
				BeginCellEditAt(row, colDiscount.Index);
				return false;
			}
			ApplyDiscount(row, discount);
			return true;
		}

		/// <summary>
		/// Shared by the discount-percent setter; ManualDiscount is raised only when the new value
		/// differs from the stored one.
		/// </summary>
		private void ApplyDiscount(int row, double discount)
		{
			SaleDetail detail = saleOperation.Details[row];
			if (!Number.IsEqualTo(detail.Discount, discount))
			{
				detail.ManualDiscount = true;
			}
			saleOperation.Details[row].DiscountEvaluate(discount);
		}

		private void OnDiscountButtonPressed(object sender, CellButtonPressEventArgs e)
		{
			CommitEditedCell();
			EditCellIfValid(e.Cell.Row, e.Cell.Column);
		}

		private void OnDiscountKeyPress(object sender, CellKeyPressEventArgs e)
		{
			GridNavigator.ColumnKeyPress(e, colDiscount.Index, SetDiscountPercent, NavigateBackFromDiscount,
				NavigateForwardFromDiscount);
		}

		private void NavigateBackFromDiscount(int row, Gdk.Key move)
		{
			GridNavigator.EditPrev(row, move, colQuantity, NavigateBackFromQuantity);
		}

		private void NavigateForwardFromDiscount(int row, Gdk.Key move)
		{
			GridNavigator.EditNext(row, move, colDiscountValue, NavigateForwardFromDiscountValue);
		}

		private bool SetDiscountValue(int row, string text)
		{
			// Parsed with the operation's totals price type; a negative amount is rejected and the
			// cell reopened, as for the percentage.
			double discountValue = Currency.ParseExpression(text, saleOperation.TotalsPriceType);
			if (discountValue < 0)
			{
				MessageError.ShowDialog(Translator.GetString(TextTable.GetString102()));
				BeginCellEditAt(row, colDiscountValue.Index);
				return false;
			}
			ApplyDiscountValue(row, discountValue);
			return true;
		}

		private void ApplyDiscountValue(int row, double discountValue)
		{
			SaleDetail detail = saleOperation.Details[row];
			if (!Number.IsEqualTo(detail.DiscountValue, discountValue))
			{
				detail.ManualDiscount = true;
			}
			saleOperation.Details[row].DiscountValueEvaluate(discountValue);
		}

		private void OnDiscountValueButtonPressed(object sender, CellButtonPressEventArgs e)
		{
			CommitEditedCell();
			EditCellIfValid(e.Cell.Row, e.Cell.Column);
		}

		private void OnDiscountValueKeyPress(object sender, CellKeyPressEventArgs e)
		{
			GridNavigator.ColumnKeyPress(e, colDiscountValue.Index, SetDiscountValue, NavigateBackFromDiscountValue,
				NavigateForwardFromDiscountValue);
		}

		private void NavigateBackFromDiscountValue(int row, Gdk.Key move)
		{
			GridNavigator.EditPrev(row, move, colDiscount, NavigateBackFromDiscount);
		}

		private void NavigateForwardFromDiscountValue(int row, Gdk.Key move)
		{
			GridNavigator.EditNext(row, move, colLot, NavigateForwardFromLot);
		}

		private bool SetLot(int row, string text)
		{
			// Blank or whitespace input is replaced by a fixed text from TextTable rather than
			// stored as empty.
			saleOperation.Details[row].Lot = string.IsNullOrWhiteSpace(text) ? TextTable.GetString103() : text;
			return true;
		}

		private void OnLotButtonPressed(object sender, CellButtonPressEventArgs e)
		{
			CommitEditedCell();
			EditCellIfValid(e.Cell.Row, e.Cell.Column);
		}

		private void OnLotKeyPress(object sender, CellKeyPressEventArgs e)
		{
			GridNavigator.ColumnKeyPress(e, colLot.Index, SetLot, NavigateBackFromLot, NavigateForwardFromLot);
		}

		private void NavigateBackFromLot(int row, Gdk.Key move)
		{
			GridNavigator.EditPrev(row, move, colDiscountValue, NavigateBackFromDiscountValue);
		}

		private void NavigateForwardFromLot(int row, Gdk.Key move)
		{
			GridNavigator.EditNext(row, move, colSerialNo, NavigateForwardFromSerial);
		}

		private bool SetSerialNumber(int row, string text)
		{
			saleOperation.Details[row].SerialNumber = text;
			return true;
		}

		private void OnSerialButtonPressed(object sender, CellButtonPressEventArgs e)
		{
			CommitEditedCell();
			EditCellIfValid(e.Cell.Row, e.Cell.Column);
		}

		private void OnSerialKeyPress(object sender, CellKeyPressEventArgs e)
		{
			GridNavigator.ColumnKeyPress(e, colSerialNo.Index, SetSerialNumber, NavigateBackFromSerial,
				NavigateForwardFromSerial);
		}

		private void NavigateBackFromSerial(int row, Gdk.Key move)
		{
			GridNavigator.EditPrev(row, move, colLot, NavigateBackFromLot);
		}

		private void NavigateForwardFromSerial(int row, Gdk.Key move)
		{
			GridNavigator.EditNext(row, move, colExpirationDate, NavigateForwardFromExpiration);
		}

		/// <summary>
		/// GetDateValue yields DateTime.MinValue for text it cannot read, which is stored as null.
		/// Example: "" clears the date and returns true; unreadable text also clears it but returns
		/// false so the edit counts as failed.
		/// </summary>
		private bool SetExpirationDate(int row, string text)
		{
			DateTime date = BusinessDomain.GetDateValue(text);
			ApplyExpirationDate(row, date == DateTime.MinValue ? (DateTime?)null : date);
			return string.IsNullOrWhiteSpace(text) || date != DateTime.MinValue;
		}

		private void ApplyExpirationDate(int row, DateTime? date)
		{
			saleOperation.Details[row].ExpirationDate = date;
		}

		/// <summary>
		/// Preselects the cell's current date when it parses. Cancel reopens the same cell; OK
		/// stores the chosen date and moves on as if Return had been pressed. The row comes from
		/// retailGrid.EditedCell, so a cell must be in edit.
		/// </summary>
		private void ChooseExpirationDate(string text)
		{
			DateTime currentDate = BusinessDomain.GetDateValue(text);
			using (ChooseDate chooseDate = new ChooseDate())
			{
				if (currentDate != DateTime.MinValue)
				{
					chooseDate.Selection = currentDate;
				}
				if (chooseDate.Run() != ResponseType.Ok)
				{
					BeginCellEditAt(retailGrid.EditedCell.Row, colExpirationDate.Index);
				}
				else
				{
					ApplyExpirationDate(retailGrid.EditedCell.Row, chooseDate.Selection);
					NavigateForwardFromExpiration(retailGrid.EditedCell.Row, Gdk.Key.Return);
				}
			}
		}

		private void OnExpirationButtonPressed(object sender, CellButtonPressEventArgs e)
		{
			// Opening the dialog needs a cell that could be opened for editing, editing not
			// disabled, and a double click (NPress == 2); a single click only starts editing.
			CommitEditedCell();
			if (!EditCellIfValid(e.Cell.Row, e.Cell.Column))
			{
				return;
			}
			if (retailGrid.DisableEdit || e.EventButton.NPress != 2)
			{
				return;
			}
			object text = retailGrid.EditedCellValue;
			// The current cell text is passed on, with a null value turned into an empty string.
			GridNavigator.ChooseCellValue(SetExpirationDate, ChooseExpirationDate, text == null ? string.Empty : text.ToString());
		}

		private void OnExpirationKeyPress(object sender, CellKeyPressEventArgs e)
		{
			// Unlike plain text columns, this overload also receives the date chooser, so the
			// navigator can open the dialog from the keyboard.
			GridNavigator.ColumnKeyPress(e, colExpirationDate.Index, ChooseExpirationDate, SetExpirationDate,
				NavigateBackFromExpiration, NavigateForwardFromExpiration);
		}

		private void NavigateBackFromExpiration(int row, Gdk.Key move)
		{
			GridNavigator.EditPrev(row, move, colSerialNo, NavigateBackFromSerial);
		}

		private void NavigateForwardFromExpiration(int row, Gdk.Key move)
		{
			GridNavigator.EditNext(row, move, colProductionDate, NavigateForwardFromProduction);
		}

		/// <summary>
		/// Same parsing and return rules as the expiration date: blank clears and succeeds,
		/// unreadable text clears and fails.
		/// </summary>
		private bool SetProductionDate(int row, string text)
		{
			DateTime date = BusinessDomain.GetDateValue(text);
			ApplyProductionDate(row, date == DateTime.MinValue ? (DateTime?)null : date);
			return string.IsNullOrWhiteSpace(text) || date != DateTime.MinValue;
		}

		private void ApplyProductionDate(int row, DateTime? date)
		{
			saleOperation.Details[row].ProductionDate = date;
		}

		/// <summary>
		/// Mirrors the expiration chooser: cancel reopens the production date cell, OK stores the
		/// date and advances to lot location.
		/// </summary>
		private void ChooseProductionDate(string text)
		{
			DateTime currentDate = BusinessDomain.GetDateValue(text);
			using (ChooseDate chooseDate = new ChooseDate())
			{
				if (currentDate != DateTime.MinValue)
				{
					chooseDate.Selection = currentDate;
				}
				if (chooseDate.Run() != ResponseType.Ok)
				{
					BeginCellEditAt(retailGrid.EditedCell.Row, colProductionDate.Index);
				}
				else
				{
					ApplyProductionDate(retailGrid.EditedCell.Row, chooseDate.Selection);
					NavigateForwardFromProduction(retailGrid.EditedCell.Row, Gdk.Key.Return);
				}
			}
		}

		/// <summary>
		/// Same double-click rule as the expiration column.
		/// </summary>
		private void OnProductionButtonPressed(object sender, CellButtonPressEventArgs e)
		{
			CommitEditedCell();
			if (!EditCellIfValid(e.Cell.Row, e.Cell.Column))
			{
				return;
			}
			if (retailGrid.DisableEdit || e.EventButton.NPress != 2)
			{
				return;
			}
			object text = retailGrid.EditedCellValue;
			GridNavigator.ChooseCellValue(SetProductionDate, ChooseProductionDate, text == null ? string.Empty : text.ToString());
		}

		private void OnProductionKeyPress(object sender, CellKeyPressEventArgs e)
		{
			GridNavigator.ColumnKeyPress(e, colProductionDate.Index, ChooseProductionDate, SetProductionDate,
				NavigateBackFromProduction, NavigateForwardFromProduction);
		}

		private void NavigateBackFromProduction(int row, Gdk.Key move)
		{
			GridNavigator.EditPrev(row, move, colExpirationDate, NavigateBackFromExpiration);
		}

		private void NavigateForwardFromProduction(int row, Gdk.Key move)
		{
			GridNavigator.EditNext(row, move, colLotLocation, NavigateForwardFromLotLocation);
		}

		/// <summary>
		/// Stored exactly as typed, including an empty string.
		/// </summary>
		private bool SetLotLocation(int row, string text)
		{
			saleOperation.Details[row].LotLocation = text;
			return true;
		}

		private void OnLotLocationButtonPressed(object sender, CellButtonPressEventArgs e)
		{
			CommitEditedCell();
			EditCellIfValid(e.Cell.Row, e.Cell.Column);
		}

		private void OnLotLocationKeyPress(object sender, CellKeyPressEventArgs e)
		{
			GridNavigator.ColumnKeyPress(e, colLotLocation.Index, SetLotLocation, NavigateBackFromLotLocation,
				NavigateForwardFromLotLocation);
		}

		private void NavigateBackFromLotLocation(int row, Gdk.Key move)
		{
			GridNavigator.EditPrev(row, move, colProductionDate, NavigateBackFromProduction);
		}

		/// <summary>
		/// Nothing happens in edit mode or when no update is requested. The summary label is
		/// centred and shows a notice only when rule application reports success and the set of
		/// applied actions differs from before; GLib then calls OnTransferKeyPressed after 3000 ms.
		/// </summary>
		private void ApplyPriceRules2(SaleDetail detail, bool updatePriceRules)
		{
			PriceRule.AppliedActions prev = detail.AppliedPriceRules;
			if (!editMode && updatePriceRules &&
				detail.ApplyPriceRules(PriceRules, saleOperation, CurrentPartner.PriceGroup, DiscountLocation.PriceGroup) &&
				prev != detail.AppliedPriceRules)
			{
				lblOperationSummary.Xalign = 0.5f;
				lblOperationSummary.Yalign = 0.5f;
				lblOperationSummary.Text = Translator.GetString(TextTable.GetString104());
				Timeout.Add(3000, OnTransferKeyPressed);
			}
		}

		/// <summary>
		/// In edit mode this returns true without evaluating anything; otherwise the pre-save rule
		/// pass decides, resolving sale rules through a context that carries this page and the VAT
		/// flag.
		/// </summary>
		private bool ConfirmPriceRules(bool priceWithVat = false)
		{
			RuleFilterContext context = new RuleFilterContext { Owner = this, priceWithVat = priceWithVat };
			return editMode || PriceRule.ApplyBeforeOperationSaved(saleOperation, context.ResolveSaleRules, true, PriceRules);
		}

		/// <summary>
		/// Runs the on-save pass and then the after-save pass, in that order, on the same cached
		/// rule list.
		/// </summary>
		private void ApplyRulesOnSave()
		{
			if (editMode)
			{
				return;
			}
			PriceRule.ApplyOnOperationSaved(saleOperation, PriceRules);
			PriceRule.ApplyAfterOperationSaved(saleOperation, PriceRules);
		}

		/// <summary>
		/// Removes details added by rules and restores rule-changed values. With add set, a fresh
		/// empty detail is appended and editing starts in its item column at index Count - 1.
		/// </summary>
		private void RollbackSave(bool add = false)
		{
			PriceRule.RemoveAddedDetails(saleOperation);
			PriceRule.RollbackOnOperationSaveFailed(saleOperation);
			if (!add)
			{
				return;
			}
			saleOperation.AddNewDetail();
			BeginCellEditAt(saleOperation.Details.Count - 1, colItem.Index);
		}
	}
}
