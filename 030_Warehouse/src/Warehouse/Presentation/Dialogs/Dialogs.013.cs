/*
 * Gathers small dialogs that the front office uses: a multi-select chooser of item groups and its
 * alias, a previewer and printer of receipt reports, a panel of daily fiscal printer reports, and
 * an advance payment editor built on the payment editor. The groups chooser runs in pick mode with
 * its new, edit and delete buttons hidden, and exchanges group ids through SetSelectedItems and
 * GetSelectedItems. The reports dialogs drive the device manager: receipt reports go out through
 * FinalizeOperation, and fiscal reports call the printer driver's method by its name through
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Business.Entities;
using Warehouse.Business.Reporting;
using Warehouse.Data;

// The dialogs the front office (013) opens from the core.
namespace Warehouse.Presentation.Dialogs
{
	/// <summary>Item groups to pick several of (the groups shown on a touch page): code and name.</summary>
	public class ChooseEditItemsGroupsToHide : ChooseEdit<ItemsGroup, EmptyGroup>
	{
		/// <summary>
		/// Holds the ids to select, kept after SetSelectedItems; a null input becomes an empty
		/// list.
		/// </summary>
		private List<long> toSelect = new List<long> ();

		public ChooseEditItemsGroupsToHide ()
		{
			pickMode = true;
			Initialize ();
		}

		protected override void InitializeFormStrings ()
		{
			base.InitializeFormStrings ();
			dlgChooseEdit.Title = Translator.GetString ("Item groups");
			btnNew.Visible = btnEdit.Visible = btnDelete.Visible = false;
		}

		protected override void InitializeGrid ()
		{
			AddColumn (Translator.GetString ("Code"), g => g.Code);
			AddColumn (Translator.GetString ("Name"), g => g.Name);
		}

		protected override void GetAllEntities ()
		{
			entities = ItemsGroup.GetAllFlat ();
		}

		/// <summary>Selects the groups of the ids.</summary>
		public void SetSelectedItems (IEnumerable<long> ids)
		{
			toSelect = ids?.ToList () ?? new List<long> ();
			// The grid is rebuilt first so that row numbers match entities; then each row whose id
			// is listed gets selected. E.g. ids {4, 9} select the rows holding groups 4 and 9, and
			// ids with no matching group are ignored.
			ReinitializeGrid ();
			List<int> rows = new List<int> ();
			for (int i = 0; i < entities.Count; i++)
				if (toSelect.Contains (entities [i].Id))
					rows.Add (i);
			grid.Selection.Set (rows);
			grid.ShowSelection ();
		}

		/// <summary>The ids of the groups selected.</summary>
		public List<long> GetSelectedItems ()
		{
			// Reads the grid's current selection, so ids set earlier but since deselected are left
			// out.
			return SelectedItems.Select (g => g.Id).ToList ();
		}
	}

	/// <summary>The item groups to show (the restaurant page's name for <see cref="ChooseEditItemsGroupsToHide"/>).</summary>
	public class ItemsGroupsSelectionDialog : ChooseEditItemsGroupsToHide
	{
		/// <summary>
		/// The implicit base constructor sets pick mode and initializes the dialog.
		/// </summary>
		public ItemsGroupsSelectionDialog (object parent)
		{
		}

		public void SelectItems (IEnumerable<long> ids)
		{
			SetSelectedItems (ids);
		}
	}

	/// <summary>Previews receipt reports and prints the one chosen on the receipt or order printer.</summary>
	public class ReceiptReports : DialogBase
	{
		private readonly ReceiptReport [] reports;
		private Dialog dlgReceiptReports;
		private ComboBoxText cboReport;
		private TextView txvPreview;

		public ReceiptReports (ReceiptReport [] reports)
		{
			// A null array becomes an empty one, so Length and the index checks below always work.
			this.reports = reports ?? new ReceiptReport [0];
			Initialize ();
		}

		public override Dialog DialogControl => dlgReceiptReports;

		protected override void InitializeForm ()
		{
			dlgReceiptReports = new Dialog { Title = Translator.GetString ("Reports"), DefaultWidth = 480, DefaultHeight = 560, Name = "dlgReceiptReports" };
			Box vbox = new Box (Orientation.Vertical, 6) { MarginTop = 12, MarginBottom = 12, MarginStart = 12, MarginEnd = 12 };
			cboReport = new ComboBoxText { Name = "cboReport" };
			foreach (ReceiptReport report in reports)
				cboReport.AppendText (report.Title);
			cboReport.Changed += (o, e) => Preview ();
			vbox.Append (cboReport);
			txvPreview = new TextView { Editable = false, Name = "txvPreview" };
			Warehouse.Component.CssHelper.SetFontCss (txvPreview, Pango.FontDescription.FromString (DataHelper.DefaultMonospaceFont));
			vbox.Append (new ScrolledWindow { Child = txvPreview, Vexpand = true });
			Box buttons = new Box (Orientation.Horizontal, 6) { Halign = Align.End };
			Button btnPrint = new Button { Label = Translator.GetString ("Print"), Name = "btnPrint" };
			btnPrint.Clicked += (o, e) => Print ();
			Button btnClose = new Button { Label = Translator.GetString ("Close"), Name = "btnClose" };
			btnClose.Clicked += (o, e) => dlgReceiptReports.Respond (ResponseType.Close);
			buttons.Append (btnPrint);
			buttons.Append (btnClose);
			vbox.Append (buttons);
			dlgReceiptReports.ContentArea.Append (vbox);
			// Choosing the first report fires Changed, which fills the preview; with no reports
			// the preview stays empty.
			if (reports.Length > 0)
				cboReport.Active = 0;
			base.InitializeForm ();
		}

		/// <summary>
		/// Null when nothing is chosen or when the index falls outside the array.
		/// </summary>
		private ReceiptReport Current => cboReport.Active >= 0 && cboReport.Active < reports.Length ? reports [cboReport.Active] : null;

		private void Preview ()
		{
			ReceiptReport report = Current;
			txvPreview.Buffer.Text = report == null ? string.Empty : report.Display (report.GetReportLines ());
		}

		private void Print ()
		{
			ReceiptReport report = Current;
			if (report == null)
				return;
			// Prints the same text the preview shows, built again from fresh report lines.
			BusinessDomain.DeviceManager.FinalizeOperation (new FinalizeOperationOptions { Title = report.Title, Text = report.Display (report.GetReportLines ()) });
		}
	}

	/// <summary>The fiscal printer's reports: the daily X and Z reports.</summary>
	public class FiscalReports : DialogBase
	{
		private Dialog dlgFiscalReports;

		public FiscalReports ()
		{
			Initialize ();
		}

		public override Dialog DialogControl => dlgFiscalReports;

		protected override void InitializeForm ()
		{
			dlgFiscalReports = new Dialog { Title = Translator.GetString ("Fiscal Operations"), Name = "dlgFiscalReports" };
			Box vbox = new Box (Orientation.Vertical, 6) { MarginTop = 12, MarginBottom = 12, MarginStart = 12, MarginEnd = 12 };
			// The bool chooses the report: false gives the X report and true the Z report.
			foreach ((string label, bool zReport) in new [] { (Translator.GetString ("Daily X report"), false), (Translator.GetString ("Daily Z report"), true) }) {
				Button button = new Button { Label = label };
				button.Clicked += (o, e) => {
					// The fiscal drivers' bases (CashReceiptPrinterBase<T>) are generic: the report is found by its name.
					ICashReceiptPrinterController printer = BusinessDomain.DeviceManager.CashReceiptPrinterDriver;
					DeviceCommands command = zReport ? DeviceCommands.DailyZReport : DeviceCommands.DailyXReport;
					// Nothing happens when there is no printer driver or when the driver doesn't
					// list the command.
					if (printer != null && printer.SupportedCommands.Contains (command))
						printer.GetType ().GetMethod (command.ToString ())?.Invoke (printer, new object [] { true, null, null });
				};
				vbox.Append (button);
			}
			Button btnClose = new Button { Label = Translator.GetString ("Close") };
			btnClose.Clicked += (o, e) => dlgFiscalReports.Respond (ResponseType.Close);
			vbox.Append (btnClose);
			dlgFiscalReports.ContentArea.Append (vbox);
			base.InitializeForm ();
		}
	}

	/// <summary>Takes an advance payment of a partner, or edits one.</summary>
	public partial class EditNewAdvancePayment : EditNewPayment
	{
		/// <summary>Edits the advance payment.</summary>
		public EditNewAdvancePayment (Payment payment) : base (null, payment?.Type, true)
		{
			// The amount received starts at the payment's quantity; with no payment, the form
			// starts as the base leaves it.
			if (payment != null)
				paymentWidget.Received = payment.Quantity;
		}

		/// <summary>A new advance payment of the partner.</summary>
		public EditNewAdvancePayment (Partner partner, PaymentType paymentType, bool advance, object operation, bool printReceipt) : base (null, paymentType, true)
		{
			// Every payment in the form gets the partner's id, or 1 when no partner is given.
			foreach (Payment p in Payments)
				p.PartnerId = partner?.Id ?? 1;
			Partner = partner;
		}

		public Partner Partner { get; }
	}
}
