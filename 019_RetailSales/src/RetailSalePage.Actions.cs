/*
 * Handles the user actions on a retail sale page: barcode scans, saving, loading drafts or earlier
 * sales, partner and discount changes, VAT exemption, item selection with quantities, and closing
 * the page. All of these work on the shared saleOperation. After a load or save they reset the
 * grid and totals, and most end by focusing the grid. Most handlers detach OnBarcodeScanned from
 * PresentationDomain.BarcodeRecognized while they run and reattach it in a finally block. This
 * stops a scan from being handled in the middle of a dialog. The two close paths ask whether to
 * save a sale that has real lines. On Yes they commit it as Issued unless it is Invoiced, then log
 * it, and they detach the scanner handler only when the close goes ahead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Text;
using Gtk;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Component;
using Warehouse.Component.ListView;
using static Warehouse.Component.PangoStyle;
using Warehouse.Component.WorkBook;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Item = Warehouse.Business.Entities.Item;

namespace Retail.Sales
{
    public partial class RetailSalePage : PageBase
    {
		/// <summary>
		/// Clears the customer display and records a tracking event named after the operation type.
		/// It then raises OperationSaved with the sale and the discount location id. The delegate
		/// is copied to a local first, so a subscriber removed between the null check and the call
		/// cannot cause a null invocation.
		/// </summary>
		private void RaiseOperationSaved ()
		{
	        BusinessDomain.DeviceManager.DisplayClear ();

	        BusinessDomain.FeedbackProvider.TrackEvent (TextTable.GetString163 (), Str.CamelSpace(Enum.GetName (typeof(OperationType), saleOperation.OperationType)));
	        
	        EventHandler<OperationSavedEventArgs> handler = OperationSaved;
	        if (handler != null)
	            handler (this, new OperationSavedEventArgs () {
	                Operation = saleOperation,
	                LocationId = DiscountLocation.Id
	            });
		}	        
	        
	    /// <summary>
	    /// Applies the price rules that act on a saved operation, and writes a detailed log entry
	    /// with the sale's location, partner and user. Only then does it let the base class finish
	    /// the save.
	    /// </summary>
	    protected override void OnSaveCompleted ()
	    {
	        PriceRule.ApplyOnOperationSaved (saleOperation, PriceRules);

	        ApplicationLogEntry.AddNewDetailedMessage (String.Format(Translator.GetString (TextTable.GetString164 (), null), saleOperation.Location, saleOperation.PartnerName, saleOperation.UserName));
            
	        base.OnSaveCompleted ();
	    }

		/// <summary>
		/// Detaches itself for the whole call so that a second scan cannot re-enter while this one
		/// runs. The finally block reattaches it on every path, including the early returns and
		/// exceptions.
		/// </summary>
		void OnBarcodeScanned(object s, BarcodeScannedArgs t)
		{
			try {
				PresentationDomain.BarcodeRecognized -= OnBarcodeScanned;
				
				// A scanned code is first tried as a partner card. A card that belongs to the
				// sale's current partner does not switch partners and is then tried as an item
				// code.
				var card = Partner.GetByCard(t.Barcode.Trim());
				if (card != null && card.Id != saleOperation.PartnerId)
				{
					SetPartner(card);
					return;
				}

				// If no item matches the code on the edited row, the code is passed on to
				// ResolveScannedCode and no new row is prepared.
				if (!AddItemByCode(retailGrid.EditedCell.Row, t.Barcode.Trim()))
				{
					ResolveScannedCode (t.Barcode.Trim ());
					return;
				}

				// TryChangeQuantity gets the row by ref, so the row used below is the one it
				// leaves. For example, with currentrow 2 and 3 details, 3 <= 3 adds a detail, so
				// row 3 exists before editing starts there.
				int currentrow = retailGrid.EditedCell.Row;
				TryChangeQuantity (ref currentrow, saleOperation.Details [currentrow].UnitRatio);
				
				if (saleOperation.Details.Count <= currentrow + 1)
					saleOperation.AddNewDetail ();
					
				BeginCellEditAt (currentrow + 1, colItem.Index);
				
			} finally {
				PresentationDomain.BarcodeRecognized += OnBarcodeScanned;
			}
		}

		/// <summary>
		/// Saves the current sale. The state becomes Issued only when there are unsaved changes and
		/// the sale is not already Invoiced, because an invoiced sale may already be committed.
		/// </summary>
		void OnSaveClicked (object s, EventArgs t)
		{
		    // The operation may have been saved already when we had to process the pending payments and issue the invoice.
		    if (saleOperation.IsDirty && saleOperation.State != OperationState.Invoiced)
		        saleOperation.SetState (OperationState.Issued);

			// Ask for the operation date
			if (retailProfile.AskDateBeforeSaving) {
				// Cancelling the date dialog aborts the whole save, so nothing is committed. With
				// date asking turned off, the business day is used instead.
				ChooseDate dg = new ChooseDate ();
				if (dg.Run () == ResponseType.Ok)
					saleOperation.Date = dg.Selection.Date;
				else
					return;
			} else {
				saleOperation.Date = BusinessDomain.Today;
			}
			
			// The time stamp is set just before Commit so that it records the moment of saving,
			// not the chosen date.
			saleOperation.TimeStamp = BusinessDomain.Now;
		
			saleOperation.Commit ();
			
			// Log changes
			saleOperation.LogChanges (true);

			RaiseOperationSaved ();

			retailGrid.Hide ();
			retailGrid.ShowAll ();
			
			// Loading with no id starts a fresh, empty sale after the committed one.
			LoadSale (null);
			RefreshTotals ();
			
			// Auto-Logout
			if (retailProfile.AutoLogout) {
				// With auto-logout on, the page goes through the full close path, which destroys
				// the page and changes the user.
				OnPageClose2 (null, EventArgs.Empty);
			}

            FocusRetailGrid();
		}
		/// <summary>
		/// Lets the user pick a draft sale and load it. Editing then starts on its last row's item
		/// column. Cancelling the chooser only returns focus to the grid and leaves the current
		/// sale loaded.
		/// </summary>
		void OnChooseDraftClicked (object s, EventArgs t)
		{
			try {
				PresentationDomain.BarcodeRecognized -= OnBarcodeScanned;
		        
				lblLastOperationTotal.Markup = TextTable.GetString40 ();
				
				var sd = new SaleChooser ();
				if (sd.Run() != ResponseType.Ok) 
				{
                    FocusRetailGrid();
                    return;
				}

				LoadSale (sd.SelectedItemId);

				retailGrid.Hide ();
				retailGrid.ShowAll ();
				BeginCellEditAt (saleOperation.Details.Count - 1, colItem.Index);
				
				RefreshTotals ();
			    FocusRetailGrid();
			} finally {
				PresentationDomain.BarcodeRecognized += OnBarcodeScanned;
			}
		}

	    /// <summary>
	    /// Works like the draft chooser but picks from printable sales. Cancelling keeps the
	    /// current sale, and a chosen one is loaded with editing placed on its last row.
	    /// </summary>
	    void OnChooseSaleClicked (object s, EventArgs t)
	    {
	        try {
	            PresentationDomain.BarcodeRecognized -= OnBarcodeScanned;
	            
	            lblLastOperationTotal.Markup = TextTable.GetString40 ();
	            var sd = new PrintableSaleChooser ();
	            if (sd.Run () != ResponseType.Ok) 
				{
				    FocusRetailGrid();
	                return;
				}

	            LoadSale (sd.SelectedItemId);

	            retailGrid.Hide ();
	            retailGrid.ShowAll ();
	            BeginCellEditAt (saleOperation.Details.Count - 1, colItem.Index);

	            RefreshTotals ();
			    FocusRetailGrid();
	        } finally {
	            PresentationDomain.BarcodeRecognized += OnBarcodeScanned;
	        }
	    }
		
		/// <summary>
		/// Asks for confirmation only when the retail profile requires it, and anything but Yes
		/// stops here. The deletion itself is left to DeleteCurrentRow.
		/// </summary>
		void OnCloseSaleClicked (object s, EventArgs t)
		{
			lblLastOperationTotal.Markup = TextTable.GetString40 ();
			
			if (retailProfile.AskBeforeSaving && 
			    Message.ShowQuestionDialog (Translator.GetString(TextTable.GetString165 ()), Translator.GetString(TextTable.GetString166 ()), TextTable.GetString40 (), TextTable.GetString56 (), MessageButtons.Yes | MessageButtons.No) != ResponseType.Yes)
				return;
			
			DeleteCurrentRow (true, true);
		    FocusRetailGrid();
		}
		
		void OnNewSaleClicked (object s, EventArgs t)
		{
			BusinessDomain.DeviceManager.DisplayClear ();
			lblLastOperationTotal.Markup = TextTable.GetString40 ();
			
			// A true result from the access-key request stops the handler before anything is
			// cleared.
			if (AccessRights.RequestAccessKey(AccessRights.DeleteRow, true, true))
				return;
			
			// Only rows with a real item (ItemId above 0) and a non-blank name count. A sale made
			// only of placeholder rows is cleared without asking.
			if (saleOperation.Details.Count (x => x.ItemId > 0 && !String.IsNullOrWhiteSpace (x.ItemName)) > 0) {
				// The question text depends on editMode, so an edited sale and a new one get
				// different warnings. The question is shown only when the profile asks before
				// saving.
				string msg = editMode ? Translator.GetString (TextTable.GetString167 ()) : Translator.GetString(TextTable.GetString168 ());
				if (retailProfile.AskBeforeSaving && Message.ShowQuestionDialog (Translator.GetString(TextTable.GetString169 ()), msg, TextTable.GetString40 (), TextTable.GetString56 (), MessageButtons.Yes | MessageButtons.No) != ResponseType.Yes)
					return;
			}
			
			// A new sale always starts with the default retail partner, whatever partner the
			// previous sale had.
			SetPartner (AppContext.RetailDefaultPartner);

			retailGrid.Hide ();
			retailGrid.ShowAll ();
			
			LoadSale (null);
			RefreshTotals ();

			UpdateDiscountLabel (0);

			FocusRetailGrid ();

		    // Resets the shared static fiscal parameter so that it does not carry over into the
		    // next sale.
		    OperationFormBase.openFiscalParameter = TextTable.GetString40 ();
		}

		/// <summary>
		/// Lets the user pick a partner from the profile's partner group, behind an access-key
		/// check. A cancelled choice, or the partner the sale already has, leaves the sale
		/// unchanged. The finally block refocuses the grid on every path.
		/// </summary>
		void OnChangePartnerClicked(object s, EventArgs t)
		{
			try {
				PresentationDomain.BarcodeRecognized -= OnBarcodeScanned;
				
				if (AccessRights.RequestAccessKey (AccessRights.ChangePartner, true, false))
					return;

				Partner partner = new PartnerList (retailProfile.PartnersGroupToShow.Key).Choose ();
				if (partner == null)
				{
					FocusRetailGrid ();
					return;
				}
					
				if (saleOperation.PartnerId == partner.Id) {
					FocusRetailGrid ();
					return;
				}
					
				SetPartner (partner);
			} finally {
				FocusRetailGrid ();
				PresentationDomain.BarcodeRecognized += OnBarcodeScanned;
			}
		}

		void OnDiscountClicked(object s, EventArgs t)
		{
			try {
                PresentationDomain.BarcodeRecognized -= OnBarcodeScanned;

				if (AccessRights.RequestAccessKey (AccessRights.ChangeDiscount, false, false))
					return;
				
            	// The discount base is the sum over all lines of GetDiscountBaseValue, so it
            	// includes VAT or not according to the operation's setting.
            	double total = saleOperation.Details.Sum (detail => GetDiscountBaseValue(detail));
				// With a zero base, neither a percentage nor a distribution can be worked out, so
				// only a warning is shown.
				if (Number.IsZero(total))
				{
					MessageError.ShowDialog (Translator.GetString(TextTable.GetString178 ()), ErrorSeverity.Warning, null, MessageButtons.OK);
					return;
				}
				
				// Starts the dialog with the discount already in effect. For example, a base of
				// 200 and TotalPlusVAT of 180 give 20, or 10 when percent discounts are allowed.
				double value = total - saleOperation.TotalPlusVAT;
				if (AppContext.AppConfig.AllowPercentDiscounts)
					value = (total - saleOperation.TotalPlusVAT) * 100 / total;

				// A sale whose total is above its base would give a negative start value, so it is
				// clamped to 0.
				value = Math.Max (0, value);
				var chooseDialog = new AxisNumValueDialog (value, true, 1.0f) {
				    Window = { Heading = Translator.GetString (TextTable.GetString82 ()) }
				};
			    chooseDialog.Window.OptionsButton.GtkLabel.Markup = (string) AppContext.FormatMarkup (Translator.GetString (TextTable.GetString179 ()), TextSize.Large, null, true, false, false, false);
			    chooseDialog.Window.HideButton.GtkLabel.Markup = (string) AppContext.FormatMarkup (Translator.GetString (TextTable.GetString43 ()), TextSize.Large, null, true, false, false, false);

			    if (chooseDialog.Run () != AxisDialogResult.OK)
					return;
					
				double discount = 0;
				// In percent mode, 10 on a base of 200 gives 20. The button's CustomData key is
				// 100 in percent mode and 1 in the two value modes.
				if (chooseDialog.PercentDiscount) {
					discount = chooseDialog.Value * total / 100; 
					btnDiscount.CustomData = new KeyValuePair<long, double>(100, discount);
				} else if (chooseDialog.ValueDiscount) {
					discount = chooseDialog.Value; 
					btnDiscount.CustomData = new KeyValuePair<long, double>(1, discount);
				} else if (chooseDialog.ValueDiscountByTotal) {
					discount = chooseDialog.Value;
					if (discount > total) {
						discount = 0;
					} else {
						discount = total - discount;
					}
					btnDiscount.CustomData = new KeyValuePair<long, double>(1, discount);
				}
				
			    // The per-line discounts come back as an array, and discount may be changed
			    // through ref. If it is not zero afterwards, the user must answer Yes, or nothing
			    // is applied.
			    double[] discounts = saleOperation.CalculateDistributedDiscount(ref discount);
				if (!Number.IsZero (discount) &&
				    MessageError.ShowDialog (Translator.GetString (TextTable.GetString180 ()), ErrorSeverity.Warning, null, MessageButtons.Yes | MessageButtons.No) != ResponseType.Yes) 
					return;

				// Marking the sale dirty before applying makes the save and close paths see the
				// discount as a pending change.
				saleOperation.IsDirty = true;
			    saleOperation.ApplyDistributedDiscount(discounts);
				
				UpdateDiscountLabel (total);
				RefreshTotals ();
			} finally
			{
                FocusRetailGrid ();
				PresentationDomain.BarcodeRecognized += OnBarcodeScanned;
			}
		}

		void OnVatExemptToggled(object s, EventArgs t)
		{
			try {
				PresentationDomain.BarcodeRecognized -= OnBarcodeScanned;
				
				// An untoggled button means VAT is being removed, so the user is asked first. Only
				// a No answer restores the toggle. Any other response, such as closing the dialog,
				// goes on to make the sale exempt.
				if (!btnTaxVAT.Toggled)
				{
					switch (Message.ShowQuestionDialog (String.Format (Translator.GetString(TextTable.GetString181 ()), strTaxVAT), String.Format (Translator.GetString (TextTable.GetString182 ()), strTaxVAT), TextTable.GetString40 (), TextTable.GetString56 (), MessageButtons.Yes | MessageButtons.No)) {
						case ResponseType.No:
							btnTaxVAT.Toggled = true;
							return;
					}

				    saleOperation.SetVATExempt(true);
					return;
				}

				// Toggling the button back on removes the exemption without asking.
				saleOperation.SetVATExempt(false);
			} finally {
				FocusRetailGrid ();
				PresentationDomain.BarcodeRecognized  += OnBarcodeScanned;
			}
		}
		#region Document Overrides

		/// <summary>
		/// nocancel starts true and becomes false only when the save question is dismissed with
		/// neither Yes nor Ok. While it stays true, the finally block detaches the scanner handler,
		/// destroys the page and changes the user. This also happens when an exception is thrown.
		/// </summary>
		protected override void OnPageClose2 (object s, EventArgs t)
		{
			bool nocancel = true;
			try {
				// Cancel any cell editing in progress
				retailGrid.CancelCellEdit ();

				// Pending changes on this operation?
				if (saleOperation.IsDirty) {
					// Check for valid lines
					if (saleOperation.Details.Count (x => (x.ItemId > 0 && !String.IsNullOrWhiteSpace (x.ItemName))) > 0) {
						Message m = new MessageOkCancel (Translator.GetString (TextTable.GetString117 ()), null, Translator.GetString(TextTable.GetString183 ()), TextTable.GetString56 ());
						m.SetButtonText (MessageButtons.Yes, Translator.GetString(TextTable.GetString122 ()));
						m.SetButtonImage (MessageButtons.Yes, FormHelper.LoadImage (TextTable.GetString121 (), 24, 24));
						m.Buttons |= MessageButtons.Yes;
							
						using (m) {
							// Yes commits the sale, as Issued unless it is Invoiced. Ok closes
							// without saving. Any other response keeps the page open.
							switch (m.Run ()) {
								case ResponseType.Yes:
									if (saleOperation.State != OperationState.Invoiced)
							            saleOperation.SetState (OperationState.Issued);
							            
									saleOperation.Commit ();
									break;
								case ResponseType.Ok:
									break;
								default:
									nocancel = false;
									break;
							}
						}
					}
				}

				if (!nocancel)
                    return;
				
				// Log changes
				saleOperation.LogChanges (true);

				// Log on History
				if (saleOperation.State == OperationState.General) {
				    if (AppContext.AppConfig.LogAllChangesInOperations) {
				        if (saleOperation.TotalPlusVAT > 0 || saleOperation.HasRemovedDetails)
							ApplicationLogEntry.AddNew (String.Format (Translator.GetString (TextTable.GetString184 ()), Translator.GetOperationTypeGlobalName (saleOperation.OperationType), saleOperation.Total, saleOperation.TotalPlusVAT));
				    }
				}
			} finally {
				if (nocancel) {
					PresentationDomain.BarcodeRecognized -= OnBarcodeScanned;

					Destroy ();

					OnPageClose ();
					
					PresentationDomain.ChangeUser ();
				}
			}
		}

		/// <summary>
		/// pageCloseRequested is true only while this check runs, and the finally block resets it.
		/// EvaluateSaleDetails(false) decides whether the save question is needed. When it is not,
		/// t.Canceled keeps the value the caller set.
		/// </summary>
		protected override void OnPageCloseRequested (object o, WorkBookPageCloseArgs t)
		{
			try {
				// Cancel any cell editing in progress
				retailGrid.CancelCellEdit ();
				pageCloseRequested = true;
				if (EvaluateSaleDetails(false))
				{
					// An edited sale without changes needs no confirmation.
					if (!editMode || saleOperation.IsDirty)
					{
						// An edited sale gets a confirmation dialog and a new one gets a cancel
						// dialog. Yes commits, Ok lets the close go on without saving, and any
						// other response cancels the close.
						Message m = editMode ? CreateConfirmDialog() : CreateCancelDialog();
						m.SetButtonText (MessageButtons.Yes, Translator.GetString(TextTable.GetString122 ()));
						m.SetButtonImage (MessageButtons.Yes, FormHelper.LoadImage (TextTable.GetString121 (), 24, 24));
						m.Buttons |= MessageButtons.Yes;
						
						using (m) {
							switch (m.Run ()) {
								case ResponseType.Yes:
								    if (saleOperation.State != OperationState.Invoiced)
								        saleOperation.SetState (OperationState.Issued);

									saleOperation.Commit ();
									break;
								case ResponseType.Ok:
									t.Canceled = false;
									break;
								default:
									t.Canceled = true;
									break;
							}
						}
					}
				}
                        
				if (t.Canceled)
					return;
				
				// Log changes
				saleOperation.LogChanges (true);

				// Log on History
				if (saleOperation.State == OperationState.General) {
				    if (AppContext.AppConfig.LogAllChangesInOperations) {
				        if (saleOperation.TotalPlusVAT > 0 || saleOperation.HasRemovedDetails)
							ApplicationLogEntry.AddNew (String.Format (Translator.GetString (TextTable.GetString184 ()), Translator.GetOperationTypeGlobalName (saleOperation.OperationType), saleOperation.Total, saleOperation.TotalPlusVAT));
				    }
				}
			} finally {
				// The scanner handler stays attached when the close is cancelled, because the page
				// remains open.
				if (!t.Canceled)
					PresentationDomain.BarcodeRecognized -= OnBarcodeScanned;
				
				pageCloseRequested = false;
			}
		}
		
		protected override void OnShown ()
		{
			base.OnShown ();
		}

		#endregion

		protected override void OnHelpRequested (object s, EventArgs t)
		{
			FormHelper.ShowWindowHelp (HelpFile);
		}

		/// <summary>
		/// Combo items bypass quantity handling and are added through AddComboItem. A quantity
		/// typed before the item is parsed as an expression. A result that is not positive adds
		/// nothing, but the quantity entry is still cleared.
		/// </summary>
		protected override void OnItemSelected (object s, EventArgs t)
		{
			Item item = s as Item;
			if (item != null && ComboDefinition.Cache.IsCombo (item.Id)) {
				AddComboItem (item);
				RefreshActionButtons ();
				return;
			}

			try {
				string qtty = GetTrailingQuantity ();
				if (!String.IsNullOrWhiteSpace (qtty)) {
					double quantity = Quantity.ParseExpression (qtty);
					if (quantity > 0)
						AddItemWithQuantity (item, quantity);

					RefreshActionButtons ();
					entryQtty.Text = TextTable.GetString40 ();
					return;
				}
			} catch {
				// An invalid quantity expression falls back to the default quantity
			}

			// A weighed item is detected by a marker text in BarCode2, and only when a scale is
			// connected. Other items are added with quantity 1.
			if (item != null && BusinessDomain.DeviceManager.ElectronicScaleConnected && item.BarCode2.ToLowerInvariant ().Contains (TextTable.GetString185 ())) {
				double weight;
				try {
					// The item's retail price is passed to the scale together with the weight
					// request. If reading fails, the user is asked for the quantity instead.
					weight = BusinessDomain.DeviceManager.GetWeightFromElectronicScale (item.RetailPrice);
				} catch {
					// The scale gave no reading (the driver logged why), so the quantity is asked for.
					OnManualQuantityRequested (item, EventArgs.Empty);
					return;
				}
				AddItemWithQuantity (item, weight);
			} else {
				AddItemWithQuantity (item, 1);
			}

			RefreshActionButtons ();
		}

		/// <summary>
		/// Asks for a quantity, starting at 1, and adds the item with it. Combo items skip the
		/// dialog. Only a zero value is rejected. It shows an error and restarts editing at the
		/// cell that had focus before the dialog, which was saved before the message box could move
		/// focus.
		/// </summary>
		void OnManualQuantityRequested (object s, EventArgs t)
		{
			Item item = s as Item;
			if (item != null && ComboDefinition.Cache.IsCombo (item.Id)) {
				AddComboItem (item);
				RefreshActionButtons ();
				return;
			}

			var quantityDialog = new AxisNumValueDialog (1, false, 0.5f) {
			    Window = { Heading = Translator.GetString (TextTable.GetString187 ()) }
			};
		    quantityDialog.Window.OptionsButton.GtkLabel.Markup = (string) AppContext.FormatMarkup (Translator.GetString (TextTable.GetString179 ()), TextSize.Large, null, true, false, false, false);
		    quantityDialog.Window.HideButton.GtkLabel.Markup = (string) AppContext.FormatMarkup (Translator.GetString (TextTable.GetString43 ()), TextSize.Large, null, true, false, false, false);

			if (quantityDialog.Run () != AxisDialogResult.OK)
				return;

			double quantity = quantityDialog.Value;
			if (Number.IsZero (quantity)) {
				CellPosition focused = retailGrid.FocusedCell;
				MessageError.ShowDialog (Translator.GetString (TextTable.GetString188 ()), ErrorSeverity.Error, null, MessageButtons.OK);
				BeginCellEditAt (focused.Row, focused.Column);
				return;
			}

			AddItemWithQuantity (item, quantity);
			RefreshActionButtons ();
		}

		#region Document Access (document.Environment)

        public override void OnPageAdding ()
        {
            // The page cannot be opened unless the logged-in user's restriction on the retail menu
            // item is Enabled. Any other state throws, and the page is not added.
            if (PresentationDomain.MainForm.MainMenu.FindMenuItem(AccessRights.MenuRetail, true).GetRestriction(BusinessDomain.LoggedUser.Id) != UserRestrictionState.Enabled)
                throw new WorkPageAddException(String.Format(Translator.GetString(TextTable.GetString189 ()), PageTitle));

            base.OnPageAdding ();
        }

		protected override string PageDescription {
			get {
				return Translator.GetString (TextTable.GetString13 ());
			}
		}
		
		public override string PageTitle {
			get {
				return Translator.GetString (TextTable.GetString13 ());
			}
		}

		/// <summary>
		/// Looks up the stored view profile by the page name. When none exists, it builds one with
		/// the toolbar, tabs and status bar hidden, but this getter does not store it.
		/// </summary>
		public override ViewProfile ViewProfile {
			get {
				// If this is the first time this form runs: create a profile
				var profile = ViewProfile.GetByName (TextTable.GetString13 ());
				
				if (profile == null) {
					profile = new ViewProfile ();

					profile.Name = TextTable.GetString13 ();
					profile.ShowToolbar = false;
					profile.ShowTabs = false;
					profile.ShowStatusBar = false;
				}

				return profile;
			}
		}
		
		#endregion		

		bool OnChooseSaleKeyPressed ()
		{
			FocusFirstEditableCell ();
			return false;
		}


void OnItemAutoCompleted (object s, EntryAutoCompleteSelectedEventArgs<Item> t)
{
	// An item picked from auto-complete is checked against the row being edited at that moment.
	EvaluateItemForRow(retailGrid.EditedCell.Row, t.SelectedEntity, true);
}

void OnCancelRequested (int s)
{
	DeleteCurrentRow (false, true);
}


bool OnTransferKeyPressed ()
{
	RefreshOperationSummary ();
	return false;
}

/// <summary>
/// When the page itself takes focus, it passes focus on to the sale grid, so typing and scanning go
/// to the rows.
/// </summary>
void OnFocusIn (object s, FocusInEventArgs t)
{
	
	if (IsFocus) {
		FocusRetailGrid ();
	}
}

/// <summary>
/// These menu handlers each forward to the matching toolbar button's Click(true), so the menu and
/// the button share one code path.
/// </summary>
void OnShowDraftsClick (object sender, System.EventArgs s)
{
	btnShowDrafts.Click (true);
}


void OnShowSaleClick (object sender, System.EventArgs s)
{
	btnShowSale.Click (true);
}


void OnClearAllClick (object sender, System.EventArgs s)
{
	btnClearAllRows.Click (true);
}


void OnRefundClick (object sender, System.EventArgs s)
{
	btnRefund.Click (true);
}

void OnRefundButtonClicked (object sender, System.EventArgs s)
{
	// The return of the lines chosen from a recent sale is saved; a cancelled choice gives none.
	SaleCopyHelper.CreateReturn (saleOperation, ResolvePriceGroup ())?.Commit ();
	FocusRetailGrid ();
}


void OnTransferOrderClick (object sender, System.EventArgs s)
{
	btnTransferOrder.Click (true);
}


void OnKeyReleased (object s, KeyReleaseEventArgs t)
{
	// The current row's note is saved on every key release, and also on refresh requests.
	SaveRowNote ();
}




void OnRefreshRequested (object o, EventArgs s)
{
	SaveRowNote ();
}

double GetDiscountBase(SaleDetail s)
{
    if (saleOperation.BaseDiscountOnPricePlusVAT)
        return s.OriginalTotalPlusVAT;

    return s.OriginalTotal;
}

/// <summary>
/// The per-line discount base is OriginalTotalPlusVAT when the operation bases discounts on price
/// plus VAT, and OriginalTotal otherwise. OnDiscountClicked adds these values up to get its total.
/// </summary>
double GetDiscountBaseValue(SaleDetail s)
{
    if (saleOperation.BaseDiscountOnPricePlusVAT)
        return s.OriginalTotalPlusVAT;

    return s.OriginalTotal;
}
	}
}
