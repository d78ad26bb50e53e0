/*
 * Provides the shift screens: a pick-only chooser that lists shifts within a date range, a menu
 * extension that adds a shifts item to the main menu and the restriction tree, and a dialog that
 * edits a cash book entry's type, amount and description. The chooser restores its last date
 * filter from DocumentQueryState when it is built and reloads shifts whenever that filter changes.
 * After each successful load it stores the filter back, so the next chooser starts from the same
 * range. The dialog fills its widgets from the entry it is given and writes the edited values back
 * into that same object only when OK passes validation. Two small event argument classes carry an
 * urgency flag and a phone number.
 */
using System;
using System.Collections.Generic;
using System.Data;
using App.Resources;
using ValtaTro.Addins;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Reporting;
using Warehouse.Component;
using Warehouse.Component.ListView;
using Warehouse.Data;
using Warehouse.Data.Model;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.Documents;
using Warehouse.Presentation.MiddleForms;
using Warehouse.Presentation.OS;
using Warehouse.Presentation.Reporting;
using Warehouse.Presentation.Widgets;
using Warehouse.Report;
using Decimal = System.Decimal;

namespace App.ItemImages
{
	/// <summary>
	/// Chooser for picking a shift: the group tree and the new, delete and edit buttons are hidden
	/// and pickMode is set, so the list can only be browsed and picked from.
	/// </summary>
	public class ShiftChooser : ChooseEdit<Shift, EmptyGroup>
	{
		public ShiftChooser()
			: base()
		{
			Initialize();

			algGridGroups.Visible = false;
			btnGroups.Visible = false;
			btnNew.Visible = false;
			btnDelete.Visible = false;
			btnEdit.Visible = false;
			pickMode = true;
		}

		/// <summary>
		/// The grid columns and the date filter are set up before the first ReinitializeGrid;
		/// OnFilterChanged repeats that reload each time the filter changes.
		/// </summary>
		protected override void InitializeForm()
		{
			base.InitializeForm();

			InitializeGrid();

			InitializeDataFilter();

			ReinitializeGrid();

			// Descending by opening time, so the newest shift is listed first.
			grid.Sort(Shift.ColumnNames.COL_OPENING_DATE_TIME, SortDirection.Descending);

			InitializeFormStrings();
		}

        /// <summary>
        /// Declared as the base range type but holds a ReportFilterDateTimeRange, created in
        /// InitializeDataFilter and read by GetAllEntities.
        /// </summary>
        ReportFilterDateRange reportFilterDateRange;
        private void InitializeDataFilter()
        {
            reportFilterDateRange = new ReportFilterDateTimeRange(true, true
                                                                    , DataFilterLabel.DocumentDate
                                                                    , new DbField[] { (DbField) DataField.ShiftOpeningDate });

            DataFilter lastFilter = null;
            DataQuery lastDataQuery;
            // Reuses the first filter saved by GetAllEntities under the Shift class name, so the
            // chooser reopens with the last range used.
            if (DocumentQueryState.TryGetByClass(typeof(Shift).FullName, out lastDataQuery))
            {
                lastFilter = lastDataQuery.Filters.Count > 0 ? lastDataQuery.Filters[0] : null;
            }

            // With no saved filter, the from and to dates stay null and the third value selects
            // the ThisWeek preset.
            if (lastFilter == null)
                lastFilter = new DataFilter()
                {
                                Values = new object[] { null, null, FilterDateRange.DateRanges.ThisWeek }
                };
            reportFilterDateRange.SetDataFilter(lastFilter);
            reportFilterDateRange.FilterChanged += OnFilterChanged;

            // The label takes column 0 and the entry columns 1 to 3, both in row 1 of tblFilter.
            tblFilter.AttachLegacy(reportFilterDateRange.Label, 0, 1, 1, 2, AttachOptions.Fill, AttachOptions.Shrink, 0, 0);
            tblFilter.AttachLegacy(reportFilterDateRange.EntryWidget, 1, 3, 1, 2, AttachOptions.Expand | AttachOptions.Fill, AttachOptions.Shrink, 0, 0);
            tblFilter.ShowAll();

        }

