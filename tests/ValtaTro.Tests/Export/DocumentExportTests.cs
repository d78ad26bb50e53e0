/*
 * Exports a single form, built on an anonymous source object, through the print document exporter
 * on the GUI thread, and checks that a PDF file was written.
 */
extern alias app026;
using System.Collections.Generic;
using System.IO;
using app026::TextExchange;
using ValtaTro.Tests.Presentation;
using Warehouse.Component.Documenting;
using Xunit;

namespace ValtaTro.Tests.Export
{
	/// <summary>026's document exporter: a printed form written to a PDF file.</summary>
	public class DocumentExportTests : DatabaseTest
	{
		[Fact]
		public void AFormIsExportedToAPdfFile ()
		{
			string file = Path.Combine (folder, "receipt.pdf");
			Form form = new Form { SourceObject = new { Number = "0000000042", Total = "12.50" } };

			// The margins are given in millimetres, 10 at the top and 10 on the left.
			Gui.Run (() => new PrintDocumentExporter ().Export (file, false, false, null, null, null, new List<Form> { form }, false, false, null,
				new MarginsI { Top = 10, Left = 10, UnitType = Gtk.Unit.Mm }));

			Assert.True (File.Exists (file));
			// A PDF file begins with the %PDF signature, so the first four characters are enough
			// to identify one.
			Assert.StartsWith ("%PDF", File.ReadAllText (file).Substring (0, 4));
		}
	}
}
