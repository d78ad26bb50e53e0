/*
 * Asks two add-in hooks the way the program does. The first part builds a print preview for an
 * anonymous document and takes the exporter its combo has selected. It runs that exporter to a
 * file and lists all the exporters offered. The second part calls ShowItemMissing with two codes:
 * a short one that returns null directly, and a 13-digit one that opens the dlgEntityMissing
 * window. The test counts that window's buttons and then cancels it. Every widget access runs on
 * the GUI thread through Gui.Get, Gui.Start or Gui.Run.
 */
extern alias app026;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using app026::TextExchange;
using Gtk;
using ValtaTro.Tests.Presentation;
using Warehouse.Business.Entities;
using Warehouse.Component.Documenting;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.Suggestion;
using Xunit;

namespace ValtaTro.Tests.Export
{
	/// <summary>026's add-ins as the program asks them: the print preview's exporters, a missing item's suggestions.</summary>
	public class PreviewJoinTests : DatabaseTest
	{
		[Fact]
		public void ThePrintPreviewOffersTheDocumentExporterAndRunsIt ()
		{
			string file = Path.Combine (folder, "preview.pdf");
			object document = new { Number = "0000000042", Total = "12.50" };

			// The preview is created, read and disposed inside one GUI-thread call, and only the
			// list of exchange types leaves it.
			string [] offered = Gui.Get (() => {
				using PrintPreview preview = new PrintPreview (document);
				ComboBoxText combo = Gui.Descendants (preview.DialogControl).OfType<ComboBoxText> ().Single (c => c.Name == "cboExport");
				// The combo's active index picks an entry from GetExporters for the same document,
				// so the combo and that list must keep the same order.
				IDocumentExporter exporter = PrintPreview.GetExporters (document) [combo.Active];
				Assert.IsType<PrintDocumentExporter> (exporter);
				PrintPreview.Export (exporter, document, file);
				return PrintPreview.GetExporters (document).Select (e => e.ExchangeType).ToArray ();
			});

			// Exactly one exporter is offered for this document.
			Assert.Single (offered);
			// A PDF file begins with the bytes "%PDF", so the first four characters show the
			// exporter wrote a PDF.
			Assert.StartsWith ("%PDF", File.ReadAllText (file).Substring (0, 4));
		}

		[Fact]
		public void AMissingBarcodeShowsTheDigitsSuggestionAndClosingGoesOn ()
		{
			// The five-digit code gives null from a blocking Gui.Get, so it returns without
			// leaving a window waiting for an answer.
			Assert.Null (Gui.Get (() => EntityMissing.ShowItemMissing ("12345", null, null)));

			Item [] items = new Item [0];
			bool done = false;
			// The 13-digit code opens a modal window, so the call is started without waiting and
			// done marks its return.
			Gui.Start (() => { items = EntityMissing.ShowItemMissing ("5901234123457", null, null); done = true; });
			Dialog dialog = null;
			Gui.WaitFor (() => (dialog = Gui.Toplevels ().OfType<Dialog> ().FirstOrDefault (w => w.Name == "dlgEntityMissing")) != null);
			// Only the content area is searched, so buttons in the action area are not counted.
			int buttons = Gui.Get (() => Gui.Descendants (dialog.ContentArea).OfType<Button> ().Count ());
			Gui.Run (() => dialog.Respond (ResponseType.Cancel));
			Gui.WaitFor (() => done);

			Assert.Equal (1, buttons);
			// Cancelling the window makes ShowItemMissing return null in place of the empty array
			// set beforehand.
			Assert.Null (items);
		}

	}
}
