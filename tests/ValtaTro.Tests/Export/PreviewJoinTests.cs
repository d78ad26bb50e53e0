extern alias app026;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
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

			string [] offered = Gui.Get (() => {
				using PrintPreview preview = new PrintPreview (document);
				ComboBoxText combo = Gui.Descendants (preview.DialogControl).OfType<ComboBoxText> ().Single (c => c.Name == "cboExport");
				IDocumentExporter exporter = PrintPreview.GetExporters (document) [combo.Active];
				Assert.IsType<PrintDocumentExporter> (exporter);
				PrintPreview.Export (exporter, document, file);
				return PrintPreview.GetExporters (document).Select (e => e.ExchangeType).ToArray ();
			});

			Assert.Single (offered);
			Assert.StartsWith ("%PDF", File.ReadAllText (file).Substring (0, 4));
		}

		[Fact]
		public void AMissingBarcodeShowsTheDigitsSuggestionAndClosingGoesOn ()
		{
			Assert.Null (Gui.Get (() => EntityMissing.ShowItemMissing ("12345", null, null)));

			Item [] items = new Item [0];
			bool done = false;
			Gui.Start (() => { items = EntityMissing.ShowItemMissing ("5901234123457", null, null); done = true; });
			Dialog dialog = null;
			Gui.WaitFor (() => (dialog = Toplevels ().OfType<Dialog> ().FirstOrDefault (w => w.Name == "dlgEntityMissing")) != null);
			int buttons = Gui.Get (() => Gui.Descendants (dialog.ContentArea).OfType<Button> ().Count ());
			Gui.Run (() => dialog.Respond (ResponseType.Cancel));
			Gui.WaitFor (() => done);

			Assert.Equal (1, buttons);
			Assert.Null (items);
		}

		[DllImport ("libgtk-4.so.1")]
		private static extern IntPtr gtk_window_list_toplevels ();

		[DllImport ("libglib-2.0.so.0")]
		private static extern void g_list_free (IntPtr list);

		private static List<Window> Toplevels ()
		{
			List<Window> windows = new List<Window> ();
			IntPtr list = gtk_window_list_toplevels ();
			for (IntPtr l = list; l != IntPtr.Zero; l = Marshal.ReadIntPtr (l, IntPtr.Size))
				if (GLib.Object.TryGetObject (Marshal.ReadIntPtr (l)) is Window window && window.Visible)
					windows.Add (window);
			g_list_free (list);
			return windows;
		}
	}
}
