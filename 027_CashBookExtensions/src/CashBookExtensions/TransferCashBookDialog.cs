/*
 * Edits a cash-book transfer as a pair of entries, one leaving one location and one arriving at
 * another, in a GTK dialog. The constructor supplies any missing entry and orders the pair.
 * InitializeForm loads the Glade layout, fills the widgets from the entries and wires the
 * handlers. Location pickers and amount edits call UpdateCurrencyFields and UpdateRateLabel, which
 * keep the second-amount and base-currency fields in step with the two locations' currencies.
 * btnOK_Clicked checks the form, writes date, description, locations, time, amounts, turnover
 * types and currency rates back into both entries and responds Ok, after which callers read them
 * through GetFromEntry and GetToEntry.
 */
namespace CashBookExtensions
{
	using System;
	using App.Localization;
	using GLib;
	using Gtk;
	using Warehouse.Business;
	using Warehouse.Business.Entities;
	using Warehouse.Component;
	using Warehouse.Data;
	using Warehouse.Presentation;
	using Warehouse.Presentation.Dialogs;
	using Warehouse.Presentation.Widgets;
	using Gdk;

	internal class TransferCashBookDialog : DialogBase
	{
		/// <summary>
		/// The "from" side returned by GetFromEntry; readonly, but the constructor may swap it with
		/// cashBookEntry2 before Initialize runs.
		/// </summary>
		protected readonly CashBookEntry cashBookEntry1;
		protected readonly CashBookEntry cashBookEntry2;
		/// <summary>
		/// Locations chosen for each side, first loaded from the entries' LocationId and replaced
		/// by the pickers; while either is null, UpdateCurrencyFields and OnAmountChanged do
		/// nothing and btnOK_Clicked looks it up by the typed name.
		/// </summary>
		protected Location location1;
		protected Location location2;
		/// <summary>
		/// Set only by the reference picker; if it stays null, btnOK_Clicked leaves both entries'
		/// ReferenceLocationId as they were.
		/// </summary>
		protected Location referenceLocation;
		/// <summary>
		/// Created hidden; its TotalChanged event writes the panel total into txtAmount through
		/// OnTotalChanged.
		/// </summary>
		protected readonly ChooseMoneyPanel chooseMoneyPanel;

		/// <summary>
		/// The Builder.Object fields are bound by LoadLocalGlade in InitializeForm and are null
		/// until then.
		/// </summary>
		[Builder.Object]
		protected Gtk.Dialog dlgTransferCashBookEntry;
		[Builder.Object]
		protected Gtk.Label lblDate;
		[Builder.Object]
		protected Gtk.Label lblDescription;
		[Builder.Object]
		protected Gtk.Label lblLocation1;
		[Builder.Object]
		protected Gtk.Label lblLocation2;
		[Builder.Object]
		protected Gtk.Label lblLocation3;
		[Builder.Object]
		protected Gtk.Label lblReferenceLocation;
		[Builder.Object]
		protected Gtk.Label lblAmount;
		[Builder.Object]
		protected Gtk.Label lblAmount2;
		[Builder.Object]
		protected Gtk.Label lblAmount3;
		[Builder.Object]
		protected Gtk.Label lblRate;
		[Builder.Object]
		protected Gtk.Label lblRateValue;
		[Builder.Object]
		protected Gtk.Entry txtDate;
		[Builder.Object]
		protected Gtk.Entry txtLocation1;
		[Builder.Object]
		protected Gtk.Button btnLocation1;
		[Builder.Object]
		protected Gtk.Entry txtLocation2;
		[Builder.Object]
		protected Gtk.Button btnLocation2;
		[Builder.Object]
		protected Gtk.Entry txtAmount;
		[Builder.Object]
		protected Gtk.Entry txtAmount2;
		[Builder.Object]
		protected Gtk.Entry txtAmount3;
		[Builder.Object]
		protected Gtk.Entry txtDesc;
		[Builder.Object]
		protected Gtk.Entry txtReferenceLocation;
		[Builder.Object]
		protected Gtk.Button btnOK;
		[Builder.Object]
		protected Gtk.Button btnCancel;
		[Builder.Object]
		protected Gtk.Button btnReferenceLocation;
		[Builder.Object]
		protected Gtk.SpinButton spbHours;
		[Builder.Object]
		protected Gtk.SpinButton spbMinutes;
		[Builder.Object]
		protected Gtk.SpinButton spbSeconds;