		protected override void InitializeGrid()
		{
			base.InitializeGrid();

			// Fixed size request of 800 by 300 for the shift list.
			grid.WidthRequest = 800;
			grid.HeightRequest = 300;

			var controller = new ColumnController();

			controller.Add(new Column(Translator.GetString(StringTable.GetString34()), StringTable.GetString35(), 2, StringTable.GetString35()) { MinWidth = 70 });
			controller.Add(new Column(Translator.GetString(StringTable.GetString36()), StringTable.GetString37(), 2, StringTable.GetString37()) { MinWidth = 70 });

			// The two date columns format their values with CellTextDateTime; the three money
			// columns that follow use CellTextCurrency with sale prices.
			var lastDateOpenedFormat = new CellTextDateTime(StringTable.GetString33());
			controller.Add(new Column(Translator.GetString(StringTable.GetString38()), lastDateOpenedFormat, 0.1, StringTable.GetString33()) { MinWidth = 100 });
			
			var lastDateClosedFormat = new CellTextDateTime(StringTable.GetString39());
			controller.Add(new Column(Translator.GetString(StringTable.GetString40()), lastDateClosedFormat, 0.1, StringTable.GetString39()) { MinWidth = 100 });

			var lastOpeningTotalFormat = new CellTextCurrency(StringTable.GetString41(), PriceType.PriceSale);
			controller.Add(new Column(Translator.GetString(StringTable.GetString42()), lastOpeningTotalFormat, 1, lastOpeningTotalFormat.PropertyName) { MinWidth = 70 });

			var lastClosingTotalFormat = new CellTextCurrency(StringTable.GetString43(), PriceType.PriceSale);
			controller.Add(new Column(Translator.GetString(StringTable.GetString44()), lastClosingTotalFormat, 1, lastClosingTotalFormat.PropertyName) { MinWidth = 70 });

			var transferTotalFormat = new CellTextCurrency(StringTable.GetString45(), PriceType.PriceSale);
			controller.Add(new Column(Translator.GetString(StringTable.GetString46()), transferTotalFormat, 1, transferTotalFormat.PropertyName) { MinWidth = 70 });

			grid.ColumnController = controller;
		}

		protected override void InitializeFormStrings()
		{
			base.InitializeFormStrings();

			dlgChooseEdit.Title = Translator.GetString(Translator.ACTIVITIES);
		}

		protected override void GetAllEntities()
		{
			// Dates are read only from a valid filter; an invalid one returns early, leaving
			// entities as they were and saving nothing.
			var filter = reportFilterDateRange.GetDataFilter();
			DateTime? lastDateFrom = null;
			DateTime? lastDateTo = null;
			if (filter.IsValid)
			{
				// Values[0] and Values[1] hold the from and to dates; either may be null, in which
				// case it is passed to GetAllShift as null.
				lastDateFrom = (DateTime?)filter.Values[0];
				lastDateTo = (DateTime?)filter.Values[1];
			}
			else
				return;
			entities = BusinessDomain.DataAccessProvider.GetAllShift<Shift>(lastDateFrom, lastDateTo);
            // Registers the opening and closing date columns as the entity list's filter
            // properties.
            entities.FilterProperties.Add(Shift.ColumnNames.COL_OPENING_DATE_TIME);
            entities.FilterProperties.Add(Shift.ColumnNames.COL_CLOSING_DATE_TIME);

            // Saves the filter just used so InitializeDataFilter can restore it the next time a
            // chooser opens.
            DocumentQueryState.SetByClass(typeof(Shift).FullName, new DataQuery(new[] { filter }));

        }

        /// <summary>
        /// Any change to the date range reloads the grid with the new range.
        /// </summary>
        private void OnFilterChanged(object sender, EventArgs e)
        {
            ReinitializeGrid();
        }
    }

	[Extension("/Warehouse/Presentation/Menu")]
	public partial class ShiftMenuLauncher : IMenuLauncher
	{
		static List<ReceiptReport> receiptReports;

