/*
 * Fetches supplier waybills for the last few days from RS.GE off the UI thread, lists them newest
 * first and marks the ones already turned into purchases. Load runs the web call in a task and
 * hands the result to Show through PresentationDomain.Invoke. The waybills list and the list rows
 * share one order, which Selected relies on. ImportSelected fetches the chosen waybill in full,
 * then OpenPurchase builds the purchase, closes the dialog with Ok and leaves AfterClose to open
 * the page once the modal is gone. Saving that page records the link and starts a queue run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Business.RsGe;
using Warehouse.Data;
using Warehouse.Component;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace ValtaTro.RsGe
{
	// RS.GE incoming waybills - goods purchased from suppliers - and conversion of the selected one
	// into a purchase invoice that opens in the standard purchase form, ready for the date, payment
	// method and item corrections.
	public class RsGeImportDialog : DialogBase
	{
		public override Gtk.Dialog DialogControl
		{
			get { return dlg; }
		}

		Gtk.Dialog dlg;
		Gtk.ListBox list;
		Gtk.SpinButton spbDays;
		Gtk.ComboBoxText cmbLocation;
		Gtk.Label lblStatus;
		Gtk.Button btnImport;
		Gtk.Button btnRefresh;

		// What the form should do once it has been closed - creating a purchase while this dialog is
		// still in the way opens it behind the modal.
		public Action AfterClose { get; private set; }

		// All waybills found for the period, so a row can be converted back to its record.
		readonly List<RsGeIncomingWaybill> waybills = new List<RsGeIncomingWaybill>();
		/// <summary>
		/// Maps a waybill id to the id of the purchase it became, as CreateRow uses it. Show
		/// replaces it on each load; if reading fails, the previous map stays.
		/// </summary>
		Dictionary<long, long> imported = new Dictionary<long, long>();

		public RsGeImportDialog()
		{
			Initialize();
		}

		protected override void InitializeForm()
		{
			dlg = new Gtk.Dialog {
				Modal = true,
				TransientFor = PresentationDomain.MainForm?.Window,
				Title = Translator.GetString("Purchase from RS.GE waybill"),
				DefaultWidth = 860,
				DefaultHeight = 540
			};

			var box = new Gtk.Box(Gtk.Orientation.Vertical, 8);
			box.MarginTop = 12;
			box.MarginBottom = 12;
			box.MarginStart = 12;
			box.MarginEnd = 12;
			box.Vexpand = true;

			var filters = new Gtk.Box(Gtk.Orientation.Horizontal, 8);
			filters.Append(new Gtk.Label(Translator.GetString("Last days:")));
			// Allows 1 to 31 days, starting at 7; Load turns the value into the date window.
			spbDays = new Gtk.SpinButton(1, 31, 1) { Value = 7, Name = "spbRsGeImportDays" };
			filters.Append(spbDays);

			btnRefresh = new Gtk.Button {
				Label = Translator.GetString("Search"),
				Name = "btnRsGeImportSearch"
			};
			btnRefresh.Clicked += (o, e) => Load();
			filters.Append(btnRefresh);

			var filler = new Gtk.Box(Gtk.Orientation.Horizontal, 0);
			filler.Hexpand = true;
			filters.Append(filler);

			filters.Append(new Gtk.Label(Translator.GetString("Location:")));
			cmbLocation = new Gtk.ComboBoxText { Name = "cmbRsGeImportLocation" };
			foreach (Location location in Location.GetAll())
				cmbLocation.Append(location.Id.ToString(), location.Name);
			cmbLocation.Active = 0;
			filters.Append(cmbLocation);
			box.Append(filters);

			lblStatus = new Gtk.Label { Xalign = 0f, Wrap = true };
			lblStatus.AddCssClass("axis-muted");
			box.Append(lblStatus);

			list = new Gtk.ListBox { SelectionMode = Gtk.SelectionMode.Single };
			// Selecting a row re-evaluates whether import is allowed.
			list.RowSelected += (o, e) => UpdateButtons();

			var scrolled = new Gtk.ScrolledWindow { Child = list, Vexpand = true, HasFrame = true,
				HscrollbarPolicy = Gtk.PolicyType.Never };
			box.Append(scrolled);

			var buttons = new Gtk.Box(Gtk.Orientation.Horizontal, 6) { Halign = Gtk.Align.End };

			btnImport = new Gtk.Button {
				Label = Translator.GetString("Import as purchase"),
				Name = "btnRsGeImport"
			};
			btnImport.Clicked += (o, e) => ImportSelected();
			buttons.Append(btnImport);

			var btnClose = new Gtk.Button { Label = Translator.GetString("Close") };
			btnClose.Clicked += (o, e) => dlg.Respond(Gtk.ResponseType.Close);
			buttons.Append(btnClose);
			box.Append(buttons);

			dlg.ContentArea.Append(box);

			base.InitializeForm();
			// Nothing is selected yet, so this disables import until results arrive.
			UpdateButtons();
			Load();
		}
		protected override void InitializeFormStrings()
		{
		}

		RsGeIncomingWaybill Selected
		{
			get
			{
				// A row's index is also its position in waybills, because Show appends rows in
				// list order. No selection gives -1 and so null.
				int index = list.SelectedRow?.Index ?? -1;
				return index < 0 || index >= waybills.Count ? null : waybills[index];
			}
		}

		// After the web request the found waybills are shown by the UI thread.
		void Load()
		{
			// Both buttons stay off while the request runs; Show re-enables Refresh, and
			// UpdateButtons decides Import.
			btnRefresh.Sensitive = false;
			btnImport.Sensitive = false;
			lblStatus.SetText(Translator.GetString("Connecting..."));

			DateTime to = DateTime.Today.AddDays(1).AddSeconds(-1);
			// With 7 days, from is midnight six days back and to is 23:59:59 today, so the window
			// covers seven whole days including today.
			DateTime from = DateTime.Today.AddDays(1 - (int)spbDays.ValueAsInt);

			// The client is created on the UI thread, before the work moves to the task.
			RsGeClient client = RsGeConfig.Current.CreateClient();
			Task.Run(async () => {
				List<RsGeIncomingWaybill> found = null;
				string error = null;
				try {
					found = await client.GetBuyerWaybillsAsync(from, to);
				} catch (Exception ex) {
					// RsGeException messages are only shown; any other exception is also logged.
					// Either way its message goes to the status label.
					if (!(ex is RsGeException))
						ErrorHandling.LogException(ex);
					error = ex.Message;
				}
				// Show touches widgets, so it runs on the UI thread; on failure found stays null.
				PresentationDomain.Invoke(() => Show(found, error));
			});
		}

		void Show(List<RsGeIncomingWaybill> found, string error)
		{
			btnRefresh.Sensitive = true;

			waybills.Clear();
			Gtk.ListBoxRow row;
			// Rows are removed from index 0 until none remain, so the list empties together with
			// waybills.
			while ((row = list.GetRowAtIndex(0)) != null)
				list.Remove(row);

			// Returning here keeps the null found from reaching AddRange.
			if (error != null) {
				lblStatus.SetText(error);
				UpdateButtons();
				return;
			}

			try {
				imported = RsGeWaybill.GetImported();
			} catch (Exception ex) {
				ErrorHandling.LogException(ex);
			}

			// Waybills without a date sort as DateTime.MinValue, so they come last.
			waybills.AddRange(found.OrderByDescending(w => w.Date ?? DateTime.MinValue));
			foreach (RsGeIncomingWaybill waybill in waybills)
				list.Append(CreateRow(waybill));

			// Selects the newest waybill not yet imported; RowSelected then enables Import.
			int pending = waybills.FindIndex(w => !imported.ContainsKey(w.Id));
			if (pending >= 0)
				list.SelectRow(list.GetRowAtIndex(pending));

			lblStatus.SetText(waybills.Count == 0
				? Translator.GetString("RS.GE has no waybills from suppliers in this period.")
				: string.Format(Translator.GetString("{0} waybill(s) from suppliers."), waybills.Count));
			UpdateButtons();
		}

		Gtk.Widget CreateRow(RsGeIncomingWaybill waybill)
		{
			var grid = new Gtk.Grid { ColumnSpacing = 12 };
			grid.MarginTop = 6;
			grid.MarginBottom = 6;
			grid.MarginStart = 8;
			grid.MarginEnd = 8;

			grid.Attach(new Gtk.Label(waybill.Number) { Xalign = 0f, WidthChars = 12, Selectable = true }, 0, 0, 1, 1);
			grid.Attach(new Gtk.Label(waybill.Date.HasValue
				? BusinessDomain.GetFormattedDate(waybill.Date.Value) : string.Empty) { Xalign = 0f, WidthChars = 11 }, 1, 0, 1, 1);

			var seller = new Gtk.Label(waybill.SellerName + (string.IsNullOrEmpty(waybill.SellerTin)
				? string.Empty : " · " + waybill.SellerTin)) { Xalign = 0f, Hexpand = true };
			seller.Ellipsize = Pango.EllipsizeMode.End;
			grid.Attach(seller, 2, 0, 1, 1);

			grid.Attach(new Gtk.Label(Currency.ToString(waybill.Amount, PriceType.SalePrice)) { Xalign = 1f, WidthChars = 12 }, 3, 0, 1, 1);

			long documentId;
			// Imported waybills show the name of their purchase document in the last column;
			// others show nothing.
			var label = new Gtk.Label(imported.TryGetValue(waybill.Id, out documentId)
				? WaybillBuilder.DocumentName(OperationType.Purchase, documentId) : string.Empty) { Xalign = 0f, WidthChars = 16 };
			label.AddCssClass("axis-muted");
			grid.Attach(label, 4, 0, 1, 1);

			return grid;
		}

		void UpdateButtons()
		{
			RsGeIncomingWaybill waybill = Selected;
			// Import needs a selected waybill that is not yet imported and a chosen location.
			btnImport.Sensitive = waybill != null && !imported.ContainsKey(waybill.Id) && cmbLocation.Active >= 0;
		}

		// Reads the chosen waybill in full and turns it into an invoice.
		void ImportSelected()
		{
			RsGeIncomingWaybill waybill = Selected;
			// ActiveId holds the location id that InitializeForm stored as the entry's id string.
			if (waybill == null || !long.TryParse((string)cmbLocation.ActiveId, out long locationId))
				return;

			btnImport.Sensitive = false;
			lblStatus.SetText(Translator.GetString("Connecting..."));

			RsGeClient client = RsGeConfig.Current.CreateClient();
			Task.Run(async () => {
				RsGeIncomingWaybill detail = null;
				string error = null;
				try {
					detail = await client.GetWaybillAsync(waybill.Id);
					// The full waybill may lack fields the summary row had; the summary values
					// fill those gaps.
					detail.SellerTin = string.IsNullOrEmpty(detail.SellerTin) ? waybill.SellerTin : detail.SellerTin;
					detail.SellerName = string.IsNullOrEmpty(detail.SellerName) ? waybill.SellerName : detail.SellerName;
					detail.Number = string.IsNullOrEmpty(detail.Number) ? waybill.Number : detail.Number;
					// A missing id would break the record made after saving, so the listed id is
					// kept.
					if (detail.Id <= 0) detail.Id = waybill.Id;
					if (detail.Date == null) detail.Date = waybill.Date;
				} catch (Exception ex) {
					if (!(ex is RsGeException))
						ErrorHandling.LogException(ex);
					error = ex.Message;
				}
				// OpenPurchase creates widgets, so it runs on the UI thread; on error the dialog
				// stays open with the message.
				PresentationDomain.Invoke(() => {
					if (error != null) {
						lblStatus.SetText(error);
						UpdateButtons();
					} else
						OpenPurchase(detail, locationId);
				});
			});
		}

		// Builds the invoice and opens it in the standard purchase form.
		void OpenPurchase(RsGeIncomingWaybill waybill, long locationId)
		{
			RsGeImport.Result result;
			try {
				// If the purchase cannot be built, the dialog stays open, the message is shown and
				// the buttons are refreshed.
				result = RsGeImport.BuildPurchase(waybill, locationId);
			} catch (Exception ex) {
				if (!(ex is RsGeException))
					ErrorHandling.LogException(ex);
				lblStatus.SetText(ex.Message);
				UpdateButtons();
				return;
			}

			var page = new WbpPurchase();
			page.LoadOperation(result.Purchase);
			// The note is copied onto the page's operation after loading.
			page.Operation.Note = result.Purchase.Note;

			// Id and number are captured now, so the handler does not depend on the waybill object
			// later.
			long waybillId = waybill.Id;
			string number = waybill.Number;
			bool recorded = false;
			page.OperationSaved += (sender, args) => {
				// The recorded flag makes repeated saves of the same page record the import only
				// once. An operation with no positive id has not been stored and is skipped.
				if (recorded || args.Operation == null || args.Operation.Id <= 0)
					return;
				recorded = true;
				try {
					// The document came from RS.GE - remember which purchase it became.
					RsGeWaybill.RecordImport(args.Operation.Id,
						args.Operation.LocationId > 0 ? args.Operation.LocationId : locationId,
						waybillId, number);
					// Starts a queue run straight away instead of waiting for the timer.
					RsGeLauncher.RunNow();
				} catch (Exception ex) {
					ErrorHandling.LogException(ex);
				}
			};

			// The new page would otherwise be hidden behind this modal dialog.
			AfterClose = () => ShowPurchase(page, result);
			// Closes the dialog; whoever shows it then runs AfterClose.
			dlg.Respond(Gtk.ResponseType.Ok);
		}

		static void ShowPurchase(WbpPurchase page, RsGeImport.Result result)
		{
			PresentationDomain.MainForm.AddNewPage(page);

			// The notice appears only when a supplier or items had to be created; it lists what to
			// check before saving.
			if (result.PartnerCreated || result.ItemsCreated.Count > 0) {
				var details = new List<string>();
				if (result.PartnerCreated)
					details.Add(string.Format(Translator.GetString("Supplier: {0}"), result.Purchase.PartnerName));
				if (result.ItemsCreated.Count > 0)
					details.Add(string.Format(Translator.GetString("Items: {0}"), string.Join(", ", result.ItemsCreated)));
				Message.ShowDialog(Translator.GetString("Purchase from RS.GE waybill"), null,
					Translator.GetString("These were not in the database and have been created; check them before saving the purchase.")
					+ "\n\n" + string.Join("\n", details),
					"Info.png");
			}
		}
	}
}