		/// <summary>
		/// A null argument is replaced by a new entry stamped with the last logged-in user id. If
		/// the first entry's PaymentDirection is above zero the two are swapped, so that entry
		/// becomes the "to" side.
		/// </summary>
		public TransferCashBookDialog(CashBookEntry entry1 = null, CashBookEntry entry2 = null)
		{
			chooseMoneyPanel = new ChooseMoneyPanel((PriceType)0);
			chooseMoneyPanel.Visible = false;
			CashBookEntry firstEntry = entry1;
			if (entry1 == null)
			{
				firstEntry = new CashBookEntry();
				firstEntry.UserId = BusinessDomain.AppConfiguration.LastLoggedUID;
			}
			cashBookEntry1 = firstEntry;
			CashBookEntry secondEntry = entry2;
			if (entry2 == null)
			{
				secondEntry = new CashBookEntry();
				secondEntry.UserId = BusinessDomain.AppConfiguration.LastLoggedUID;
			}
			cashBookEntry2 = secondEntry;
			if ((int)cashBookEntry1.PaymentDirection > 0)
			{
				CashBookEntry swap = cashBookEntry1;
				cashBookEntry1 = cashBookEntry2;
				cashBookEntry2 = swap;
			}
			// Called last, so anything it triggers sees both entries already in their final order.
			Initialize();
		}

		public override global::Gtk.Dialog DialogControl { get { return dlgTransferCashBookEntry; } }

		/// <summary>
		/// The entries are changed in place by btnOK_Clicked, so their values reflect the form only
		/// after an Ok response.
		/// </summary>
		public CashBookEntry GetFromEntry() { return cashBookEntry1; }

		public CashBookEntry GetToEntry() { return cashBookEntry2; }

