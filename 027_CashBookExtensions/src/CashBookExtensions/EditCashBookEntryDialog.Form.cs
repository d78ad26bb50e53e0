/*
 * Moves a cash book entry between the dialog's widgets and cashBookEntry. InitializeForm loads the
 * layout, icons, type list, up to 50 earlier descriptions, date, time, location and amounts, then
 * attaches the input handlers and the money panel before the base call. Run reopens the dialog
 * while OK is pressed on an incomplete entry. IsComplete reads the entry, not the widgets, so it
 * only sees edits that fb has copied in.
 */
using System;
using System.Linq;
using App.Localization;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Component;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace CashBookExtensions
{
	internal partial class EditCashBookEntryDialog
	{
		/// <summary>Builds the dialog from its layout and shows the entry in it.</summary>
		protected override void InitializeForm ()
		{
			ComponentHelper.LoadLocalGlade (this, "CashBookExtensions.EditCashBookEntryDialog.ui", "dlgEditNewCashBookEntry");
			btnOK.SetChildImage (FormHelper.LoadImage (StringTable.GetString31 (), 24, 24));
			btnCancel.SetChildImage (FormHelper.LoadImage (StringTable.GetString32 (), 24, 24));
			btnSaveAndNew.SetChildImage (FormHelper.LoadImage (StringTable.GetString27 (), 24, 24));
			btnSaveAndNew.SetChildLabelText (Translator.GetString (StringTable.GetString50 ()));

			cboTypes.Load (CashBookEntry.GetAllTurnoverTypes (), StringTable.GetString33 (), StringTable.GetString34 (), true);
			// Values above 10 are subtypes listed by their own ID; otherwise the base turnover
			// type is chosen. When nothing matches and Active stays negative, the first item is
			// taken.
			cboTypes.SetSelection (cashBookEntry.TurnoverSubType > 10 ? (int) cashBookEntry.TurnoverSubType : (int) cashBookEntry.TurnoverType);
			if (cboTypes.Active < 0)
				cboTypes.Active = 0;

			// The entry's own description goes first and the query leaves it out, so it is not
			// listed twice and index 0 selects it. With an empty description nothing is added and
			// nothing is selected.
			ComboBoxText descriptions = (ComboBoxText) cbeDescriptions;
			if (cashBookEntry.Description.Length > 0)
				descriptions.AppendText (cashBookEntry.Description);
			foreach (string used in BusinessDomain.DataAccessProvider.ExecuteList<string> (
				"SELECT DISTINCT Description FROM cashbook WHERE Description <> @text ORDER BY Description LIMIT 50", new DbParam ("text", cashBookEntry.Description)))
				descriptions.AppendText (used);
			if (cashBookEntry.Description.Length > 0)
				descriptions.Active = 0;

			txtDate.Text = BusinessDomain.GetFormattedDate (cashBookEntry.Date);
			location = cashBookEntry.LocationId > 0 ? Location.Cache.GetById (cashBookEntry.LocationId) : null;
			txtLocation.Text = location?.Name ?? string.Empty;
			// An entry without a positive Number shows empty amounts instead of zeros. The base
			// amount is Amount times CurrencyRate, so 10 at rate 1.95 shows 19.5.
			txtAmount.Text = cashBookEntry.Number > 0 ? Currency.ToEditString (cashBookEntry.Amount) : string.Empty;
			txtAmountBase.Text = cashBookEntry.Number > 0 ? Currency.ToEditString (cashBookEntry.Amount * cashBookEntry.CurrencyRate) : string.Empty;
			// The base amount starts hidden and is reconsidered by UpdateAmountBaseVisibility only
			// when the entry has a location.
			lblAmountBase.Visible = txtAmountBase.Visible = false;
			if (location != null)
				UpdateAmountBaseVisibility ();

			spbHours.Visible = spbMinutes.Visible = BusinessDomain.AppConfiguration.Mode24Hours;
			spbHours.Value = cashBookEntry.TimeStamp.Hour;
			spbMinutes.Value = cashBookEntry.TimeStamp.Minute;
			spbHours.KeyPressEvent += OnHoursKeyPress;
			spbMinutes.KeyPressEvent += OnMinutesKeyPress;
			txtDate.ButtonPressEvent += OnDateEntryButtonPress;
			txtDate.KeyPressEvent += OnDateEntryKeyPress;
			txtLocation.ButtonPressEvent += OnLocationButtonPress;
			txtLocation.KeyPressEvent += OnLocationKeyPress;

			tblMain.Attach (chooseMoneyPanel, 0, 7, 3, 1);
			chooseMoneyPanel.TotalChanged += OnMoneyPanelChanged;
			tbtnMoney.Active = BusinessDomain.AppConfiguration.LastChooseMoneyVisible;
			chooseMoneyPanel.Visible = tbtnMoney.Active;

			InitializeFormStrings ();
			base.InitializeForm ();
		}

		/// <summary>OK is refused until a location is chosen and an amount other than zero is typed.</summary>
		public override ResponseType Run ()
		{
			// Any response other than OK ends the loop without checks. OK ends it only once
			// IsComplete passes; otherwise the dialog runs again.
			ResponseType response;
			while ((response = base.Run ()) == ResponseType.Ok && !IsComplete ()) {
			}
			return response;
		}

		private bool IsComplete ()
		{
			if (cashBookEntry.LocationId <= 0) {
				MessageError.ShowDialog (Translator.GetString (StringTable.GetString49 ()), ErrorSeverity.Warning);
				return false;
			}
			if (Number.IsZero (cashBookEntry.Amount)) {
				MessageError.ShowDialog (Translator.GetString ("Please enter the amount."), ErrorSeverity.Warning);
				return false;
			}
			return true;
		}

		/// <summary>Copies what the dialog shows into the entry: date (and time), description, location, type, amount and rate.</summary>
		private void fb ()
		{
			// When GetDateValue returns DateTime.MinValue, the entry keeps its previous date. The
			// time is written only in 24-hour mode, as Date plus the spinners, so 14 and 30 add
			// 14:30.
			DateTime date = BusinessDomain.GetDateValue (txtDate.Text);
			if (date != DateTime.MinValue)
				cashBookEntry.Date = date;
			if (BusinessDomain.AppConfiguration.Mode24Hours)
				cashBookEntry.TimeStamp = cashBookEntry.Date.AddHours (spbHours.ValueAsInt).AddMinutes (spbMinutes.ValueAsInt);
			cashBookEntry.Description = ((ComboBoxText) cbeDescriptions).ActiveText ?? string.Empty;
			// A location chosen earlier is kept; otherwise the typed name is looked up. A null
			// result leaves LocationId at 0, which IsComplete rejects.
			if (location == null && txtLocation.Text.Trim ().Length > 0)
				location = Location.GetByName (txtLocation.Text.Trim ());
			cashBookEntry.LocationId = location?.Id ?? 0;

			// Reverses the selection made in InitializeForm. A selection that is not an int falls
			// back to income. IDs above 10 become the subtype with their cashbook type's base
			// type, or income when that type is not found. Lower values are the type itself, with
			// subtype 0.
			int type = cboTypes.GetSelectedValue () is int selected ? selected : (int) TurnoverType.EntryIncome;
			if (type > 10) {
				cashBookEntry.TurnoverType = CashbookType.GetById (type)?.BaseType ?? TurnoverType.EntryIncome;
				cashBookEntry.TurnoverSubType = type;
			} else {
				cashBookEntry.TurnoverType = (TurnoverType) type;
				cashBookEntry.TurnoverSubType = 0;
			}

			cashBookEntry.Amount = Currency.ParseExpression (txtAmount.Text);
			double amountBase = Currency.ParseExpression (txtAmountBase.Text);
			// The rate is derived only when the base amount is shown and both amounts are
			// positive; 20 with a base of 39 gives 1.95. Otherwise the rate is 1.
			cashBookEntry.CurrencyRate = txtAmountBase.Visible && amountBase > 0 && cashBookEntry.Amount > 0 ? amountBase / cashBookEntry.Amount : 1;
		}
	}
}
