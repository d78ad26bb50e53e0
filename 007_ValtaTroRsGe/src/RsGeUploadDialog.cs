/*
 * Collects the details of an RS.GE waybill for one sale or transfer and queues it for sending.
 * ShowFor is the entry point. It waits until no transaction is open, checks that RS.GE is
 * configured and loads the operation. If a waybill is already sent or in transit, it asks before
 * replacing it. It then fills the dialog from saved details or from defaults. On OK, Accept
 * validates the fields and writes them into the same details object, which ShowFor then passes to
 * Submit. Submit saves the details, remembers the vehicle and requests a send or a reactivation.
 * RsGeLauncher.RunNow then starts the worker.
 */
using System;
using System.Globalization;
using System.Linq;
using Warehouse.Business;
using Warehouse.Business.Operations;
using Warehouse.Business.RsGe;
using Warehouse.Component;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace ValtaTro.RsGe
{
	/// <summary>
	/// The "enter the waybill's details" dialog – every field starts from the saved or the default
	/// values, and all of them can be changed.
	/// </summary>
	public class RsGeUploadDialog : DialogBase
	{
		/// <summary>
		/// The initial date is formatted with this pattern, and Accept tries it first when parsing,
		/// so an unchanged date always parses back.
		/// </summary>
		private const string DateFormat = "dd.MM.yyyy HH:mm";
		/// <summary>
		/// A waybill of this type skips the vehicle and driver check in Accept. The same value is
		/// the fallback when no waybill type is selected or the selected id does not parse.
		/// </summary>
		private const int WithoutTransportation = 3;

		private readonly OperationType operationType;
		private readonly Operation operation;
		/// <summary>
		/// Filled before the dialog opens and overwritten only by a successful Accept, so after a
		/// cancel it still holds its loaded values.
		/// </summary>
		private readonly RsGeWaybillDetails details;

		private Gtk.Dialog dlg;
		private Gtk.Entry txtFromName, txtFromTin, txtFromAddress;
		private Gtk.Entry txtToName, txtToTin, txtToAddress;
		private Gtk.Entry txtDriverName, txtDate, txtNote;
		private Gtk.ComboBox cbeCar, cbeDriverTin;
		private Gtk.ComboBoxText cmbTransport, cmbType, cmbStatus;
		private Gtk.Label lblError;
		private Gtk.Button btnOk;

		public override Gtk.Dialog DialogControl => dlg;

		public RsGeWaybillDetails Details => details;

		private RsGeUploadDialog(OperationType operationType, Operation operation, RsGeWaybillDetails details)
		{
			this.operationType = operationType;
			this.operation = operation;
			this.details = details;
			Initialize();
		}

		/// <summary>
		/// Opens the dialog for the sale or transfer and, when the user confirms, queues the waybill for RS.GE
		/// and starts the background worker.
		/// </summary>
		public static bool ShowFor(OperationType operationType, long acct)
		{
			// Inside an open transaction the call is rescheduled to run again once the transaction
			// ends. This call returns false even though the dialog may still appear later.
			if (TransactionContext.Current != null)
			{
				RsGeLauncher.WhenNoTransaction(() => ShowFor(operationType, acct));
				return false;
			}

			try
			{
				if (!RsGeActions.CheckConfigured())
					return false;

				// Any type other than Transfer is loaded as a sale. An id that finds nothing ends
				// with false.
				Operation operation = operationType == OperationType.Transfer
					? (Operation)Transfer.GetById(acct)
					: Sale<SaleDetail>.GetById(acct);
				if (operation == null)
					return false;

				RsGeConfig config = RsGeConfig.Current;
				RsGeWaybill existing = RsGeWaybill.Get(operationType, acct);
				// The question is asked only when no action is already pending on the waybill. If
				// an action is pending, the dialog opens without asking, and answering anything
				// but Yes cancels.
				if (existing != null && (existing.State == RsGeState.Sent || existing.State == RsGeState.OnTransit))
				{
					if (existing.Action == RsGeAction.None &&
						Message.ShowDialog(RsGeActions.Title, null,
						                   string.Format(Translator.GetString("{0} already has the RS.GE waybill {1}. Cancel it and send a new one?"),
						                                 WaybillBuilder.DocumentName(operationType, acct), existing.WaybillNumber),
						                   "Question.png", MessageButtons.YesNo) != Gtk.ResponseType.Yes)
						return false;
				}

				// Details saved from an earlier upload win over the defaults built from the
				// operation and the configuration.
				RsGeWaybillDetails details = RsGeWaybillDetails.Load(operationType, acct) ??
				                             WaybillBuilder.Defaults(operation, operationType, config);

				using (RsGeUploadDialog dlg = new RsGeUploadDialog(operationType, operation, details))
				{
					// Only Accept responds with Ok. Cancel and closing the window both end here
					// with false.
					if (dlg.Run() != Gtk.ResponseType.Ok)
						return false;

					Submit(operationType, acct, operation, details);
					RsGeLauncher.RunNow();
					return true;
				}
			}
			catch (Exception ex)
			{
				// Any failure, including one in Submit, is logged as critical and shown to the
				// user, and nothing is launched.
				ErrorHandling.LogException(ex, ErrorSeverity.Critical);
				MessageError.ShowDialog(ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Saves the filled-in data in the book of waybills and marks the waybill for sending (or for
		/// reactivating it, when it already has one that is active, sent or on transit).
		/// </summary>
		public static void Submit(OperationType operationType, long acct, Operation operation, RsGeWaybillDetails details)
		{
			RsGeConfig config = RsGeConfig.Current;

			// The order is: save details, store the vehicle in the configuration, commit, and only
			// then request the action, so the worker finds the data already saved.
			details.Save(operationType, acct);
			config.RememberVehicle(details.CarNumber, details.DriverTin, details.DriverName);
			config.CommitChanges();

			RsGeWaybill waybill = RsGeWaybill.Get(operationType, acct);
			// An Active waybill counts here as well, unlike the check in ShowFor. A waybill with
			// no record, or in any other state, is sent anew.
			bool hasWaybill = waybill != null &&
			                  (waybill.State == RsGeState.Active || waybill.State == RsGeState.Sent ||
			                   waybill.State == RsGeState.OnTransit);

			// A transfer is filed under the location it leaves from, and a sale under its own
			// location.
			long locationId = operation is Transfer transfer ? transfer.SourceLocationId : operation.LocationId;

			RsGeWaybill.Request(operationType, acct, locationId,
			                    hasWaybill ? RsGeAction.Reactivate : RsGeAction.Send);
		}

		protected override void InitializeForm()
		{
			RsGeConfig config = RsGeConfig.Current;

			dlg = new Gtk.Dialog {
				Modal = true,
				TransientFor = PresentationDomain.MainForm?.Window,
				Title = Translator.GetString("Upload waybill to RS.GE") + " · " +
				        WaybillBuilder.DocumentName(operationType, operation.Id),
				DefaultWidth = 860
			};

			// The grid has four columns: caption, field, caption, field. Separators, wide fields,
			// the error label and the buttons span all four.
			Gtk.Grid grid = new Gtk.Grid { RowSpacing = 6, ColumnSpacing = 10, MarginTop = 14, MarginBottom = 10, MarginStart = 14, MarginEnd = 14 };
			int row = 0;

			// The distribution company
			txtFromName = NewEntry(details.FromName);
			txtFromTin = NewEntry(details.FromTin);
			AddPair(grid, row++, Translator.GetString("From company:"), txtFromName, Translator.GetString("UIC:"), txtFromTin);

			txtFromAddress = NewEntry(details.FromAddress);
			AddWide(grid, row++, Translator.GetString("From address:"), txtFromAddress);

			grid.Attach(new Gtk.Separator(Gtk.Orientation.Horizontal), 0, row++, 4, 1);

			// The receiver
			txtToName = NewEntry(details.ToName);
			txtToTin = NewEntry(details.ToTin);
			// The lookup button next to the receiver's tax number writes the name RS.GE returns
			// into the company name entry.
			AddPair(grid, row++, Translator.GetString("To company:"), txtToName,
			        Translator.GetString("UIC:"), WithLookup(txtToTin, name => txtToName.Text = name));

			txtToAddress = NewEntry(details.ToAddress);
			AddWide(grid, row++, Translator.GetString("To address:"), txtToAddress);

			grid.Attach(new Gtk.Separator(Gtk.Orientation.Horizontal), 0, row++, 4, 1);

			// Transportation
			var recent = config.GetRecentVehicles();

			cmbTransport = new Gtk.ComboBoxText { Name = "cmbRsGeTransportType" };
			// The blank first item with id "0" is what SelectId falls back to, and it parses back
			// to 0 in Accept.
			cmbTransport.Append("0", String.Empty);
			foreach (var item in config.GetTransportTypes())
				cmbTransport.Append(item.Key.ToString(), item.Value);
			SelectId(cmbTransport, details.TransportTypeId);

			// In each recent vehicle, Item1 is the car number, Item2 the driver's tax number and
			// Item3 the driver's name.
			cbeCar = HistoryCombo(recent.Select(v => v.Item1), details.CarNumber);

			AddPair(grid, row++, Translator.GetString("Transport type:"), cmbTransport,
			        Translator.GetString("Vehicle ID:"), cbeCar);

			txtDriverName = NewEntry(details.DriverName);
			cbeDriverTin = HistoryCombo(recent.Select(v => v.Item2), details.DriverTin);
			// When the typed or picked driver tax number matches a remembered non-empty one, its
			// stored name fills the driver name. A match without a name leaves the entry
			// unchanged.
			cbeDriverTin.Changed += (o, e) =>
			                        	{
			                        		var sel = recent.FirstOrDefault(v => v.Item2.Length > 0 &&
			                        		                                     v.Item2 == cbeDriverTin.Entry.Text.Trim());
			                        		if (!String.IsNullOrEmpty(sel.Item3))
			                        			txtDriverName.Text = sel.Item3;
			                        	};

			AddPair(grid, row++, Translator.GetString("Driver name:"), txtDriverName,
			        Translator.GetString("Driver ID:"), WithLookup(cbeDriverTin.Entry, name => txtDriverName.Text = name, cbeDriverTin));

			// A waybill without a saved transport date starts at the current time.
			txtDate = NewEntry((details.TransportDate ?? DateTime.Now)
			                   .ToString(DateFormat, CultureInfo.InvariantCulture));
			txtDate.PlaceholderText = DateFormat.ToLowerInvariant();
			Gtk.Label numberLabel = new Gtk.Label(Operation.GetFormattedOperationNumber(operation.Id)) { Xalign = 0, Selectable = true };
			numberLabel.AddCssClass("heading");
			AddPair(grid, row++, Translator.GetString("Transport date:"), txtDate,
			        Translator.GetString("Number:"), numberLabel);

			grid.Attach(new Gtk.Separator(Gtk.Orientation.Horizontal), 0, row++, 4, 1);

			// The waybill
			cmbType = new Gtk.ComboBoxText { Name = "cmbRsGeWaybillType" };
			foreach (var item in config.GetWaybillTypes())
				cmbType.Append(item.Key.ToString(), item.Value);
			SelectId(cmbType, details.WaybillType);

			cmbStatus = new Gtk.ComboBoxText { Name = "cmbRsGeStatus" };
			cmbStatus.Append("1", Translator.GetString("Active"));
			cmbStatus.Append("0", Translator.GetString("Saved"));
			// Accept treats any id other than "0" as Active.
			cmbStatus.ActiveId = details.Activate ? "1" : "0";
			cmbStatus.TooltipText = Translator.GetString("Saved: the waybill stays as a draft on RS.GE until it is activated from the list of waybills");

			AddPair(grid, row++, Translator.GetString("Waybill type:"), cmbType,
			        Translator.GetString("Status:"), cmbStatus);

			txtNote = NewEntry(details.Note);
			AddWide(grid, row++, Translator.GetString("Note:"), txtNote);

			// Validation errors
			lblError = new Gtk.Label { Xalign = 0, Wrap = true, Visible = false };
			lblError.AddCssClass("error");
			grid.Attach(lblError, 0, row++, 4, 1);

			Gtk.Box buttons = new Gtk.Box(Gtk.Orientation.Horizontal, 6) { Halign = Gtk.Align.End, MarginTop = 6 };
			btnOk = new Gtk.Button { Label = Translator.GetString("OK"), WidthRequest = 110, Name = "btnRsGeUploadOK" };
			// OK does not close the dialog directly. Accept closes it only when every check
			// passes, so invalid input keeps the dialog open with the error shown.
			btnOk.Clicked += (o, e) => Accept();
			buttons.Append(btnOk);
			Gtk.Button btnCancel = new Gtk.Button { Label = Translator.GetString("Cancel"), WidthRequest = 110, Name = "btnRsGeUploadCancel" };
			btnCancel.Clicked += (o, e) => dlg.Respond(Gtk.ResponseType.Cancel);
			buttons.Append(btnCancel);
			grid.Attach(buttons, 0, row, 4, 1);

			dlg.ContentArea.Append(grid);

			base.InitializeForm();
		}

		protected override void InitializeFormStrings()
		{
		}

		private void Accept()
		{
			// the receiver's tax number – without that the sale can't be declared to the tax service
			string toTin = txtToTin.Text.Trim();
			// The wording depends on the operation: for a transfer, the receiver is the company
			// itself, so the user is sent to the company's data.
			if (!WaybillBuilder.IsValidTin(toTin))
			{
				ShowError(operationType == OperationType.Transfer
					? Translator.GetString("The UIC of the company is not a valid Georgian tax number (9 or 11 digits); check it in the company's data.")
					: Translator.GetString("The receiver needs a valid Georgian tax number (9 or 11 digits). Without it the sale cannot be declared to RS.GE."));
				txtToTin.GrabFocus();
				return;
			}

			// the transport date
			DateTime transportDate;
			// The fixed invariant pattern is tried first. Culture-dependent parsing is only a
			// fallback for other spellings of the date.
			if (!DateTime.TryParseExact(txtDate.Text.Trim(), DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out transportDate) &&
			    !DateTime.TryParse(txtDate.Text.Trim(), out transportDate))
			{
				ShowError(String.Format(Translator.GetString("The transport date is not valid; write it as {0}."), DateFormat.ToLowerInvariant()));
				txtDate.GrabFocus();
				return;
			}

			// the waybill type and the vehicle – a waybill with transportation needs the ID of the
			// vehicle and of the driver, otherwise RS.GE rejects it
			int waybillType = Int32.TryParse(cmbType.ActiveId, out int tmp) ? tmp : WithoutTransportation;
			string car = cbeCar.Entry.Text.Trim();
			string driverTin = cbeDriverTin.Entry.Text.Trim();
			// The focus goes to the car when it is empty, otherwise to the driver's tax number.
			if (waybillType != WithoutTransportation &&
			    (car.Length == 0 || driverTin.Length == 0))
			{
				ShowError(Translator.GetString("A waybill with transportation needs the vehicle and the driver's ID."));
				(car.Length == 0 ? cbeCar : cbeDriverTin).GrabFocus();
				return;
			}

			// everything is in order
			details.FromName = txtFromName.Text.Trim();
			details.FromTin = txtFromTin.Text.Trim();
			details.FromAddress = txtFromAddress.Text.Trim();
			details.ToName = txtToName.Text.Trim();
			details.ToTin = toTin;
			details.ToAddress = txtToAddress.Text.Trim();
			// An unparsable transport id becomes 0, the blank item.
			details.TransportTypeId = Int32.TryParse(cmbTransport.ActiveId, out tmp) ? tmp : 0;
			details.CarNumber = car;
			details.DriverTin = driverTin;
			details.DriverName = txtDriverName.Text.Trim();
			details.TransportDate = transportDate;
			details.WaybillType = waybillType;
			details.Activate = cmbStatus.ActiveId != "0";
			details.Note = txtNote.Text.Trim();

			dlg.Respond(Gtk.ResponseType.Ok);
		}

		private void ShowError(string text)
		{
			GtkExtensions.SetText(lblError, text);
			lblError.Visible = true;
		}

		/// <summary>
		/// Puts, next to the tax number entry, a button that asks RS.GE for the name of the company or the
		/// driver with that tax number.
		/// </summary>
		private Gtk.Widget WithLookup(Gtk.Entry tinEntry, Action<string> setName, Gtk.Widget field = null)
		{
			// The field shown in the box may differ from the entry the tax number is read from, as
			// with the driver combo.
			Gtk.Box box = new Gtk.Box(Gtk.Orientation.Horizontal, 4);
			Gtk.Widget target = field ?? (Gtk.Widget)tinEntry;
			target.Hexpand = true;
			box.Append(target);

			Gtk.Button search = new Gtk.Button { Child = FormHelper.LoadImage("Search.png", 16, 16),
				TooltipText = Translator.GetString("Look up the name on RS.GE") };
			search.Clicked += (o, e) =>
			                  {
			                  	string tin = tinEntry.Text.Trim();
			                  	// An empty tax number sends no request.
			                  	if (tin.Length == 0)
			                  		return;

			                  	// The button stays disabled until the answer arrives, so only one
			                  	// lookup per button runs at a time.
			                  	search.Sensitive = false;
			                  	RsGeClient client = RsGeConfig.Current.CreateClient();
			                  	// The request runs off the UI thread. Widgets are touched only
			                  	// inside PresentationDomain.Invoke.
			                  	System.Threading.Tasks.Task.Run(async () =>
			                  	                                {
			                  	                                	string name = null;
			                  	                                	string error = null;
			                  	                                	try
			                  	                                	{
			                  	                                		name = await client.GetNameFromTinAsync(tin);
			                  	                                	}
			                  	                                	catch (Exception ex)
			                  	                                	{
			                  	                                		error = ex.Message;
			                  	                                	}

			                  	                                	PresentationDomain.Invoke(() =>
			                  	                                	                          {
			                  	                                	                          	search.Sensitive = true;
			                  	                                	                          	// A blank name with no exception shows the "unknown
			                  	                                	                          	// tax number" message. A failed request shows the
			                  	                                	                          	// exception's message.
			                  	                                	                          	if (!String.IsNullOrWhiteSpace(name))
			                  	                                	                          	{
			                  	                                	                          		setName(name);
			                  	                                	                          		lblError.Visible = false;
			                  	                                	                          	}
			                  	                                	                          	else
			                  	                                	                          		ShowError(error ?? String.Format(Translator.GetString("RS.GE does not know the tax number {0}."), tin));
			                  	                                	                          });
			                  	                                });
			                  };
			box.Append(search);
			return box;
		}

		/// <summary>
		/// Entry with the recent values of the shop's vehicles.
		/// </summary>
		private static Gtk.ComboBox HistoryCombo(System.Collections.Generic.IEnumerable<string> values, string current)
		{
			var combo = Gtk.ComboBox.NewWithEntry();
			// Blank values and repeats are dropped, and the first occurrence keeps its place in
			// the list.
			combo.Load(values.Where(v => !String.IsNullOrWhiteSpace(v)).Distinct().ToArray());
			combo.Entry.Text = current ?? String.Empty;
			combo.Hexpand = true;
			return combo;
		}

		private static void SelectId(Gtk.ComboBoxText combo, int id)
		{
			// An id that matches no item leaves nothing selected, so the first item is chosen
			// instead. For the transport list that is the blank item; for the waybill types it is
			// the first type listed.
			combo.ActiveId = id.ToString();
			if (combo.Active < 0)
				combo.Active = 0;
		}

		private static Gtk.Entry NewEntry(string text)
		{
			// A null value shows as an empty entry.
			return new Gtk.Entry { Text = text ?? String.Empty, Hexpand = true };
		}

		/// <summary>
		/// Puts a row with two captioned fields.
		/// </summary>
		private static void AddPair(Gtk.Grid grid, int row, string caption1, Gtk.Widget field1, string caption2, Gtk.Widget field2)
		{
			grid.Attach(new Gtk.Label(caption1) { Xalign = 0 }, 0, row, 1, 1);
			field1.Hexpand = true;
			grid.Attach(field1, 1, row, 1, 1);
			// The left margin sets the second caption apart from the first field.
			grid.Attach(new Gtk.Label(caption2) { Xalign = 0, MarginStart = 8 }, 2, row, 1, 1);
			field2.Hexpand = true;
			grid.Attach(field2, 3, row, 1, 1);
		}

		/// <summary>
		/// Puts a row with a caption and a field that spans the remaining three columns.
		/// </summary>
		private static void AddWide(Gtk.Grid grid, int row, string caption, Gtk.Widget field)
		{
			grid.Attach(new Gtk.Label(caption) { Xalign = 0 }, 0, row, 1, 1);
			// The field takes columns 1 to 3, so it lines up with both field columns of the pair
			// rows.
			grid.Attach(field, 1, row, 3, 1);
		}
	}
}