		protected override void InitializeForm()
		{
			// Must come first: every widget field used below is bound by this load.
			ComponentHelper.LoadLocalGlade((object)this, StringTable.GetString77(), StringTable.GetString78());
			GtkExtensions.SetChildImage((Widget)btnOK, FormHelper.LoadImage(StringTable.GetString31(), 24, 24), (string)null);
			GtkExtensions.SetChildImage((Widget)btnCancel, FormHelper.LoadImage(StringTable.GetString32(), 24, 24), (string)null);

		txtDate.Text = BusinessDomain.GetFormattedDate(cashBookEntry1.Date);
		txtAmount.Text = Currency.ToEditString(cashBookEntry1.Amount, (PriceType)0);
		txtAmount2.Text = Currency.ToEditString(cashBookEntry2.Amount, (PriceType)0);
			// Base-currency amount is the entry amount times its CurrencyRate, e.g. 100 at rate
			// 1.95 shows 195.
			txtAmount3.Text = Currency.ToEditString(cashBookEntry1.Amount * cashBookEntry1.CurrencyRate, (PriceType)0);
		txtAmount.Changed += UpdateRateLabel;
		txtAmount2.Changed += UpdateRateLabel;
			// An unset date (DateTime.MinValue) shows as an empty field, replacing the text set a
			// few lines above.
			txtDate.Text = cashBookEntry1.Date == DateTime.MinValue ? string.Empty : BusinessDomain.GetFormattedDate(cashBookEntry1.Date);
		txtDate.ButtonPressEvent += OnDateButtonPress;
		txtDate.KeyPressEvent += OnDateKeyPress;
		location1 = Location.Cache.GetById(cashBookEntry1.LocationId);
		// The name is shown only when the entry's Number is positive, even though location1 is
		// looked up from LocationId in every case.
		txtLocation1.Text = cashBookEntry1.Number > 0L ? location1.Name : string.Empty;
		txtLocation1.ButtonPressEvent += OnFromLocationButtonPress;
		txtLocation1.KeyPressEvent += OnFromLocationKeyPress;
		location2 = Location.Cache.GetById(cashBookEntry2.LocationId);
		txtLocation2.Text = cashBookEntry2.Number > 0L ? location2.Name : string.Empty;
		txtLocation2.ButtonPressEvent += OnToLocationButtonPress;
		txtLocation2.KeyPressEvent += OnToLocationKeyPress;
		txtReferenceLocation.ButtonPressEvent += OnReferenceLocationButtonPress;
		txtReferenceLocation.KeyPressEvent += OnReferenceLocationKeyPress;
		txtReferenceLocation.Text = cashBookEntry1.ReferenceLocationId > 0L ? Location.Cache.GetById(cashBookEntry1.ReferenceLocationId).Name : string.Empty;
		chooseMoneyPanel.TotalChanged += OnTotalChanged;
		txtDesc.Text = cashBookEntry1.Description;
		// txtAmount now has two Changed handlers: the rate label refresh and OnAmountChanged's
		// mirroring.
		txtAmount.Changed += OnAmountChanged;

		// The time spin buttons are used only in 24-hour mode; they default to the current time
		// when the entry has no TimeStamp, and when hidden, btnOK_Clicked leaves TimeStamp
		// untouched.
		if (BusinessDomain.AppConfiguration.Mode24Hours)
		{
			spbHours.KeyPressEvent += OnHoursKeyPress;
			spbMinutes.KeyPressEvent += OnMinutesKeyPress;
			spbHours.Value = cashBookEntry1.TimeStamp == DateTime.MinValue ? DateTime.Now.Hour : cashBookEntry1.TimeStamp.Hour;
			spbMinutes.Value = cashBookEntry1.TimeStamp == DateTime.MinValue ? DateTime.Now.Minute : cashBookEntry1.TimeStamp.Minute;
			spbSeconds.Value = cashBookEntry1.TimeStamp == DateTime.MinValue ? DateTime.Now.Second : cashBookEntry1.TimeStamp.Second;
		}
		else
		{
			spbHours.Visible = false;
			spbMinutes.Visible = false;
			spbSeconds.Visible = false;
		}

		// Starting state is a read-only second amount and a hidden base-amount row, until
		// UpdateCurrencyFields sees both locations.
		txtAmount2.IsEditable = false;
		lblAmount3.Visible = false;
		txtAmount3.Visible = false;

		UpdateCurrencyFields();
			base.InitializeForm();
			InitializeFormStrings();
			// Runs after InitializeFormStrings reset the rate label, so it shows the rate for the
			// loaded amounts.
			UpdateRateLabel(null, null);
		}

		/// <summary>
		/// Shows the rate both ways, rounded to 5 places, e.g. amounts 100 and 50 give 2 and 0.5
		/// joined by a translated separator; if either amount parses to zero or below, the
		/// placeholder text is shown.
		/// </summary>
		private void UpdateRateLabel(object o, EventArgs args)
		{
			double amount = Currency.ParseExpression(txtAmount.Text, (PriceType)0);
			double amount2 = Currency.ParseExpression(txtAmount2.Text, (PriceType)0);
			if (amount > 0.0 && amount2 > 0.0)
			{
				GtkExtensions.SetText(lblRateValue, Math.Round(amount / amount2, 5).ToString() + StringTable.GetString79() + Translator.GetString(StringTable.GetString80(), null) + StringTable.GetString79() + Math.Round(amount2 / amount, 5).ToString());
				return;
			}
			GtkExtensions.SetText(lblRateValue, StringTable.GetString81());
		}

