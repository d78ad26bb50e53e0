/*
 * Shows a Gtk choose-and-edit dialog that lists payments from a chosen date range. From it the
 * user can create a payment that covers a partner's outstanding debts, edit an existing sale or
 * advance payment, and see the items of the selected sale in a side panel. The constructor stores
 * the payment type and partner group, then builds the date filter and the side panel. Each filter
 * change reloads the grid. GetAllEntities reads the date range, keeps only the payments
 * IsPaymentOperation accepts, and saves the filter so the next dialog starts with it. Writes run
 * inside DbTransaction or DbMasterScope, and deleting is disabled.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using AccessRestrictions;
using App.Resources;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Component;
using Warehouse.Component.ListView;
using Warehouse.Data;
using Warehouse.Data.DataBinding;
using Warehouse.Data.Model;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.Reporting;

namespace App.ItemImages
{
	public class PaymentChooseDialog : ChooseEdit<Payment, EmptyGroup>
	{
		private readonly long locationId;

		/// <summary>
		/// Passed to PartnerSelector so the partner picker is opened with this group.
		/// </summary>
		private readonly long partnersGroupId;

		/// <summary>
		/// Holds the period filter; GetAllEntities reads its dates and stores it in
		/// DocumentQueryState for reuse.
		/// </summary>
		protected ReportFilterDateRange reportFilterDateRange;

		/// <summary>
		/// Side-panel grid that RefreshDetails fills with the details of the selected sale, or
		/// clears.
		/// </summary>
		protected Warehouse.Component.ListView.ListView detailsGrid;

		/// <summary>
		/// Shows the selected sale's Note under the details grid, or a fixed translated text when
		/// no sale is selected.
		/// </summary>
		protected Gtk.Label lblLocationName;

		/// <summary>
		/// Handed to every EditNewPayment dialog this class opens.
		/// </summary>
		private readonly PaymentType paymentType;

		public event EventHandler	OpenCashDrawerRequested;

		public PaymentChooseDialog()
		{
		}

		/// <summary>
		/// The order matters: the fields are set first, then Initialize, then the filter and side
		/// panel are built, and last the details toggle is restored.
		/// </summary>
		public PaymentChooseDialog(long locationId, PaymentType paymentType, long PartnerGroupId)
		{
			this.locationId = locationId;
			this.paymentType = paymentType;
			this.partnersGroupId = PartnerGroupId;
			Initialize();
			FiltersPanelAddReportFilter();
			BuildCustomGridGroups();
			// The panel's visibility comes from the saved ShowDetailsForSelectedPayment setting,
			// which btnGroups_Toggled writes back whenever the button changes.
			btnGroups.Active = algGridGroups.Visible = PosConfigAddin.Addin.ShowDetailsForSelectedPayment;
			btnGroups.Visible = true;
		}

		private void FiltersPanelAddReportFilter()
		{
			reportFilterDateRange = new ReportFilterDateRange(true, true, DataFilterLabel.Period, DataField.PaymentDate);
			DataFilter createdFilter = null;
			DataQuery dataQuery;
			// Reuses the query that GetAllEntities saved for the Payment class; only its first
			// filter is taken.
			if (DocumentQueryState.TryGetByClass(typeof(Payment).FullName, out dataQuery))
			{
				createdFilter = dataQuery.Filters.Count > 0 ? dataQuery.Filters[0] : null;
			}
			if (createdFilter == null)
			{
				// With no saved filter, the preset YesterdayAndToday is used with no explicit
				// dates.
				var nullable0 = Warehouse.Business.Reporting.FilterDateRange.DateRanges.YesterdayAndToday;
				// Values are laid out as from date, to date, preset; GetAllEntities reads indexes
				// 0 and 1.
				createdFilter = new DataFilter { Values = new object[] { null, null, nullable0 } };
			}
			reportFilterDateRange.SetDataFilter(createdFilter);
			reportFilterDateRange.FilterChanged +=FilterChanged;
			// The label goes in column 0 and the entry spans columns 1 to 3, both in row 1 of
			// tblFilter.
			tblFilter.AttachLegacy(reportFilterDateRange.Label, 0, 1, 1, 2, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Shrink, 0, 0);
			tblFilter.AttachLegacy(reportFilterDateRange.EntryWidget, 1, 3, 1, 2, Gtk.AttachOptions.Expand | Gtk.AttachOptions.Fill, Gtk.AttachOptions.Shrink, 0, 0);
			tblFilter.ShowAll();
		}

		protected override void InitializeGrid()
		{
			base.InitializeGrid();
			grid.WidthRequest = 620;
			grid.HeightRequest = 300;
			// Single selection, because editing and the details panel only look at Selection[0].
			grid.AllowMultipleSelect = false;
			Warehouse.Component.ListView.ColumnController columns = new Warehouse.Component.ListView.ColumnController();
			// FixedDigits pads document numbers to the configured DocumentNumberLength.
			CellTextNumber cellNumber = new CellTextNumber(StringTable.GetString166()) { FixedDigits = BusinessDomain.AppConfiguration.DocumentNumberLength };
			string labelDocumentNumber = Translator.GetString(StringTable.GetString167());
			columns.Add(new Warehouse.Component.ListView.Column(labelDocumentNumber, cellNumber, 1, cellNumber.PropertyName) { MinWidth = 70 });
			CellTextLookup<int> cellOpType = new CellTextLookup<int>(StringTable.GetString168());
			// Only operation types with a value above zero get a name, so a zero type shows no
			// text.
			foreach (OperationType opType in Enum.GetValues(typeof(OperationType)))
			{
				if (opType > 0)
				{
					cellOpType.Lookup.Add((int)opType, Translator.GetOperationTypeGlobalName(opType));
				}
			}
			string labelOpType = Translator.GetString(StringTable.GetString169());
			columns.Add(new Warehouse.Component.ListView.Column(labelOpType, cellOpType, 1, cellOpType.PropertyName) { MinWidth = 70 });
			string labelPartner = Translator.GetString(StringTable.GetString170());
			columns.Add(new Warehouse.Component.ListView.Column(labelPartner, StringTable.GetString171(), 2, StringTable.GetString171()) { MinWidth = 100 });
			CellTextLookup<long> cellUser = new CellTextLookup<long>(StringTable.GetString172());
			// The user lookup is filled once here, so users added later show no name until the
			// grid is built again.
			foreach (User user in User.GetAll().ToList())
			{
				cellUser.Lookup.Add(user.Id, user.Name);
			}
			string labelUser = Translator.GetString(StringTable.GetString34());
			columns.Add(new Warehouse.Component.ListView.Column(labelUser, cellUser, 1, cellUser.PropertyName) { MinWidth = 100 });
			CellTextCurrency cellAmount = new CellTextCurrency(StringTable.GetString173(), PriceType.None);
			string labelAmount = Translator.GetString(StringTable.GetString174());
			columns.Add(new Warehouse.Component.ListView.Column(labelAmount, cellAmount, 1, cellAmount.PropertyName) { MinWidth = 70 });
			grid.ColumnController = columns;
		}

		protected override void InitializeFormStrings()
		{
			base.InitializeFormStrings();
			dlgChooseEdit.Title = Translator.GetString(StringTable.GetString175());

			btnNew.SetChildLabelText(Translator.GetString(StringTable.GetString176(), StringTable.GetString177()));
			
			btnEdit.SetChildLabelText(Translator.GetString(StringTable.GetString177()));
			
			btnGroups.SetChildLabelText(Translator.GetString(StringTable.GetString178()));
		}

		public override string[] SelectedEntitiesText => null;

		/// <summary>
		/// Gets the partner from the logged user's locked partner, or else from the selector, where
		/// a cancel ends the action. It then builds a sale from that partner's debts and lets the
		/// user pay it. Accepted payments are printed, and those DistributeAdvances returns are
		/// moved to the current shift. The sale is finalized with FinalizeAction.Keep, the
		/// transaction is completed and the cash drawer opened.
		/// </summary>
		protected override void btnNew_Clicked(object sender, EventArgs e)
		{
			Partner partner = null;
			if (BusinessDomain.LoggedUser.LockedPartnerId > 0)
			{
				partner = Partner.Cache.GetById(BusinessDomain.LoggedUser.LockedPartnerId);
			}
			else
			{
				partner = new PartnerSelector(partnersGroupId).ShowDialog();
				if (partner == null)
				{
					return;
				}
			}
			Sale payment = GetEmptyPaymentSale(partner.Id);
			// Overrides the placeholder Location2 set in GetEmptyPaymentSale with the location
			// name of the current shift profile, and copies it to both fields.
			payment.Location = Location.Cache.GetById(ShiftSettingsProfileDB.CurrentProfile(false).ShiftEntity).Name;
			payment.Location2 = payment.Location;
			// Every early return inside this block leaves without transaction.Complete, so the
			// drawer is not opened either.
			using (DbTransaction transaction = new DbTransaction(BusinessDomain.DataAccessProvider))
			{
				using (EditNewPayment editNewPayment = new EditNewPayment(payment, paymentType, true))
				{
					editNewPayment.ChangeIsReturned = true;
					if ((Gtk.ResponseType)editNewPayment.Run() != Gtk.ResponseType.Ok)
					{
						return;
					}
					// A negative change is refused with an error, before anything is printed or
					// finalized.
					if (editNewPayment.ChangeValue < 0)
					{
						MessageError.ShowDialog(Translator.GetString(StringTable.GetString179()), ErrorSeverity.Error, null, MessageButtons.OK);
						return;
					}
					editNewPayment.PrintPayments(editNewPayment.OriginalPayments);
					foreach (Payment p in Payment.DistributeAdvances(editNewPayment.OriginalPayments, partner.Id))
					{
						BusinessDomain.DataAccessProvider.UpdateShiftIdSaleOperationsAndPayments(p.OperationId, Shift.CURRENT_SHIFTID);
					}
					FinalizeAction action = FinalizeAction.Keep;
					FinalizeOperationOptions options = new FinalizeOperationOptions()
					{
						Sale = payment,
						CustomerOrderTitle = Translator.GetString(StringTable.GetString180()),
						Action = action
					};
					BusinessDomain.DeviceManager.FinalizeOperation(options);
					ReinitializeGrid();
				}
				transaction.Complete();
			}
			// Reached only when the dialog was accepted and the change was not negative.
			BusinessDomain.DeviceManager.OpenCashDrawer(null);
			ReinitializeGrid();
		}

		/// <summary>
		/// Builds an unsaved sale for the partner with one detail per item the partner still owes.
		/// Each detail copies the item, quantity and sale price, and TotalEvaluate recomputes its
		/// total. For example, a debt of 2 units at 5.00 gives a detail of quantity 2 and price
		/// 5.00.
		/// </summary>
		private static Sale GetEmptyPaymentSale(long partnerId)
		{
			Sale sale = new Sale
			{
				PartnerId = partnerId,
				PartnerName2 = Partner.Cache.GetById(partnerId).Name,
				LocationId = Location.GetDefaultId(),
				Location2 = Translator.GetString(StringTable.GetString181()),
				UserId = BusinessDomain.LoggedUser.Id,
				UserName2 = BusinessDomain.LoggedUser.Name
			};
			Partner.GetDebt(partnerId);
			List<SaleDetail> debts = BusinessDomain.DataAccessProvider.GetItemsInDebtsByPartner<SaleDetail>(partnerId);
			foreach (SaleDetail saleDetailDebt in debts)
			{
				SaleDetail info = sale.AddNewDetail();
				info.ItemId = saleDetailDebt.ItemId;
				info.ItemName = saleDetailDebt.ItemName;
				info.Quantity = saleDetailDebt.Quantity;
				info.PriceOut = saleDetailDebt.PriceOut;
				info.TotalEvaluate();
			}
			return sale;
		}

		/// <summary>
		/// Needs a selected row and BusinessDomain.CanEditPayment's approval; a refusal shows its
		/// message as a warning. Advance payments are edited through EditNewAdvancePayment and
		/// their payments committed one by one. Other payments reopen their operation in
		/// EditNewPayment and commit through CommitPayments. Only this second path opens the cash
		/// drawer.
		/// </summary>
		protected override void btnEdit_Clicked(object sender, EventArgs e)
		{
			if (grid.Selection.Count <= 0)
			{
				MessageError.ShowDialog(Translator.GetString(StringTable.GetString182()), ErrorSeverity.Error, null, MessageButtons.OK);
				return;
			}
			Payment editPayment = entities[grid.Selection[0]];
			string message;
			if (!BusinessDomain.CanEditPayment(editPayment, out message))
			{
				MessageError.ShowDialog(message, ErrorSeverity.Warning, null, MessageButtons.OK);
				return;
			}
			// Set before editing; GetPaymentOperation may replace it with the id of the
			// operation's first payment.
			selectedId = editPayment.Id;
			if (editPayment.OperationType == OperationType.AdvancePayment)
			{
				using (DbMasterScope masterScope = new DbMasterScope(BusinessDomain.DataAccessProvider))
				{
					using (EditNewAdvancePayment editNewPayment = new EditNewAdvancePayment(editPayment))
					{
						// An accepted dialog that returns no payments is treated like a cancel.
						if ((Gtk.ResponseType)editNewPayment.Run() != Gtk.ResponseType.Ok || editNewPayment.Payments.Count == 0)
						{
							return;
						}
						foreach (Payment p in editNewPayment.Payments)
						{
							p.CommitAdvance();
						}
						editNewPayment.PrintPayments(editNewPayment.Payments);
						ReinitializeGrid();
						return;
					}
				}
			}
			Operation op = GetPaymentOperation();
			// The operation could not be loaded, so nothing is edited.
			if (op == null)
			{
				return;
			}
			using (DbMasterScope masterScope = new DbMasterScope(BusinessDomain.DataAccessProvider))
			{
				using (EditNewPayment editNewPayment = new EditNewPayment(op, paymentType, false))
				{
					editNewPayment.ChangeIsReturned = true;
					if ((Gtk.ResponseType)editNewPayment.Run() != Gtk.ResponseType.Ok)
					{
						return;
					}
					op.CommitPayments();
					editNewPayment.PrintPayments(editNewPayment.OriginalPayments, op);
					ReinitializeGrid();
					BusinessDomain.DeviceManager.OpenCashDrawer(null);
					return;
				}
			}
		}

		protected override void btnGroups_Toggled(object sender, EventArgs e)
		{
			algGridGroups.Visible = btnGroups.Active;
			PosConfigAddin.Addin.ShowDetailsForSelectedPayment = btnGroups.Active;
		}

		/// <summary>
		/// Public handler that shows details only when the selected row is a sale. Advance payments
		/// and an empty selection clear the grid and show the fixed text. It goes through
		/// GetPaymentOperation, so it also updates selectedId.
		/// </summary>
		public void RefreshDetails(object sender, EventArgs e)
		{
			if (grid.Selection.Count > 0 && entities[grid.Selection[0]].OperationType == OperationType.Sale)
			{
				Operation op = this.GetPaymentOperation();
				detailsGrid.Model = new BindingListModel(op.DetailsBase);
				lblLocationName.Text = op.Note;
				return;
			}
			detailsGrid.Model = null;
			lblLocationName.Text = Translator.GetString(StringTable.GetString183());
		}

		/// <summary>
		/// Replaces algGridGroups' child with a vertical box: the scrollable details grid on top,
		/// which takes the spare space, and the note label below. The grid has two columns, a text
		/// column and an item-quantity column.
		/// </summary>
		private void BuildCustomGridGroups()
		{
			algGridGroups.RemoveChild();
			algGridGroups.WidthRequest = 190;
			detailsGrid = new Warehouse.Component.ListView.ListView();
			detailsGrid.AllowSelect = false;
			lblLocationName = new Gtk.Label();
			lblLocationName.SetFontCss(ExtraFonts.FromString(StringTable.GetString184()));
			Gtk.ScrolledWindow sw = new Gtk.ScrolledWindow() { HscrollbarPolicy = Gtk.PolicyType.Automatic, VscrollbarPolicy = Gtk.PolicyType.Automatic };
			sw.Add(detailsGrid);
			Gtk.Box box = new Gtk.Box(Gtk.Orientation.Vertical, 0);
			box.PackStart(sw, true, true, 0);
			box.PackStart(lblLocationName, false, true, 0);
			algGridGroups.Add(box);
			Warehouse.Component.ListView.ColumnController columns = new Warehouse.Component.ListView.ColumnController();
			Warehouse.Component.ListView.Column columnLocation = new Warehouse.Component.ListView.Column(Translator.GetString(StringTable.GetString185()), new CellText(StringTable.GetString186()), 0.1) { MinWidth = 120 };
			columns.Add(columnLocation);
			CellTextQuantity cellPositiveQuantity = new CellTextItemQuantity(StringTable.GetString173());
			Warehouse.Component.ListView.Column columnPositive = new Warehouse.Component.ListView.Column(Translator.GetString(StringTable.GetString187()), cellPositiveQuantity, 0.1) { MinWidth = 60 };
			columns.Add(columnPositive);
			detailsGrid.ColumnController = columns;
			algGridGroups.ShowAll();
		}

		protected override void GetAllEntities()
		{
			// When the filter is not valid, both dates stay null and are passed to Payment.GetAll
			// as null.
			DataFilter filter = reportFilterDateRange.GetDataFilter();
			DateTime? dateFrom = null;
			DateTime? dateTo = null;
			if (filter.IsValid)
			{
				dateFrom = (DateTime?)((object[])filter.Values)[0];
				dateTo = (DateTime?)((object[])filter.Values)[1];
			}
			entities = new BindingListModel<Payment>(
				Payment.GetAll(dateFrom, dateTo, false)
				.Where(p => IsPaymentOperation(p)), true);
			// Text filtering uses the same property names as the number and partner columns.
			entities.FilterProperties.Add(StringTable.GetString166());
			entities.FilterProperties.Add(StringTable.GetString171());
			// Saves the current filter so FiltersPanelAddReportFilter restores it the next time
			// the dialog opens.
			DocumentQueryState.SetByClass(typeof(Payment).FullName, new DataQuery(filter));
		}

		/// <summary>
		/// Keeps only sale and advance payments that are not in Due mode and have a quantity above
		/// zero. Advance payments are hidden when the EditAdvancedPayment restriction applies.
		/// Other users' payments are hidden when SeeOperationsFromAnotherUsers applies. For
		/// example, another user's advance of quantity 50 is hidden whenever either restriction
		/// applies.
		/// </summary>
		private bool IsPaymentOperation(Payment payment)
		{
			if (payment.OperationType != OperationType.Sale && payment.OperationType != OperationType.AdvancePayment)
			{
				return false;
			}
			if (payment.Mode == PaymentMode.Due || payment.Quantity <= 0)
			{
				return false;
			}
			if (payment.OperationType == OperationType.AdvancePayment && RestrictionChecks.RequireRestriction(RestrictionChecks.EditAdvancedPayment, false, false))
			{
				return false;
			}
			if (payment.UserId != BusinessDomain.LoggedUser.Id && RestrictionChecks.RequireRestriction(RestrictionChecks.SeeOperationsFromAnotherUsers, false, false))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// With no argument it uses the first selected row, so the caller must make sure a row is
		/// selected. It loads the operation by type and id and returns null if it is not found.
		/// op.Debt is set to the first payment from Payment.GetForOperation with PaymentMode.All,
		/// and selectedId moves to the operation's first payment when there is one.
		/// </summary>
		private Operation GetPaymentOperation(Payment payment = null)
		{
			Payment p = payment ?? entities[grid.Selection[0]];
			selectedId = p.Id;
			Operation op = Operation.GetById(p.OperationType, p.OperationId);
			if (op == null)
			{
				return null;
			}
			Payment[] payments = Payment.GetForOperation(op, PaymentMode.All);
			if (payments.Length != 0)
			{
				op.Debt = payments[0];
			}
			if (op.Payments.Count > 0)
			{
				selectedId = op.Payments[0].Id;
			}
			return op;
		}
		/// <summary>
		/// Picks the partner the same way btnNew_Clicked does. It prints only the payments
		/// DistributeAdvances returns, if there are any. The cash drawer opens only when at least
		/// one entered payment has the Cash base type.
		/// </summary>
		public void AddAdvancePayment(long partnerId, long partnersGroupId, PaymentType paymentType)
		{
			Partner partner = null;
			if (BusinessDomain.LoggedUser.LockedPartnerId > 0)
			{
				partner = Partner.Cache.GetById(BusinessDomain.LoggedUser.LockedPartnerId);
			}
			else
			{
				partner = new PartnerSelector(partnersGroupId).ShowDialog();
				if (partner == null)
				{
					return;
				}
			}
			using (EditNewAdvancePayment editNewPayment = new EditNewAdvancePayment(partner, paymentType, true, null, true))
			{
				if ((Gtk.ResponseType)editNewPayment.Run() != Gtk.ResponseType.Ok || editNewPayment.Payments.Count <= 0)
				{
					return;
				}
				var partnerPayments =  editNewPayment.Payments;
				List<Payment> depositPayments = Payment.DistributeAdvances(partnerPayments, partner.Id);
				if (depositPayments.Count > 0)
				{
					editNewPayment.PrintPayments(depositPayments);
				}
				if (partnerPayments.Any(p => p.Type.BaseType == BasePaymentType.Cash))
				{
					BusinessDomain.DeviceManager.OpenCashDrawer(null);
				}
			}
		}

		/// <summary>
		/// Saves an advance payment inside a transaction. Cash payments also get a
		/// CashDeskPositiveOut cash-book entry in the same transaction. OnPaymentCommited is raised
		/// only after Complete, outside the transaction.
		/// </summary>
		private static void CommitPayment(Payment payment)
		{
			using (DbTransaction transaction = new DbTransaction(BusinessDomain.DataAccessProvider))
			{
				transaction.SnapshotObject(payment, false);
				BusinessDomain.DataAccessProvider.AddUpdateAdvancePayment(payment);
				if (payment.Type.BaseType == BasePaymentType.Cash)
				{
					new CashBookEntry(payment)
					{
						LocationId = payment.LocationId,
						OperationNumber = payment.OperationId,
						PartnerName = payment.PartnerName,
						TurnoverType = TurnoverType.CashDeskPositiveOut,
						DescriptionTemplate = Translator.GetString(StringTable.GetString188())
					}
					.CommitChanges();
				}
				transaction.Complete();
			}
			BusinessDomain.OnPaymentCommited(payment);
		}

		/// <summary>
		/// Deleting is turned off: both confirmation methods and DeleteEntity return false, and the
		/// delete button does nothing.
		/// </summary>
		protected override bool AskDeleteMultipleEntities(int entitiesCount)
		{
			return false;
		}

		protected override bool AskDeleteSingleEntity(Payment entity)
		{
			return false;
		}

		protected override bool DeleteEntity(Payment currEntity)
		{
			return false;
		}

		protected override void btnDelete_Clicked(object o, EventArgs args)
		{
		}
		/// <summary>
		/// Every change to the date filter reloads the grid.
		/// </summary>
		private void FilterChanged(object sender, EventArgs e)
		{
			ReinitializeGrid();
		}

	}
}
