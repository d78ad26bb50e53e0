/*
 * Dialog for creating or editing one cash book entry, which the constructor stores and the dialog
 * changes in place. Date and location fields open picker dialogs on double-click or the choose
 * shortcut. Choosing a location shows or hides the base-currency amount field, and a hidden money
 * panel, shown by a toggle, fills the amount field. OK and Save-and-New both call fb and then
 * reject entries dated before the closed-operations time. OK responds so the caller can read
 * GetCashBookEntry and IsCashOrderPrinted. Save-and-New commits here and keeps the dialog open.
 */
using System;
using System.Globalization;
using App.Localization;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Component;
using Warehouse.Data;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.Widgets;
using Window = Gtk.Window;

namespace CashBookExtensions
{
	internal partial class EditCashBookEntryDialog : DialogBase
	{
		/// <summary>
		/// Null until a location is picked in btnLocation_Clicked, which is the only caller of
		/// UpdateAmountBaseVisibility and assigns this first.
		/// </summary>
		protected Location location;
		protected readonly CashBookEntry cashBookEntry;
		protected readonly ChooseMoneyPanel chooseMoneyPanel;
		public bool IsSaveAndNew { get; set; }

		/// <summary>
		/// The title is set after the chained constructor finishes, so it replaces any title set
		/// while that constructor runs.
		/// </summary>
		public EditCashBookEntryDialog() : this(new CashBookEntry
		{
			UserId = BusinessDomain.AppConfiguration.LastLoggedUID
		}) =>
			dlgEditNewCashBookEntry.Title = Translator.GetString(
				StringTable.GetString24());

		public EditCashBookEntryDialog(CashBookEntry entry)
		{
			// Created hidden; tbtnMoney_Toggled makes it visible, and OnMoneyPanelChanged copies
			// its total into the amount field.
			chooseMoneyPanel = new ChooseMoneyPanel {Visible = false};
			cashBookEntry = entry;
			Initialize();
		}


		public CashBookEntry GetCashBookEntry() => cashBookEntry;

		public bool IsCashOrderPrinted() => chkPrintCashOrder.Active;

		/// <summary>
		/// Only the row text is lowercased and the key is used as given; IgnoreNonSpace ignores
		/// accents, so text "Café" matches key "cafe" at index 0. A row whose column 0 is not a
		/// string never matches.
		/// </summary>
		private bool MatchCompletion(EntryCompletion completion, string key, TreeIter iter)
		{
			var text = completion.Model.GetValue(iter, 0) as string;

			return text != null && CultureInfo.InvariantCulture.CompareInfo.IndexOf(
				text.ToLowerInvariant(), key,
				CompareOptions.IgnoreNonSpace) > -1;
		}

		protected override void InitializeFormStrings()
		{
			btnOK.SetChildLabelText(Translator.GetString(Translator.GetString(StringTable.GetString35())));
			btnCancel.SetChildLabelText(Translator.GetString(
				Translator.GetString(StringTable.GetString36())));
			dlgEditNewCashBookEntry.Title = Translator.GetString(Translator.GetString(StringTable.GetString37()));

			lblDate.SetText(Translator.GetString(StringTable.GetString38()));
			lblDescription.SetText(Translator.GetString(StringTable.GetString39()));
			lblLocation.SetText(Translator.GetString(StringTable.GetString40()));
			lblType.SetText(Translator.GetString(StringTable.GetString41()));

			lblAmount.SetText(Translator.GetString(StringTable.GetString42()));

			// Builds the label from a translated prefix, fixed separators and the default currency
			// name.
			lblAmountBase.SetText(
				Translator.GetString(StringTable.GetString43()) + StringTable.GetString44() + Currency.Default.Name + StringTable.GetString45());
			chkPrintCashOrder.Label = Translator.GetString(StringTable.GetString46());
		}

		/// <summary>
		/// ConnectBefore lets this run ahead of the entry's own handling; NPress 2 means a
		/// double-click.
		/// </summary>
		[GLib.ConnectBefore]
		protected void OnDateEntryButtonPress(object sender, ButtonPressEventArgs args)
		{
			if (args.Event.NPress == 2)
				btnDate_Clicked(txtDate, EventArgs.Empty);
		}

		[GLib.ConnectBefore]
		protected void OnDateEntryKeyPress(object sender, KeyPressEventArgs args)
		{
			if (KeyShortcuts.Equal(args.Event, KeyShortcuts.ChooseKey))
				btnDate_Clicked(txtDate, EventArgs.Empty);
		}

		[GLib.ConnectBefore]
		protected void OnLocationButtonPress(object sender, ButtonPressEventArgs args)
		{
			if (args.Event.NPress == 2)
				btnLocation_Clicked(txtLocation, EventArgs.Empty);
		}

		[GLib.ConnectBefore]
		protected void OnLocationKeyPress(object sender, KeyPressEventArgs args)
		{
			if (KeyShortcuts.Equal(args.Event, KeyShortcuts.ChooseKey))
				btnLocation_Clicked(txtLocation, EventArgs.Empty);
		}

		[UsedImplicitly]
		protected void btnDate_Clicked(object o, EventArgs args)
		{
			using var dialog = new ChooseDate();
			// A MinValue result is treated as no usable date, so the picker keeps its own default
			// selection.
			var date = BusinessDomain.GetDateValue(txtDate.Text);
			if (date != DateTime.MinValue)
				dialog.Selection = date;
			if (dialog.Run() == (int)ResponseType.Ok)
				txtDate.Text = BusinessDomain.GetFormattedDate(dialog.Selection);
		}