		/// <summary>
		/// Mirrors the first amount into the second and base fields only when both locations share
		/// a currency; otherwise txtAmount2 is left for the user to type.
		/// </summary>
		private void OnAmountChanged(object o, EventArgs args)
		{
			if (location1 == null || location2 == null)
			{
				return;
			}
			if (location1.CurrencyId == location2.CurrencyId)
			{
				txtAmount2.Text = txtAmount.Text;
				txtAmount3.Text = txtAmount.Text;
			}
		}

		protected override void InitializeFormStrings()
		{
			GtkExtensions.SetChildLabelText((Widget)btnOK, Translator.GetString(Translator.GetString(StringTable.GetString35(), null), null), false, -1f);
			GtkExtensions.SetChildLabelText((Widget)btnCancel, Translator.GetString(Translator.GetString(StringTable.GetString36(), null), null), false, -1f);
			dlgTransferCashBookEntry.Title = Translator.GetString(Translator.GetString(StringTable.GetString82(), null), null);
			GtkExtensions.SetText(lblDate, Translator.GetString(StringTable.GetString38(), null));
			GtkExtensions.SetText(lblDescription, Translator.GetString(StringTable.GetString39(), null));
			GtkExtensions.SetText(lblLocation1, Translator.GetString(StringTable.GetString83(), null));
			GtkExtensions.SetText(lblLocation2, Translator.GetString(StringTable.GetString84(), null));
			GtkExtensions.SetText(lblAmount, Translator.GetString(StringTable.GetString85(), null));
			GtkExtensions.SetText(lblAmount2, Translator.GetString(StringTable.GetString86(), null));
			// The base-amount caption includes the default currency's name.
			GtkExtensions.SetText(lblAmount3, Translator.GetString(StringTable.GetString43(), null) + StringTable.GetString44() + Currency.Default.Name + StringTable.GetString45());
			GtkExtensions.SetText(lblRate, Translator.GetString(StringTable.GetString87(), null));
			GtkExtensions.SetText(lblRateValue, StringTable.GetString81());
			GtkExtensions.SetText(lblReferenceLocation, Translator.GetString(StringTable.GetString88(), null));
		}

