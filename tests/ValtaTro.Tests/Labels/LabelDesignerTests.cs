using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using DeviceEmulator;
using LabelPrinting;
using ValtaTro.Tests.Presentation;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Business.Entities;
using Warehouse.Business.Labels;
using Xunit;

namespace ValtaTro.Tests.Labels
{
	/// <summary>025's label designer: its templates, its rows of items, and its print paths (label printer, PDF).</summary>
	public class LabelDesignerTests : DatabaseTest
	{
		private DeviceEmulatorHost emulator;

		private static LabelDefinition ShelfLabel () => new LabelDefinition {
			Width = 50, Height = 30, Elements = new List<LabelElement> {
				new LabelElement { Type = "field", Text = "{{Name}} {{price}}", X = 5, Y = 2, Width = 40, Height = 6, FontSize = 10 },
				new LabelElement { Type = "barcode", Text = "{{BarCode}}", Symbology = Symbology.Code128, X = 5, Y = 10, Width = 40, Height = 15, ShowText = true }
			}
		};

		private static Item NewItem (string code, string name, string barCode, double price)
		{
			return new Item { Code = code, Name = name, BarCode = barCode, PriceOut = price, MUnit = "pcs" }.CommitChanges ();
		}

		/// <summary>The rows the designer's filter gives for the picked items, prices included.</summary>
		private static List<IDictionary<string, string>> PickedRows (params Item [] items)
		{
			var criteria = new LabelSearchCriteria ();
			criteria.PickedIds.AddRange (items.Select (i => i.Id));
			return LabelRowQuery.QueryRows (LabelSource.Items, criteria, true);
		}

		public override void Dispose ()
		{
			emulator?.Dispose ();
			base.Dispose ();
		}

		[Fact]
		public void ATemplateSavedThroughTheDesignersStoreLoadsAgain ()
		{
			var template = new LabelTemplate { Name = "Shelf", Source = LabelSource.Item, Width = 50, Height = 30,
				Definition = LabelDefinition.Serialise (ShelfLabel ()), UserId = 1 };
			Assert.Equal (-1, template.Id);
			template.CommitChanges ();

			LabelTemplate loaded = LabelTemplate.GetById (template.Id);
			Assert.Equal ("Shelf", loaded.Name);
			Assert.Equal (LabelSource.Items, loaded.Source);
			LabelDefinition definition = LabelDefinition.Parse (loaded.Definition);
			Assert.Equal (new [] { "field", "barcode" }, definition.Elements.Select (e => e.Type));
			Assert.Equal ("{{BarCode}}", definition.Elements [1].Text);
			Assert.Equal (Symbology.Code128, definition.Elements [1].Symbology);
			Assert.Contains (LabelTemplate.GetAll (false), t => t.Id == template.Id);

			LabelTemplate.Delete (template.Id);
			Assert.DoesNotContain (LabelTemplate.GetAll (false), t => t.Id == template.Id);
			Assert.Null (LabelTemplate.GetById (template.Id));
		}

		[Fact]
		public void AnItemsLabelPrintsThroughTheDesignersPrintPathToALabelPrinter ()
		{
			Item milk = NewItem ("0042", "Milk 1L", "4006381333931", 1.49);
			NewItem ("0043", "Bread", "5901234123457", 0.99);
			emulator = new DeviceEmulatorHost (EmulatorMode.Raw, 0, null, null);
			emulator.Start ();
			var manager = (DeviceManager) BusinessDomain.DeviceManager;
			manager.Devices.Add (new DeviceSettings { Name = "Labels", Driver = "App.Labels.EthernetDriverTwo", Parameters = {
				["NetworkAddress"] = "127.0.0.1", ["NetworkPort"] = emulator.Port.ToString () } });
			manager.SaveDevices ();

			var warnings = BarcodePrinting.PrintLabels (ShelfLabel (), new LabelSheetOptions { Copies = 2, GapY = 2 }, PickedRows (milk));

			Assert.Empty (warnings);
			Assert.True (SpinWait.SpinUntil (() => Encoding.ASCII.GetString (emulator.Received).Contains ("PRINT"), 5000));
			Thread.Sleep (200);
			string job = Encoding.ASCII.GetString (emulator.Received);
			Assert.Contains ("GAP 2 mm", job);
			Assert.Contains ("\"Milk 1L 1.49\"", job);
			Assert.Contains ("BARCODE 40,80,\"128\"", job);
			Assert.Contains ("\"4006381333931\"", job);
			Assert.Contains ("PRINT 2", job);
			Assert.DoesNotContain ("Bread", job);
		}