		public void Initialize(FrmMain mainForm)
		{
			if (mainForm == null)
				return;

			string imageName = StringTable.GetString48();

			// The item is created only when no menu item with this key exists yet, so repeated
			// calls to Initialize add neither a second menu item nor a second restriction node.
			MenuItemBase miShifts = mainForm.MainMenu.FindMenuItem(StringTable.GetString49(), true);
			if (miShifts == null)
			{
				// GetMenuTitle is passed as a delegate, so the title is translated when requested
				// rather than fixed here.
				miShifts = PresentationDomain.OSIntegration.CreateMenuItem(StringTable.GetString49(), GetMenuTitle);
				miShifts.SetImage(imageName);
				// The lambda captures mainForm, so activating the item calls mainForm_OnShift with
				// the same form.
				miShifts.Activated += (sender, e) => mainForm_OnShift(mainForm);
				mainForm.MainMenu.InsertAfter(StringTable.GetString50(), miShifts, false);

				// The restriction node uses the same key and is inserted after the same key as the
				// menu item, so its place in the restriction tree matches the menu.
				var uiShiftMenuBarNode = new RestrictionNode(StringTable.GetString49(), GetMenuTitle).RestrictByDefaultFor(UserAccessLevel.SystemAdmin);

				uiShiftMenuBarNode.SetRestriction(UserAccessLevel.SystemAdmin, StringTable.GetString49(), UserRestrictionState.Enabled);
				BusinessDomain.RestrictionTree.InsertAfter(StringTable.GetString50(), uiShiftMenuBarNode);
			}
		}

		internal static string GetMenuTitle()
		{
			return Translator.GetString(StringTable.GetString47());
		}
    }

	/// <summary>
	/// Dialog that edits the CashBookEntry given to its constructor in place; after an OK response
	/// the caller reads the entry, CurrentType and PrintPrintEntry.
	/// </summary>
	public class EditShiftEntryDialog : DialogBase
	{
		protected readonly ChooseMoneyPanel chooseMoneyPanel;

		[Builder.Object]
		private Gtk.Dialog dlgEditNewShiftEntry;
		[Builder.Object]
		protected ScrolledWindow scrolledwindow1;
		[Builder.Object]
		protected Grid tblMain;
		[Builder.Object]
		protected Label lblDescription;
		[Builder.Object]
		protected Label lblType;
		[Builder.Object]
		protected Label lblAmount;
		[Builder.Object]
		protected ComboBox cboTypes;
		[Builder.Object]
		protected Entry txtDescription;
		[Builder.Object]
		protected Entry txtAmount;
		[Builder.Object]
		protected ToggleButton tbtnMoney;
		[Builder.Object]
		protected CheckButton chkPrintCashOrder;
		[Builder.Object]
		protected ComboBox cboCurrency;
		[Builder.Object]
		private Button btnOK;
		[Builder.Object]
		private Button btnCancel;

		public CashBookEntry currentEntry { get; set; }
		public CashbookType CurrentType { get; set; }

		public EditShiftEntryDialog(CashBookEntry currentEntry)
		{
			// The money panel starts hidden and is shown only while tbtnMoney is pressed.
			chooseMoneyPanel = new ChooseMoneyPanel(PriceType.PriceSale);
			chooseMoneyPanel.Visible = false;

			this.currentEntry = currentEntry;

			Initialize();
		}

		public Currency GetSelectedCurrency()
		{
			return Currency.Cache.GetById((long)cboCurrency.GetSelectedValue());
		}

		protected override void InitializeForm()
		{
			// The [Builder.Object] widget fields used in the rest of this method are filled by
			// this load, so it has to run first.
			ComponentHelper.LoadLocalGlade(this, StringTable.GetString55(), StringTable.GetString56());
			dlgEditNewShiftEntry.Title = Translator.GetString(StringTable.GetString57());

			scrolledwindow1.SetSizeRequest(-1, 300);
			btnOK.SetChildImage(FormHelper.LoadImage(StringTable.GetString58(), 24, 24), null);
			btnCancel.SetChildImage(FormHelper.LoadImage(StringTable.GetString59(), 24, 24), null);

			tbtnMoney.SetImage(FormHelper.LoadImage(StringTable.GetString48(), 24, 24));

			// Places the money panel in row 3 across columns 0 to 2 of tblMain.
			tblMain.AttachLegacy(chooseMoneyPanel, 0, 2, 3, 4, AttachOptions.Fill, AttachOptions.Fill);
			chooseMoneyPanel.TotalChanged += OnTotalChanged;

			// A positive subtype selects the combo item; otherwise the base turnover type is used,
			// e.g. subtype 0 with type 3 preselects 3.
			int subtype = (int) currentEntry.TurnoverSubType > 0
			              	? (int) currentEntry.TurnoverSubType
			              	: (int) currentEntry.TurnoverType;

			cboTypes.Load(CashbookType.GetShiftTypes(), StringTable.GetString60(), StringTable.GetString61(), subtype);
			txtAmount.Text = currentEntry.Amount.ToString();
			txtDescription.Text = currentEntry.Description;

			var currencies = Currency.GetAllKeyValuePair();
			// The currency combo starts on the currency with id 1.
			cboCurrency.Load(currencies, StringTable.GetString60(), StringTable.GetString61(), (long)1);

			base.InitializeForm();

			InitializeFormStrings();
		}

