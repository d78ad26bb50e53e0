/*
 * Keeps one open Sale in saleOperation and routes every edit through that sale's details: item and
 * combo taps, the −, + and Quantity buttons, and partner and discount changes. Each edit ends in
 * RefreshSale, which rebinds the line list, recomputes the subtotal, discount and total labels,
 * and updates the customer screen. Paying runs the validators and the price rules, then the
 * payment dialog. It then commits the sale and its payments to the current shift, prints a receipt
 * and starts a fresh sale with the discount reset to zero. The constructor stores the retail
 * profile in ShellState before NewSale and BuildPage read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using AccessRestrictions;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Business.Display;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Business.Reporting;
using Warehouse.Business.Restaurant;
using Warehouse.Business.Restaurant.Combo;
using Warehouse.Component;
using Warehouse.Component.ListView;
using Warehouse.Data;
using Warehouse.Data.DataBinding;
using Warehouse.Data.Model;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.OS;
using ListView = Warehouse.Component.ListView.ListView;

namespace App.ItemImages
{
	/// <summary>
	/// The touch sales page itself: the item grid (groups, search) on the right, the sale's lines with their
	/// quantities, the customer, discount and totals on the left, and the payment button under them. Paying
	/// saves the sale in the current shift and prints its receipt.
	/// </summary>
	public partial class SalesPage
	{
		/// <summary>
		/// The first selected row of this list drives SelectedDetail, and RefreshSale puts that
		/// selection back after it replaces the model.
		/// </summary>
		protected ListView grdLines;
		protected Label lblDiscountValue = new Label ("0") { Name = "lblDiscountValue" };
		protected Label lblSubtotalValue = new Label ("0") { Name = "lblSubtotalValue" };
		protected Label lblAmountValue = new Label ("0") { Name = "lblAmountValue" };
		protected Entry txtSearch;
		/// <summary>
		/// This one percentage is applied to every line by ApplyDiscount. OnDiscountClick keeps it
		/// within 0..100, and a paid sale sets it back to 0.
		/// </summary>
		protected double discountPercent;
		/// <summary>The price rules of the sales, applied when a sale is paid.</summary>
		protected readonly OperationPriceRuleService<Sale, SaleDetail> priceRules = new OperationPriceRuleService<Sale, SaleDetail> ();

		/// <summary>
		/// The order matters. The profile must be in ShellState before NewSale and BuildPage read
		/// it, and saleOperation must exist before BuildPage, because the partner button takes its
		/// label from it and RefreshSale reads its details.
		/// </summary>
		public SalesPage () : this (SaleChannel.Retail)
		{
			ShellState.RetailProfile = new RetailProfile ().LoadCurrentProfile ();
			ShellState.WbpRetail = this;
			ShellState.PriceRulesOnSale = priceRules;

			RetailProfile profile = ShellState.RetailProfile;
			partnersGroupId = profile.PartnersGroupToShow.Key;
			saleOperation = NewSale ();
			BuildPage (profile);
			InitializeControl ();
		}


		/// <summary>
		/// With no default partner, the sale falls back to partner id 1 with an empty name. Its
		/// location is the key of the profile's DiscountFromLocation.
		/// </summary>
		private Sale NewSale ()
		{
			RetailProfile profile = ShellState.RetailProfile;
			Partner partner = ShellState.RetailDefaultPartner;
			return new Sale {
				LocationId = profile.DiscountFromLocation.Key,
				PartnerId = partner?.Id ?? 1,
				PartnerName = partner?.Name ?? string.Empty,
				UserId = BusinessDomain.LoggedUser.Id,
				Date = BusinessDomain.Today
			};
		}

		private void BuildPage (RetailProfile profile)
		{
			// The sale panel is appended first and the items container second, so the lines sit on
			// the left and the grid on the right.
			mainWidget = new Box (Orientation.Horizontal, 6) { Hexpand = true, Vexpand = true, Name = "mainWidget" };

			// The sale: lines, customer, discount, totals, payment
			Box salePanel = new Box (Orientation.Vertical, 4) { WidthRequest = 420, Name = "salePanel" };
			grdLines = new ListView { Name = "grdLines", Vexpand = true };
			ColumnController columns = new ColumnController ();
			columns.Add (new Column (Translator.GetString ("Item"), nameof (SaleDetail.ItemName), 1));
			columns.Add (new Column (Translator.GetString ("Qtty"), new CellTextQuantity (nameof (SaleDetail.Quantity)), 0.1));
			columns.Add (new Column (Translator.GetString ("Price"), new CellTextCurrency (nameof (SaleDetail.PriceOut), PriceType.Sale), 0.1));
			grdLines.ColumnController = columns;
			salePanel.Append (new ScrolledWindow { Child = grdLines, Vexpand = true });

			Box lineButtons = new Box (Orientation.Horizontal, 2) { Homogeneous = true };
			AxisButton btnMinus = new AxisButton ("−") { Name = "btnQttyMinus" };
			btnMinus.Clicked += (o, e) => ChangeSelectedQuantity (-1);
			AxisButton btnPlus = new AxisButton ("+") { Name = "btnQttyPlus" };
			btnPlus.Clicked += (o, e) => ChangeSelectedQuantity (1);
			AxisButton btnQtty = new AxisButton (Translator.GetString ("Quantity")) { Name = "btnQtty" };
			btnQtty.Clicked += OnQuantityClick;
			AxisButton btnDelete = new AxisButton (Translator.GetString ("Delete")) { Name = RestrictionChecks.DeleteRow };
			// Delete passes 0, which ChangeSelectedQuantity treats as removing the line rather
			// than as a step.
			btnDelete.Clicked += (o, e) => ChangeSelectedQuantity (0);
			foreach (AxisButton b in new [] { btnMinus, btnPlus, btnQtty, btnDelete }) {
				// A width of -1 keeps each button's natural width and fixes only its height at 48.
				b.SetSizeRequest (-1, 48);
				lineButtons.Append (b);
			}
			salePanel.Append (lineButtons);

			btnPartner = new AxisButton (saleOperation.PartnerName);
			btnPartner.Clicked += OnPartnerClick;
			btnDiscount = new AxisButton ();
			btnDiscount.Clicked += OnDiscountClick;
			btnTaxVAT = new AxisToggleButton (strTaxVAT);
			salePanel.Append (CreatePartnerGroup (btnPartner, btnDiscount, btnTaxVAT, lblDiscountValue, lblSubtotalValue, lblAmountValue, strTaxVAT));

			Box finishRow = new Box (Orientation.Horizontal, 4);
			// The shift's default payment type is used if it is cached, otherwise the first
			// payment type there is; with none it stays null.
			PaymentType cash = PaymentType.Cache.GetById (ShellState.ShiftSettingProfile.ShiftDefaultPaymentType) ?? PaymentType.GetAll ().FirstOrDefault ();
			btnFinishOperation = CreatePaymentButton (cash);
			btnFinishOperation.Label = Translator.GetString ("Pay");
			btnFinishOperation.Clicked += OnPaymentClick;
			btnFinishOperation.Hexpand = true;
			btnFinishOperation.SetSizeRequest (-1, 64);
			buttons.Add (btnFinishOperation);
			AxisButton btnDrawer = CreateOpenCashDrawerButton (true);
			btnDrawer.Clicked += OnOpenCashDrawerClick;
			AxisButton btnMenu = CreateMainButtons ();
			finishRow.Append (btnFinishOperation);
			finishRow.Append (btnDrawer);
			finishRow.Append (btnMenu);
			salePanel.Append (finishRow);

			// The items: groups, search, grid
			itemsContainer = new Box (Orientation.Vertical, 4) { Hexpand = true, Vexpand = true, Name = "itemsContainer" };
			// Both grid sizes are raised to at least 1 before the cast to uint, so a profile width
			// of 0 or -3 still gives one column.
			stItems = new ItemsGridView ((uint) Math.Max (1, profile.ItemsGridWidth), (uint) Math.Max (1, profile.ItemsGridHeight)) {
				WbpType = SaleChannel.Retail,
				DiscountLocationId = profile.DiscountFromLocation.Key,
				ItemsGroupsToHide = profile.ItemsGroupsToHide ?? new List<long> (),
				CheckAvailability = profile.CheckAvailability
			};
			// Only senders that are an Item are added, one unit per tap.
			stItems.CurrentItemClicked += (o, e) => {
				if (o is Item item)
					AddItem (item, 1);
			};
			txtSearch = new Entry { Name = "txtSearch", PlaceholderText = Translator.GetString ("Search") };
			// The search reruns on every keystroke, and null text is passed as an empty string.
			txtSearch.Changed += (o, e) => stItems.SearchItems (txtSearch.Text ?? string.Empty);
			itemsContainer.Append (txtSearch);
			itemsGroupRail = new Box (Orientation.Horizontal, 2);
			itemsGroupScroll = new ScrolledWindow { Child = itemsGroupRail, VscrollbarPolicy = PolicyType.Never, HscrollbarPolicy = PolicyType.Automatic };
			itemsContainer.Append (itemsGroupScroll);
			foreach (AxisButton group in stItems.BuildGroupButtons (120, ShellState.GroupButtonHeight))
				AddToItemsRail (group);
			stItems.ItemsView.Vexpand = true;
			itemsContainer.Append (stItems.ItemsView);
			itemsContainer.Append (stItems.BuildSortBar (buttons));

			mainWidget.Append (salePanel);
			mainWidget.Append (itemsContainer);
			Append (mainWidget);
			// The final refresh makes the labels and the disabled Pay button match the empty sale
			// the page starts with.
			RefreshSale ();
		}

		/// <summary>Adds the item to the sale (one more of it when its line is there).</summary>
		protected void AddItem (Item item, double quantity)
		{
			// A null item is ignored. OnItemQuickSelect relies on this when its sender is not an
			// Item.
			if (item == null)
				return;
			// Combos go through their dialog and always get a line of their own. Removing (a
			// quantity of 0 or less) skips the combo branch.
			if (quantity > 0 && ComboDefinition.Cache.Get (item.Id) is ComboDefinition combo) {
				AddCombo (item, combo);
				return;
			}
			// Lines are merged by item id, so tapping the same item twice gives one line with
			// quantity 2.
			SaleDetail detail = saleOperation.Details.FirstOrDefault (d => d.ItemId == item.Id);
			if (detail == null) {
				detail = saleOperation.AddNewDetail ();
				detail.SetItem (item);
				detail.ItemName = item.Name;
				// A new line starts at 0 so that the shared step below adds the quantity, the same
				// way it does for an existing line.
				detail.Quantity = 0;
				detail.OriginalPriceOut = item.RetailPrice;
				detail.PriceOut = item.RetailPrice;
			}
			// The old quantity is kept so that the first extender that refuses the line can
			// restore it. The loop stops at that refusal.
			double old = detail.Quantity;
			detail.Quantity = old + quantity;
			foreach (ISellExtenderAddin extender in sellExtenders)
				if (!extender.AddSaleDetail (detail)) {
					detail.Quantity = old;
					break;
				}
			// A line at 0 or below is dropped. This includes a new line that an extender refused,
			// because it was restored to 0.
			if (detail.Quantity <= 0)
				saleOperation.Details.Remove (detail);
			// The discount is applied again so that a new line also gets the current percentage.
			ApplyDiscount ();
			RefreshSale ();
			// −, + and Quantity act next on the line of the item tapped.
			if (saleOperation.Details.Contains (detail))
				grdLines.Selection.Select (saleOperation.Details.IndexOf (detail));
		}

		/// <summary>A combo item: its options are picked in the combo dialog, the line is priced with the extras picked and notes them.</summary>
		private void AddCombo (Item item, ComboDefinition combo)
		{
			ComboDialog dialog = new ComboDialog (item, combo, PriceGroup.Retail, SoldOutList.Get (), new ComboSelectionOptions { Modifiers = combo.Modifiers });
			// If the dialog is cancelled, nothing is added.
			if (dialog.ShowDialog () != AxisDialogResult.Accepted)
				return;
			ComboSelection selection = dialog.Selection;
			SaleDetail detail = saleOperation.AddNewDetail ();
			detail.SetItem (item);
			detail.Quantity = dialog.Quantity;
			// The original price and the current price both take the quote's unit total, so the
			// subtotal counts the combo at that price, extras included.
			detail.OriginalPriceOut = detail.PriceOut = ComboService.Quote (combo, selection, PriceGroup.Retail).UnitTotal;
			// The note joins the chosen modifiers, the free note, and the names of the picked
			// options from every group, separated by commas.
			detail.Note = RestaurantNote.Compose (dialog.SelectedModifiers, dialog.Note,
				string.Join (", ", combo.Groups.SelectMany (g => g.Options).Where (o => selection.Contains (o.Id)).Select (o => o.Item?.Name)));
			ApplyDiscount ();
			RefreshSale ();
		}

		/// <summary>
		/// This is the first selected row when it lies within the lines, otherwise the last line,
		/// or null for an empty sale. With row 3 selected and only 2 lines, it is the second line.
		/// </summary>
		private SaleDetail SelectedDetail => grdLines.Selection.Count > 0 && grdLines.Selection [0] < saleOperation.Details.Count ? saleOperation.Details [grdLines.Selection [0]] : saleOperation.Details.LastOrDefault ();

		/// <summary>One more or less of the selected line; 0 removes it.</summary>
		private void ChangeSelectedQuantity (int change)
		{
			SaleDetail detail = SelectedDetail;
			if (detail == null)
				return;
			if (change == 0) {
				// Deleting needs the DeleteRow restriction. When the check returns true, the line
				// is kept.
				if (RestrictionChecks.RequireRestriction (RestrictionChecks.DeleteRow, true, false))
					return;
				saleOperation.Details.Remove (detail);
			} else {
				// A step that brings the quantity to 0 or below removes the line. For example, −
				// on a line of 1 removes it.
				detail.Quantity += change;
				if (detail.Quantity <= 0)
					saleOperation.Details.Remove (detail);
			}
			RefreshSale ();
		}

		private void OnQuantityClick (object sender, EventArgs e)
		{
			SaleDetail detail = SelectedDetail;
			if (detail == null)
				return;
			using (AxisMessageEntry dialog = new AxisMessageEntry (Translator.GetString ("Quantity"), null, detail.ItemName, null)) {
				dialog.Text = Quantity.ToString (detail.Quantity);
				if (dialog.Run () != ResponseType.Ok)
					return;
				// The text is parsed as an expression. A positive result replaces the quantity,
				// while 0 or less removes the line.
				double quantity = Number.ParseExpression (dialog.Text);
				if (quantity > 0)
					detail.Quantity = quantity;
				else
					saleOperation.Details.Remove (detail);
			}
			RefreshSale ();
		}

		private void OnPartnerClick (object sender, EventArgs e)
		{
			if (RestrictionChecks.RequireRestriction (RestrictionChecks.ChangePartner, true, false))
				return;
			// The picker offers partners from partnersGroupId, and null means it was cancelled, so
			// the sale is left as it was.
			Partner partner = new PartnerSelector (partnersGroupId).ShowDialog ();
			if (partner == null)
				return;
			saleOperation.PartnerId = partner.Id;
			saleOperation.PartnerName = partner.Name;
			RefreshSale ();
		}

		private void OnDiscountClick (object sender, EventArgs e)
		{
			if (RestrictionChecks.RequireRestriction (RestrictionChecks.ChangeDiscount, true, false))
				return;
			using (AxisMessageEntry dialog = new AxisMessageEntry (Translator.GetString ("Discount"), null, Translator.GetString ("Discount %"), null)) {
				dialog.Text = discountPercent.ToString ();
				if (dialog.Run () != ResponseType.Ok)
					return;
				// The entered value is clamped, so 150 becomes 100 and -5 becomes 0.
				discountPercent = Math.Clamp (Number.ParseExpression (dialog.Text), 0, 100);
			}
			ApplyDiscount ();
			RefreshSale ();
		}

		private void ApplyDiscount ()
		{
			// Every line is evaluated again with the same percentage, including lines that already
			// had it.
			foreach (SaleDetail detail in saleOperation.Details)
				detail.DiscountEvaluate (discountPercent);
		}

		/// <summary>Shows the sale's lines and totals, here and on the customer screen.</summary>
		protected void RefreshSale ()
		{
			// A new model drops the list's selection: the line selected stays selected, for −, + and Quantity.
			int selected = grdLines.Selection.Count > 0 ? grdLines.Selection [0] : -1;
			// A new BindingListModel is built on every refresh, which is why the selection read
			// above is restored afterwards.
			grdLines.Model = new BindingListModel (saleOperation.Details);
			if (selected >= 0 && selected < saleOperation.Details.Count)
				grdLines.Selection.Select (selected);
			// The subtotal uses the original prices and the discount label shows the difference
			// from the sale's Total. For example, a line at 10 × 2 gives a subtotal of 20; with
			// Total at 18, the discount shows 2.
			double full = saleOperation.Details.Sum (d => d.OriginalPriceOut * d.Quantity);
			double total = saleOperation.TotalPlusVAT;
			lblSubtotalValue.Markup = (string) ShellState.CreatePangoStyle (Currency.ToString (full, PriceType.Sale), PangoStyle.TextSize.Small);
			lblDiscountValue.Markup = (string) ShellState.CreatePangoStyle (Currency.ToString (full - saleOperation.Total, PriceType.Sale), PangoStyle.TextSize.Medium);
			lblAmountValue.Markup = (string) ShellState.CreatePangoStyle (Currency.ToString (total, PriceType.Sale), PangoStyle.TextSize.Big);
			btnPartner.Label = saleOperation.PartnerName;
			bool hasLines = saleOperation.Details.Count > 0;
			// Pay stays disabled while the sale has no lines.
			btnFinishOperation.Enabled = hasLines;
			if (hasLines)
				CustomerScreen.ShowOperation (saleOperation);
			// The thank-you of the sale just paid stays for its seconds (the new, empty sale leaves it)
			else if (CustomerScreen.Current.Mode != CustomerScreenMode.Message)
				CustomerScreen.Clear ();
		}

		/// <summary>
		/// Pays the sale in the payment type of the button (its CustomData): the payment window takes the amount,
		/// then the sale and its payments are saved in the current shift, the receipt is printed and the drawer
		/// opens for cash. What is paid over the total becomes a tip when tips are on.
		/// </summary>
		protected void OnPaymentClick (object sender, EventArgs e)
		{
			// An empty sale, or a shift that is not ready, does nothing.
			if (saleOperation.Details.Count == 0 || !IsShiftReady ())
				return;
			if (RestrictionChecks.RequireRestriction (RestrictionChecks.SalesTouchFinishOperation, true, false))
				return;
			// The payment type id comes from the button's CustomData when that is a long,
			// otherwise from the shift's default. The type looked up may be null.
			long typeId = (sender as AxisBaseButton)?.CustomData is long id ? id : ShellState.ShiftSettingProfile.ShiftDefaultPaymentType;
			PaymentType paymentType = PaymentType.Cache.GetById (typeId);
			// Any validator that returns false stops the payment before the price rules run.
			foreach (IOrderValidator validator in validatorAddins)
				if (!validator.Validate (saleOperation))
					return;

			// Price rules are applied with or without asking, depending on the configuration, and
			// a false result stops the payment.
			if (!(BusinessDomain.AppConfiguration.ConfirmPriceRules ? priceRules.ApplyBeforeSaveConfirmed (saleOperation) : priceRules.ApplyBeforeSaveSilently (saleOperation)))
				return;
			// The refresh shows the prices after the rules, before the payment window opens.
			RefreshSale ();
			using (EditNewPayment dialog = new EditNewPayment (saleOperation, paymentType, false)) {
				// If the window is cancelled or the transaction fails, the price rules are rolled
				// back and the sale stays open to be paid again.
				if (dialog.Run () != ResponseType.Ok || !TryCommitTransaction ()) {
					priceRules.RollbackOnSaveFailed (saleOperation);
					RefreshSale ();
					return;
				}
				// The sale is credited to the user logged in at the time of payment.
				saleOperation.UserId = BusinessDomain.LoggedUser.Id;
				saleOperation.Commit ();
				saleOperation.CommitPayments ();
				// This runs after both commits, so the saved sale and its payments are tagged with
				// the current shift.
				BusinessDomain.DataAccessProvider.UpdateShiftIdSaleOperationsAndPayments (saleOperation.Id, Shift.CURRENT_SHIFTID);
				ApplicationLogEntry.AddNew (string.Format (Translator.GetString ("Sale {0} paid"), saleOperation.FormattedOperationNumber));
				priceRules.ApplyOnOperationSaved (saleOperation);
				priceRules.ApplyAfterOperationSaved (saleOperation);

				// The receipt is built from the committed sale and the payments that were actually
				// received.
				BusinessDomain.DeviceManager.TryReceiptPrinterCommand (response => {
					BusinessDomain.DeviceManager.FinalizeOperation (new FinalizeOperationOptions {
						Sale = saleOperation,
						CashReceiptSale = saleOperation,
						FinalPayments = dialog.OriginalPayments,
						Action = FinalizeAction.PrintCashReceipt,
						Title = Translator.GetString ("Receipt") + " " + saleOperation.FormattedOperationNumber,
						Text = ReceiptText (saleOperation, dialog)
					});
				}, false);
				// The drawer opens for cash-based types and for any type flagged OpenDrawer.
				if (paymentType?.BaseType == BasePaymentType.Cash || paymentType?.OpenDrawer == true)
					BusinessDomain.DeviceManager.OpenCashDrawer (null);
				stItems.ShowChange (dialog.ChangeValue);
				// The change shown is never negative, so a change of -2 shows 0.
				CustomerScreen.ShowMessage (Translator.GetString ("Thank you"), Currency.ToString (Math.Max (0, dialog.ChangeValue), PriceType.Sale), CustomerScreenTone.Success, CustomerScreen.PaidSeconds);

				// A tip is handled when tips are on, the change is not returned and more was
				// received than the total, for example 50 received on 45.
				if (ShellState.ShiftSettingsGlobal.IsTipsEnable && !dialog.ChangeIsReturned && dialog.TotalReceived > dialog.Total)
					OnFinishOperationClick (dialog, EventArgs.Empty);
			}
			// This is reached only after a successful payment. Every failed step returned earlier
			// and left the sale in place.
			saleOperation = NewSale ();
			discountPercent = 0;
			ResetPayments ();
			RefreshSale ();
		}

		/// <summary>The receipt's text: the lines, the total, the payments and the change.</summary>
		private static string ReceiptText (Sale sale, EditNewPayment dialog)
		{
			// Each row is a label and a value: the company name, one row per line, a separator,
			// the total with VAT, each payment, then the change.
			List<KeyValuePair<string, string>> lines = new List<KeyValuePair<string, string>> ();
			lines.Add (new KeyValuePair<string, string> (BusinessDomain.CurrentCompany?.Name ?? string.Empty, string.Empty));
			// Each line's amount includes VAT. For example, 2 x Coffee at 1.5 plus 0.3 VAT is 3.6.
			foreach (SaleDetail detail in sale.Details)
				lines.Add (new KeyValuePair<string, string> (Quantity.ToString (detail.Quantity) + " x " + detail.ItemName,
					Currency.ToString ((detail.PriceOut + detail.VAT) * detail.Quantity, PriceType.Sale)));
			lines.Add (new KeyValuePair<string, string> ("-", "-"));
			lines.Add (new KeyValuePair<string, string> (Translator.GetString ("Total"), Currency.ToString (sale.TotalPlusVAT, PriceType.Sale)));
			foreach (Payment payment in dialog.OriginalPayments)
				lines.Add (new KeyValuePair<string, string> (Translator.GetString (payment.Type?.Name ?? string.Empty), Currency.ToString (payment.Quantity, PriceType.Sale)));
			lines.Add (new KeyValuePair<string, string> (Translator.GetString ("Change"), Currency.ToString (Math.Max (0, dialog.ChangeValue), PriceType.Sale)));
			return ReceiptReport.ToText (lines.ToArray ());
		}

		/// <summary>The power button: leaves the page.</summary>
		protected void OnLogoutClick (object sender, EventArgs e)
		{
			RequestClose ();
		}

		protected void OnHelpClick (object sender, EventArgs e)
		{
			// When HelpFile is empty, the page's type name is used as the help key.
			FormHelper.ShowWindowHelp (string.IsNullOrEmpty (HelpFile) ? GetType ().Name : HelpFile);
		}

		/// <summary>The page is in the work book: the grid shows the first group.</summary>
		protected virtual void OnPageAddingFinish ()
		{
			// The caches are reset before the grid refreshes so that the grid reads current data.
			ShellState.ResetCaches ();
			stItems.Refresh ();
			RefreshSale ();
		}

		/// <summary>A quick item's key: one of the item is sold.</summary>
		protected void OnItemQuickSelect (object sender, EventArgs e)
		{
			// A sender that is not an Item gives null, which AddItem ignores.
			AddItem (sender as Item, 1);
		}
	}

	/// <summary>The main menu's touch sales item: opens the touch sales page, its restriction node under the sales menu.</summary>
	[ValtaTro.Addins.Extension ("/Warehouse/Presentation/Menu")]
	public sealed class SalesTouchMenuLauncher : IMenuLauncher
	{
		public void Initialize (FrmMain mainForm)
		{
			// Nothing is added when the form is missing or the menu item already exists, so a
			// second call adds no duplicate.
			if (mainForm == null || mainForm.MainMenu.FindMenuItem (RestrictionChecks.MenuSalesTouch, true) != null)
				return;
			MenuItemBase item = PresentationDomain.OSIntegration.CreateMenuItem (RestrictionChecks.MenuSalesTouch, GetMenuTitle);
			// The restriction is checked on every activation, and each activation opens a new
			// page.
			item.Activated += (sender, e) => {
				if (RestrictionChecks.RequireRestriction (RestrictionChecks.MenuSalesTouch, true, false))
					return;
				mainForm.AddNewPage (new SalesPage ());
			};
			// The item is placed after the menu entry whose key comes from the string table.
			mainForm.MainMenu.InsertAfter (App.Resources.StringTable.GetString545 (), item);
			// The restriction node is added only once, under the same key.
			if (BusinessDomain.RestrictionTree.FindNode (RestrictionChecks.MenuSalesTouch) == null)
				BusinessDomain.RestrictionTree.InsertAfter (App.Resources.StringTable.GetString545 (), new RestrictionNode (RestrictionChecks.MenuSalesTouch, GetMenuTitle));
		}

		private static string GetMenuTitle ()
		{
			return Translator.GetString ("Touch sales");
		}
	}
}