		[UsedImplicitly]
		public void btnLocation_Clicked(object o, EventArgs args)
		{
			// The picker opens with the entry's current location selected. On cancel or an empty
			// selection the location stays unchanged and focus returns to the field.
			using var dialog = new ChooseEditLocation(true, cashBookEntry.LocationId);
			if (dialog.Run() == (int)ResponseType.Ok &&
			    dialog.SelectedItems.Length > 0)
			{
				location = dialog.SelectedItems[0];
				txtLocation.Text = location.Name;
				UpdateAmountBaseVisibility();
			}
			else
				txtLocation.GrabFocus();
		}

		/// <summary>
		/// Both fields are hidden first and shown again only for a location whose currency differs
		/// from the default currency.
		/// </summary>
		private void UpdateAmountBaseVisibility()
		{
			txtAmountBase.Visible = false;
			lblAmountBase.Visible = false;
			if (location.CurrencyId != Currency.Default.Id)
			{
				lblAmountBase.Visible = true;
				txtAmountBase.Visible = true;
			}
		}

		/// <summary>
		/// Printing a cash order is disabled only for the Transferring type.
		/// </summary>
		[UsedImplicitly]
		protected void cboTypes_Changed(object o, EventArgs args) =>
			chkPrintCashOrder.Sensitive = (TurnoverType)cboTypes.GetSelectedValue() !=
				TurnoverType.Transferring;

		[UsedImplicitly]
		protected void tbtnMoney_Toggled(object o, EventArgs args)
		{
			chooseMoneyPanel.Visible = ((ToggleButton)o).Active;

			// Shrinking to 10x10 makes the dialog fall back to its smallest size once the panel is
			// hidden.
			if (!chooseMoneyPanel.Visible)
				dlgEditNewCashBookEntry.Resize(10, 10);

			BusinessDomain.AppConfiguration.LastChooseMoneyVisible = tbtnMoney.Active;
		}

		[UsedImplicitly]
		protected void btnOK_Clicked(object o, EventArgs args)
		{
			// fb runs before the date check and the response.
			fb();

			if (!IsOutsideClosedOperations())
				return;

			dlgEditNewCashBookEntry.Respond(ResponseType.Ok);
		}

		// An entry already saved is also judged by its stored date, so an entry in closed
		// operations cannot be changed; every entry is judged by its edited date.
		private bool IsOutsideClosedOperations()
		{
			var closedTime = BusinessDomain.GetCloseOperationsDatetime();

			// A positive Number means the entry is already stored, so its saved copy is loaded and
			// checked.
			if (cashBookEntry.Number > 0)
			{
				var savedEntry = CashBookEntry.GetCashBookEntryById(cashBookEntry.Number);
				if ((BusinessDomain.AppConfiguration.Mode24Hours
					        ? savedEntry.TimeStamp
					        : savedEntry.Date)
				    .CompareTo(closedTime) < 0)
				{
					MessageError.ShowDialog(string.Format(
						Translator.GetString(
							StringTable.GetString47()),
						BusinessDomain.GetFormattedDateTime(
							closedTime)));

					return false;
				}
			}

			// With Mode24Hours the full timestamp is compared; otherwise only the date is. For
			// example, an edited date one day before closedTime is rejected.
			var entryDate = BusinessDomain.AppConfiguration.Mode24Hours
				? cashBookEntry.TimeStamp
				: cashBookEntry.Date;

			if (entryDate.CompareTo(closedTime) < 0)
			{
				MessageError.ShowDialog(string.Format(
					Translator.GetString(
						StringTable.GetString48()),
					BusinessDomain.GetFormattedDateTime(
						closedTime)));

				return false;
			}

			return true;
		}

		[UsedImplicitly]
		protected void btnCancel_Clicked(object o, EventArgs args) =>
			dlgEditNewCashBookEntry.Respond(ResponseType.Cancel);

		[UsedImplicitly]
		private void btnSaveAndNew_Clicked(object o, EventArgs args)
		{
			fb();
			if (!IsOutsideClosedOperations())
				return;

			// Setting Number to -1 after the commit means the next save skips the stored-entry
			// check above. IsSaveAndNew tells the caller a save already happened.
			cashBookEntry.CommitChanges();
			cashBookEntry.Number = -1;
			Message.ShowDialog(Translator.GetString(
					StringTable.GetString50()), StringTable.GetString51(),
				Translator.GetString(
					StringTable.GetString52()), StringTable.GetString51());

			IsSaveAndNew = true;
		}

		protected void OnMoneyPanelChanged(object sender, EventArgs args)
		{
			txtAmount.Text = Currency.ToEditString(chooseMoneyPanel.GetTotal());
		}

		[GLib.ConnectBefore]
		private void OnHoursKeyPress(object sender, KeyPressEventArgs args)
		{
			// RetVal true stops default handling: Shift+Tab and Up are swallowed, and Tab, Enter
			// and keypad Right move focus to the minutes field.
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

		[GLib.ConnectBefore]
		private void OnMinutesKeyPress(object sender, KeyPressEventArgs args)
		{
			// Only Shift+Tab and Up are swallowed here, so Tab and Enter keep their default
			// behaviour.
			switch (args.Event.Key)
			{
				case Gdk.Key.ISO_Left_Tab:
				case Gdk.Key.Up:
				case Gdk.Key.KP_Up:
					args.RetVal = true;
					break;
			}
		}
	}
}
