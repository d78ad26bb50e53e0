/*
 * Lists the lots of one item that Lot.GetAvailable returns for a location, one row per lot with
 * its name and available quantity. Run shows the dialog, maps the selected row back to the lot at
 * the same index and hides the dialog. The caller runs it, reads SelectedItem, then disposes it to
 * destroy the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>The lots of an item in stock at a location, to pick the one a line takes.</summary>
	public class ChooseLot : IDisposable
	{
		private readonly Dialog dialog;
		private readonly List<Lot> lots;
		private readonly ListBox list = new ListBox { Name = "lstLots", Vexpand = true };

		public ChooseLot (long itemId, string itemName, long locationId)
		{
			lots = Lot.GetAvailable (itemId, locationId);
			dialog = new Dialog { Title = Translator.GetString ("Choose a lot") + " - " + itemName, Name = "dlgChooseLot", DefaultWidth = 360, DefaultHeight = 300 };
			foreach (Lot lot in lots)
				list.Append (new Label (lot.Name + "  " + Quantity.ToString (lot.AvailableQuantity)) { Xalign = 0 });
			Box box = new Box (Orientation.Vertical, 6) { MarginTop = 8, MarginBottom = 8, MarginStart = 8, MarginEnd = 8 };
			box.Append (new ScrolledWindow { Child = list, Vexpand = true });
			dialog.AddButton (Translator.GetString ("Cancel"), ResponseType.Cancel);
			dialog.AddButton (Translator.GetString ("OK"), ResponseType.Ok);
			dialog.ContentArea.Append (box);
		}

		/// <summary>The lot picked; null when none is.</summary>
		public Lot SelectedItem { get; private set; }

		public DialogResponse Run ()
		{
			ResponseType response = dialog.Run ();
			// Rows are appended in the order of lots, so a row's index is its lot's index. With no
			// row selected the index is -1 and SelectedItem is null, whichever button closed the
			// dialog.
			int index = list.SelectedRow?.Index ?? -1;
			SelectedItem = index >= 0 && index < lots.Count ? lots [index] : null;
			dialog.Hide ();
			return new DialogResponse (response);
		}

		public void Dispose ()
		{
			dialog.Destroy ();
		}
	}
}