		[Fact]
		public void ThePdfOfARollHasOnePageOfTheLabelsSizePerLabelDrawnFromThePapersCorner ()
		{
			Item milk = NewItem ("0042", "Milk 1L", "4006381333931", 1.49);
			Item bread = NewItem ("0043", "Bread", "5901234123457", 0.99);
			string pdf = Path.Combine (folder, "labels.pdf");

			Gui.Run (() => Assert.Empty (LabelPrinter.PrintToFile (ShelfLabel (), new LabelSheetOptions { Paper = PaperSize.Serial }, PickedRows (milk, bread), pdf)));

			string text = Encoding.Latin1.GetString (File.ReadAllBytes (pdf));
			// 50 × 30 mm in points, one page a label.
			Assert.Equal (2, Regex.Matches (text, @"/MediaBox \[ 0 0 141\.73\d* 85\.03\d* \]").Count);
			Assert.Contains ("/Count 2", text);
			// The first line's text starts 5 mm (14.17 pt) from the paper's left edge, not from inside its margins.
			Assert.Contains ("14.17", Regex.Match (Drawn (text), @"[\d.]+ [\d.]+ Tm").Value);
		}

		/// <summary>The PDF's content streams, inflated.</summary>
		private static string Drawn (string pdf)
		{
			var drawn = new StringBuilder ();
			foreach (Match stream in Regex.Matches (pdf, "stream\r?\n(.*?)endstream", RegexOptions.Singleline))
				try {
					using var inflate = new System.IO.Compression.ZLibStream (new MemoryStream (Encoding.Latin1.GetBytes (stream.Groups [1].Value)), System.IO.Compression.CompressionMode.Decompress);
					drawn.Append (new StreamReader (inflate, Encoding.Latin1).ReadToEnd ());
				} catch (InvalidDataException) {
				}
			return drawn.ToString ();
		}

		[Fact]
		public void AnElementWhoseHideIfEmptyFieldIsEmptyIsLeftOutAndUnknownTokensStay ()
		{
			LabelDefinition definition = ShelfLabel ();
			definition.Elements.Add (new LabelElement { Type = "text", Text = "Lot {{Lot}}", HideIfEmpty = "Lot" });
			definition.Elements.Add (new LabelElement { Type = "text", Text = "{{Colour}}" });
			var row = new Dictionary<string, string> { ["Name"] = "Milk 1L", ["Price"] = "1.49", ["BarCode"] = "4006381333931", ["Lot"] = "" };

			LabelDefinition resolved = LabelRowBinder.Resolve (definition, row);

			Assert.Equal (new [] { "Milk 1L 1.49", "4006381333931", "{{Colour}}" }, resolved.Elements.Select (e => e.Text));
			Assert.Equal ("{{Name}} {{price}}", definition.Elements [0].Text);
			row ["Lot"] = "A7";
			Assert.Contains (LabelRowBinder.Resolve (definition, row).Elements, e => e.Text == "Lot A7");
		}

		[Fact]
		public void TheTrixImportReadsTheLabelsSizeLinesAndPlaceholders ()
		{
			string rtf = @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\paperw2835\paperh1701\f0\fs24 \u171?Name\u187?\par Price: <<Price>> EUR\par Made in \'c4sia\par}";

			LabelDefinition definition = LabelTrixImport.Read (rtf, out IList<string> placeholders);

			Assert.Equal (50, definition.Width);
			Assert.Equal (30, definition.Height);
			Assert.Equal (new [] { "{{Name}}", "Price: {{Price}} EUR", "Made in Äsia" }, definition.Elements.Select (e => e.Text));
			Assert.Equal (new [] { "Name", "Price" }, placeholders);
			Assert.Null (LabelTrixImport.Read ("not a label", out _));
		}
	}
}
