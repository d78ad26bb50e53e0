/*
 * Shows one purchase for editing and saves it. LoadOperation replaces Operation and rebuilds the
 * header, the note and a grid with one row per detail. The quantity and price entries in each row
 * write every valid edit straight into that detail. Save copies the note into Operation and
 * commits it, and only a successful commit raises OperationSaved and closes the page. A failure is
 * logged and shown, and the page stays open with its edits.
 */
using System;
using System.Globalization;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Operations;
using Warehouse.Presentation.Dialogs;

namespace Warehouse.Presentation
{
	/// <summary>
	/// The page of a purchase: its supplier, location, date, note and lines (quantity and purchase
	/// price can be changed); Save saves it and raises <see cref="OperationSaved"/>.
	/// </summary>
	public class WbpPurchase : WbpBase
	{
		private readonly Grid grdLines = new Grid { RowSpacing = 4, ColumnSpacing = 12 };
		private readonly Label lblHeader = new Label { Xalign = 0 };
		private readonly Entry txtNote = new Entry { Hexpand = true };
		private readonly Button btnSave = new Button { Label = Translator.GetString ("Save"), Name = "btnPurchaseSave" };

		public WbpPurchase ()
			: base ()
		{
			Orientation = Orientation.Vertical;
			Spacing = 8;
			MarginStart = MarginEnd = MarginTop = MarginBottom = 12;
			Append (lblHeader);
			Box note = new Box (Orientation.Horizontal, 8);
			note.Append (new Label (Translator.GetString ("Note:")));
			note.Append (txtNote);
			Append (note);
			Append (new ScrolledWindow { Child = grdLines, Vexpand = true });
			btnSave.Halign = Align.End;
			btnSave.Clicked += (o, e) => Save ();
			Append (btnSave);
			// Starting with an empty Purchase keeps PageTitle and Save from reading a null
			// Operation before LoadOperation runs.
			Operation = new Purchase ();
		}

		public Purchase Operation { get; private set; }

		public event EventHandler<OperationSavedEventArgs> OperationSaved;

		/// <summary>
		/// A purchase whose Id is 0 or less gets the bare title; a positive Id appends the
		/// formatted number.
		/// </summary>
		public override string PageTitle => Translator.GetString ("Purchase") + (Operation.Id > 0 ? " " + Operation.FormattedOperationNumber : string.Empty);

		public void LoadOperation (Purchase purchase)
		{
			Operation = purchase;
			txtNote.Text = purchase.Note;
			lblHeader.SetText (string.Format (Translator.GetString ("Supplier: {0}    Location: {1}    Date: {2}"),
				purchase.PartnerName, purchase.Location, BusinessDomain.GetFormattedDate (purchase.Date)));
			Widget child;
			// Empties the grid, header row included, so loading another purchase leaves no old
			// rows behind.
			while ((child = grdLines.FirstChild) != null)
				grdLines.Remove (child);
			string [] captions = { Translator.GetString ("Item"), Translator.GetString ("Quantity"), Translator.GetString ("Price") };
			for (int c = 0; c < captions.Length; c++)
				grdLines.Attach (new Label (captions [c]) { Xalign = 0 }, c, 0, 1, 1);
			// Row 0 holds the captions, so detail rows start at 1.
			int row = 1;
			foreach (PurchaseDetail line in purchase.Details) {
				PurchaseDetail detail = line;
				grdLines.Attach (new Label (line.ItemName) { Xalign = 0, Hexpand = true }, 0, row, 1, 1);
				grdLines.Attach (NumberEntry (line.Quantity, v => detail.Quantity = v), 1, row, 1, 1);
				grdLines.Attach (NumberEntry (line.PriceIn, v => detail.PriceIn = v), 2, row, 1, 1);
				row++;
			}
		}

		private static Entry NumberEntry (double value, Action<double> set)
		{
			Entry entry = new Entry { Text = value.ToString (CultureInfo.CurrentCulture), WidthRequest = 100 };
			entry.Changed += (o, e) => {
				// Changed fires on every keystroke, and text that does not parse is skipped, so
				// the detail keeps its last value. Under en-US, clearing the entry or typing
				// "1,000" leaves the old value, because NumberStyles.Float allows no thousands
				// separators, while "2.5" sets 2.5.
				if (double.TryParse (entry.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out double v))
					set (v);
			};
			return entry;
		}

		private void Save ()
		{
			try {
				// The note entry has no Changed handler, so its text is copied here, right before
				// Commit.
				Operation.Note = txtNote.Text;
				Operation.Commit ();
			} catch (Exception ex) {
				ErrorHandling.LogException (ex);
				MessageError.ShowDialog (ex.Message);
				return;
			}
			OperationSaved?.Invoke (this, new OperationSavedEventArgs (Operation));
			Close ();
		}
	}
}