		/// <summary>
		/// ConnectBefore lets these handlers see the event before the entry's own handling; a
		/// double-click (NPress 2) opens the chooser.
		/// </summary>
		[ConnectBefore]
		protected void OnDateButtonPress(object o, ButtonPressEventArgs args)
		{
			if (args.Event.NPress == 2)
			{
				btnDate_Clicked(txtDate, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The choose-key shortcut opens the same date chooser as a double-click.
		/// </summary>
		[ConnectBefore]
		protected void OnDateKeyPress(object o, KeyPressEventArgs args)
		{
			if (KeyShortcuts.Equal((EventKey)args.Event, KeyShortcuts.ChooseKey))
			{
				btnDate_Clicked(txtDate, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Double-click on the "from" field opens its location picker.
		/// </summary>
		[ConnectBefore]
		protected void OnFromLocationButtonPress(object o, ButtonPressEventArgs args)
		{
			if (args.Event.NPress == 2)
			{
				btnLocation1_Clicked(txtLocation1, EventArgs.Empty);
			}
		}

		[ConnectBefore]
		protected void OnFromLocationKeyPress(object o, KeyPressEventArgs args)
		{
			if (KeyShortcuts.Equal((EventKey)args.Event, KeyShortcuts.ChooseKey))
			{
				btnLocation1_Clicked(txtLocation1, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Double-click on the "to" field opens the "to" location picker.
		/// </summary>
		[ConnectBefore]
		protected void OnToLocationButtonPress(object o, ButtonPressEventArgs args)
		{
			if (args.Event.NPress == 2)
			{
				btnLocation2_Clicked(txtLocation1, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Double-click on the reference field opens the reference location picker.
		/// </summary>
		[ConnectBefore]
		protected void OnReferenceLocationButtonPress(object o, ButtonPressEventArgs args)
		{
			if (args.Event.NPress == 2)
			{
				btnReferenceLocation_Clicked(txtReferenceLocation, EventArgs.Empty);
			}
		}

		[ConnectBefore]
		protected void OnToLocationKeyPress(object o, KeyPressEventArgs args)
		{
			if (KeyShortcuts.Equal((EventKey)args.Event, KeyShortcuts.ChooseKey))
			{
				btnLocation2_Clicked(txtLocation1, EventArgs.Empty);
			}
		}

		[ConnectBefore]
		protected void OnReferenceLocationKeyPress(object o, KeyPressEventArgs args)
		{
			if (KeyShortcuts.Equal((EventKey)args.Event, KeyShortcuts.ChooseKey))
			{
				btnReferenceLocation_Clicked(txtReferenceLocation, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Preselects the field's date when it parses to something other than MinValue, writes back
		/// only on Ok, and disposes the chooser in finally even if Run throws.
		/// </summary>
		[UsedImplicitly]
		protected void btnDate_Clicked(object o, EventArgs args)
		{
			ChooseDate chooseDate = new ChooseDate();
			try
			{
				DateTime date = BusinessDomain.GetDateValue(txtDate.Text);
				if (date != DateTime.MinValue)
				{
					chooseDate.Selection = date;
				}
				if (((DialogBase)chooseDate).Run() == ResponseType.Ok)
				{
					txtDate.Text = BusinessDomain.GetFormattedDate(chooseDate.Selection);
				}
			}
			finally
			{
				((global::System.IDisposable)chooseDate).Dispose();
			}
		}

		/// <summary>
		/// The picker starts at the entry's stored LocationId, not the current location1. On Ok
		/// with a selection, the first selected item becomes location1 and the currency fields
		/// refresh; cancel or an empty selection returns focus to the text field.
		/// </summary>
		[UsedImplicitly]
		public void btnLocation1_Clicked(object o, EventArgs args)
		{
			ChooseEditLocation chooseLocation = new ChooseEditLocation(true, new long?(cashBookEntry1.LocationId));
			try
			{
				if (((DialogBase)chooseLocation).Run() == ResponseType.Ok && chooseLocation.SelectedItems.Length != 0)
				{
					location1 = ((ChooseEdit<Location, LocationsGroup>)chooseLocation).SelectedItems[0];
					txtLocation1.Text = location1.Name;
					UpdateCurrencyFields();
				}
				else
				{
					txtLocation1.GrabFocus();
				}
			}
			finally
			{
				((global::System.IDisposable)chooseLocation).Dispose();
			}
		}

		/// <summary>
		/// Same flow as the "from" picker, but fills location2 and starts at cashBookEntry2's
		/// stored location.
		/// </summary>
		[UsedImplicitly]
		public void btnLocation2_Clicked(object o, EventArgs args)
		{
			ChooseEditLocation chooseLocation = new ChooseEditLocation(true, new long?(cashBookEntry2.LocationId));
			try
			{
				if (((DialogBase)chooseLocation).Run() == ResponseType.Ok && chooseLocation.SelectedItems.Length != 0)
				{
					location2 = ((ChooseEdit<Location, LocationsGroup>)chooseLocation).SelectedItems[0];
					txtLocation2.Text = location2.Name;
					UpdateCurrencyFields();
				}
				else
				{
					txtLocation2.GrabFocus();
				}
			}
			finally
			{
				((global::System.IDisposable)chooseLocation).Dispose();
			}
		}

		/// <summary>
		/// Fills only referenceLocation and its text; the entries take it over in btnOK_Clicked.
		/// </summary>
		[UsedImplicitly]
		public void btnReferenceLocation_Clicked(object o, EventArgs args)
		{
			ChooseEditLocation chooseLocation = new ChooseEditLocation(true, new long?(cashBookEntry2.LocationId));
			try
			{
				if (((DialogBase)chooseLocation).Run() == ResponseType.Ok && chooseLocation.SelectedItems.Length != 0)
				{
					referenceLocation = ((ChooseEdit<Location, LocationsGroup>)chooseLocation).SelectedItems[0];
					txtReferenceLocation.Text = referenceLocation.Name;
					UpdateCurrencyFields();
				}
				else
				{
					txtReferenceLocation.GrabFocus();
				}
			}
			finally
			{
				((global::System.IDisposable)chooseLocation).Dispose();
			}
		}

		/// <summary>
		/// Resets the amount fields to their locked default and then opens them by currency.
		/// Example: with location1 in currency A, location2 in B and default D, txtAmount2 becomes
		/// editable and txtAmount3 is shown. If location2 used D, txtAmount3 would stay hidden. If
		/// both used A, txtAmount2 would copy txtAmount and stay locked.
		/// </summary>
		private void UpdateCurrencyFields()
		{
			if (location1 == null || location2 == null)
			{
				return;
			}
			txtAmount2.Sensitive = false;
			txtAmount2.IsEditable = false;
			lblAmount3.Visible = false;
			txtAmount3.Visible = false;
			if (location1.CurrencyId == location2.CurrencyId)
			{
				txtAmount2.Text = txtAmount.Text;
			}
			if (location1.CurrencyId != location2.CurrencyId)
			{
				txtAmount2.Sensitive = true;
				txtAmount2.IsEditable = true;
			}
			if (location1.CurrencyId != Currency.Default.Id && location2.CurrencyId != Currency.Default.Id)
			{
				lblAmount3.Visible = true;
				txtAmount3.Visible = true;
			}
		}

		[UsedImplicitly]
		protected void cboTypes_Changed(object o, EventArgs args)
		{
		}

		/// <summary>
		/// Each failed check shows an error, focuses the field concerned and returns without
		/// responding, so the dialog stays open. Locations not picked through the buttons are
		/// resolved from the typed names.
		/// </summary>
		[UsedImplicitly]
		protected void btnOK_Clicked(object o, EventArgs args)
		{
			if (txtDesc.Text.Length == 0)
			{
				MessageError.ShowDialog(Translator.GetString(StringTable.GetString89(), null), ErrorSeverity.Error, null, MessageButtons.Ok);
				txtDesc.GrabFocus();
				return;
			}
			if (location1 == null)
			{
				location1 = Location.GetByName(txtLocation1.Text.Trim());
				if (location1 == null)
				{
					MessageError.ShowDialog(Translator.GetString(StringTable.GetString49(), null), ErrorSeverity.Error, null, MessageButtons.Ok);
					txtLocation1.GrabFocus();
					return;
				}
			}
			if (location2 == null)
			{
				location2 = Location.GetByName(txtLocation2.Text.Trim());
				if (location2 == null)
				{
					MessageError.ShowDialog(Translator.GetString(StringTable.GetString49(), null), ErrorSeverity.Error, null, MessageButtons.Ok);
					txtLocation2.GrabFocus();
					return;
				}
			}
			// A base amount is required only when neither location uses the default currency.
			double baseAmount = Currency.ParseExpression(txtAmount3.Text, (PriceType)0);
			if (location1.CurrencyId != Currency.Default.Id && location2.CurrencyId != Currency.Default.Id && baseAmount == 0.0)
			{
				MessageError.ShowDialog(Translator.GetString(StringTable.GetString90(), null), ErrorSeverity.Error, null, MessageButtons.Ok);
				txtAmount3.GrabFocus();
				return;
			}
			// Both turnover types come from the current profile's transfer settings; if either is
			// not found, the transfer cannot be saved.
			CashbookType typeOut = CashbookType.GetById(ShiftSettingsGlobalDB.CurrentProfile(false).TransferCBTypeOut);
			CashbookType typeIn = CashbookType.GetById(ShiftSettingsGlobalDB.CurrentProfile(false).TransferCBTypeIn);
			if (typeOut == null || typeIn == null)
			{
				MessageError.ShowDialog(Translator.GetString(StringTable.GetString91(), null), ErrorSeverity.Error, null, MessageButtons.Ok);
				txtLocation2.GrabFocus();
				return;
			}
			cashBookEntry1.Amount = Currency.ParseExpression(txtAmount.Text, (PriceType)0);
			cashBookEntry2.Amount = Currency.ParseExpression(txtAmount2.Text, (PriceType)0);
			// When both amounts are zero, txtAmount2 ends up focused because its GrabFocus runs
			// last.
			if (cashBookEntry1.Amount == 0.0 || cashBookEntry2.Amount == 0.0)
			{
				MessageError.ShowDialog(Translator.GetString(StringTable.GetString92(), null), ErrorSeverity.Error, null, MessageButtons.Ok);
				if (cashBookEntry1.Amount == 0.0)
				{
					txtAmount.GrabFocus();
				}
				if (cashBookEntry2.Amount == 0.0)
				{
					txtAmount2.GrabFocus();
				}
				return;
			}
			// Ids above 10 are treated as sub-types: their BaseType becomes the TurnoverType and
			// their Id the sub-type. Smaller ids are cast directly with sub-type 0.
			if (typeOut.Id > 10L)
			{
				CashbookType outSubType = typeOut;
				cashBookEntry1.TurnoverType = outSubType.BaseType;
				cashBookEntry1.TurnoverSubType = outSubType.Id;
			}
			else
			{
				cashBookEntry1.TurnoverType = (TurnoverType)typeOut.Id;
				cashBookEntry1.TurnoverSubType = 0L;
			}
			if (typeIn.Id > 10L)
			{
				CashbookType inSubType = typeIn;
				cashBookEntry2.TurnoverType = inSubType.BaseType;
				cashBookEntry2.TurnoverSubType = inSubType.Id;
			}
			else
			{
				cashBookEntry2.TurnoverType = (TurnoverType)typeIn.Id;
				cashBookEntry2.TurnoverSubType = 0L;
			}
			// This runs after the turnover types are set; the amounts and types written above stay
			// on the entries if it returns here.
			if (cashBookEntry1.PaymentDirection == cashBookEntry2.PaymentDirection)
			{
				MessageError.ShowDialog(Translator.GetString(StringTable.GetString93(), null), ErrorSeverity.Error, null, MessageButtons.Ok);
				return;
			}
			cashBookEntry1.Date = BusinessDomain.GetDateValue(txtDate.Text);
			cashBookEntry2.Date = BusinessDomain.GetDateValue(txtDate.Text);
			cashBookEntry1.Description = txtDesc.Text;
			cashBookEntry2.Description = txtDesc.Text;
			cashBookEntry1.LocationId = location1.Id;
			cashBookEntry2.LocationId = location2.Id;
			if (referenceLocation != null)
			{
				cashBookEntry1.ReferenceLocationId = referenceLocation.Id;
				cashBookEntry2.ReferenceLocationId = referenceLocation.Id;
			}
			if (BusinessDomain.AppConfiguration.Mode24Hours)
			{
				// TimeStamp is the parsed date with the spin values added, e.g. 14, 5 and 9 give
				// 14:05:09 on that day.
				cashBookEntry1.TimeStamp = BusinessDomain.GetDateValue(txtDate.Text).AddHours((double)spbHours.ValueAsInt).AddMinutes((double)spbMinutes.ValueAsInt).AddSeconds((double)spbSeconds.ValueAsInt);
				cashBookEntry2.TimeStamp = BusinessDomain.GetDateValue(txtDate.Text).AddHours((double)spbHours.ValueAsInt).AddMinutes((double)spbMinutes.ValueAsInt).AddSeconds((double)spbSeconds.ValueAsInt);
			}
			cashBookEntry1.Amount = Currency.ParseExpression(txtAmount.Text, (PriceType)0);
			cashBookEntry2.Amount = Currency.ParseExpression(txtAmount2.Text, (PriceType)0);
			// If neither currency is the default, a temporary Location carrying only the default
			// currency id bridges the rates: entry1 goes from location1 to default using
			// baseAmount, and entry2 goes from default to location2. Otherwise only the entry on
			// the non-default side gets a rate, and none is set when both sides use the default.
			if (location1.CurrencyId != Currency.Default.Id && location2.CurrencyId != Currency.Default.Id)
			{
				Location defaultCurrencyLocation = new Location();
				defaultCurrencyLocation.CurrencyId = Currency.Default.Id;
				cashBookEntry1.SetCalculateCurrencyRate(location1, defaultCurrencyLocation, cashBookEntry1.Amount, baseAmount);
				cashBookEntry2.SetCalculateCurrencyRate(defaultCurrencyLocation, location2, baseAmount, cashBookEntry2.Amount);
			}
			else if (location1.CurrencyId != Currency.Default.Id)
			{
				cashBookEntry1.SetCalculateCurrencyRate(location1, location2, cashBookEntry1.Amount, cashBookEntry2.Amount);
			}
			else if (location2.CurrencyId != Currency.Default.Id)
			{
				cashBookEntry2.SetCalculateCurrencyRate(location1, location2, cashBookEntry1.Amount, cashBookEntry2.Amount);
			}
			// Reached only after every check above has passed.
			dlgTransferCashBookEntry.Respond(ResponseType.Ok);
		}

		[UsedImplicitly]
		protected void btnCancel_Clicked(object o, EventArgs args)
		{
			dlgTransferCashBookEntry.Respond(ResponseType.Cancel);
		}

		/// <summary>
		/// Setting the text fires txtAmount's Changed handlers, so the rate label and mirrored
		/// fields follow the panel total.
		/// </summary>
		protected void OnTotalChanged(object o, EventArgs args)
		{
			txtAmount.Text = Currency.ToEditString(chooseMoneyPanel.GetTotal(), (PriceType)0);
		}

		/// <summary>
		/// Setting RetVal to true stops the spin button's own handling. Shift+Tab (ISO_Left_Tab)
		/// and Up are swallowed, so Up does not step the value, and Tab, Enter and keypad Right
		/// move focus to minutes.
		/// </summary>
		[ConnectBefore]
		private void OnHoursKeyPress(object o, KeyPressEventArgs args)
		{
			switch (args.Event.Key)
			{
			case Gdk.Key.ISO_Left_Tab:
			case Gdk.Key.Up:
			case Gdk.Key.KP_Up:
				args.RetVal = true;
				break;

			case Gdk.Key.Tab:
			case Gdk.Key.Return:
			case Gdk.Key.KP_Enter:
			case Gdk.Key.KP_Right:
				args.RetVal = true;
				spbMinutes.GrabFocus();
				break;
			}
		}

		/// <summary>
		/// Same key rules as hours, moving focus on to seconds, which has no key handler of its
		/// own.
		/// </summary>
		[ConnectBefore]
		private void OnMinutesKeyPress(object o, KeyPressEventArgs args)
		{
			switch (args.Event.Key)
			{
			case Gdk.Key.ISO_Left_Tab:
			case Gdk.Key.Up:
			case Gdk.Key.KP_Up:
				args.RetVal = true;
				break;

			case Gdk.Key.Tab:
			case Gdk.Key.Return:
			case Gdk.Key.KP_Enter:
			case Gdk.Key.KP_Right:
				args.RetVal = true;
				spbSeconds.GrabFocus();
				break;
			}
		}
	}
}