		protected override void InitializeFormStrings()
		{
			btnOK.SetChildLabelText(Translator.GetString(Translator.GetString(StringTable.GetString62())), false);
			btnCancel.SetChildLabelText(Translator.GetString(Translator.GetString(StringTable.GetString19())), false);

			lblType.SetText(Translator.GetString(StringTable.GetString63()));
			lblAmount.SetText(Translator.GetString(StringTable.GetString64()));
			lblDescription.SetText(Translator.GetString(StringTable.GetString65()));
			chkPrintCashOrder.Label = Translator.GetString(StringTable.GetString66());
		}

		protected void OnTotalChanged(object sender, EventArgs e)
		{
			// Each change of the panel total overwrites whatever was typed in the amount field.
			txtAmount.Text = Currency.ToEditString(chooseMoneyPanel.GetTotal());
		}

		#region Properties

		public override Gtk.Dialog DialogControl
		{
			get { return dlgEditNewShiftEntry; }
		}

		public bool PrintPrintEntry
		{
			get { return chkPrintCashOrder.Active; }
		}

		#endregion

		#region Events
		[UsedImplicitly]
		protected void tbtnMoney_Toggled(object o, EventArgs args)
		{
			chooseMoneyPanel.Visible = ((ToggleButton) o).Active;
		}

		[UsedImplicitly]
		protected void cboTypes_Changed(object o, EventArgs args)
		{
		}

		[UsedImplicitly]
		protected void btnOK_Clicked(object o, EventArgs args)
		{
			// An empty amount or description shows an error, focuses that field and returns
			// without responding, so the dialog stays open.
			if (txtAmount.Text.Length == 0)
			{
				MessageError.ShowDialog(Translator.GetString(StringTable.GetString67()), ErrorSeverity.Important);
				this.txtAmount.GrabFocus();
				return;
			}

			if (txtDescription.Text.Length == 0)
			{
				MessageError.ShowDialog(Translator.GetString(StringTable.GetString68()), ErrorSeverity.Important);
				this.txtDescription.GrabFocus();
				return;
			}

			currentEntry.Description = txtDescription.Text;
			var baseAmount = Currency.ParseExpression(txtAmount.Text);
			var currency = Currency.Cache.GetById((long)cboCurrency.GetSelectedValue());

			// The typed amount is converted with the selected currency's exchange rate and
			// rounded, e.g. 10 at a rate of 2 is stored as 20.
			currentEntry.Amount = Currency.Round(baseAmount * currency.ExchangeRate);

			long selectedCashbookType = long.Parse(cboTypes.GetSelectedValue().ToString());

			CurrentType = CashbookType.Cache.GetById(selectedCashbookType);
			// Ids above 10 store the cashbook type's BaseType as the turnover type and its own id
			// as the subtype; other ids are cast directly to TurnoverType with subtype 0.
			if (selectedCashbookType > 10)
			{
				currentEntry.TurnoverType = CurrentType.BaseType;
				currentEntry.TurnoverSubType = CurrentType.Id;
			}
			else
			{
				currentEntry.TurnoverType = (TurnoverType)cboTypes.GetSelectedValue();
				currentEntry.TurnoverSubType = 0;
			}

			// Responding with Ok only after the entry has been updated means the caller sees the
			// edited values.
			dlgEditNewShiftEntry.Respond(ResponseType.Ok);
		}

		[UsedImplicitly]
		protected void btnCancel_Clicked(object o, EventArgs args)
		{
			dlgEditNewShiftEntry.Respond(ResponseType.Cancel);
		}

		#endregion
	}

	/// <summary>
	/// Event arguments that carry only an urgency flag.
	/// </summary>
	public class UrgentNotificationArgs : EventArgs
	{
		public bool IsUrgent { get; set; }
	}

	/// <summary>
	/// Event arguments that carry only a cell phone number string.
	/// </summary>
	public class PhoneNumberEventArgs : EventArgs
	{
		public string CellPhoneNumber { get; set; }
	}
}
