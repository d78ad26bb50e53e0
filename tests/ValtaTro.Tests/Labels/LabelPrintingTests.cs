/*
 * Prints one label of text, barcodes and shapes through each emulated label-printer driver and
 * matches that driver's commands in the bytes received. It then checks the barcode generator's
 * module output on its own. Each position is the label's millimetres at 8 dots per mm, so 2 mm
 * becomes 16 and 30 mm becomes 240.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using DeviceEmulator;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Business.Labels;
using Warehouse.Component.Barcodes;
using Xunit;

namespace ValtaTro.Tests.Labels
{
	/// <summary>Labels printed through 023's label printers at the device emulator, and the barcode generator.</summary>
	public class LabelPrintingTests : DatabaseTest
	{
		private DeviceEmulatorHost emulator;

		/// <summary>
		/// Text at (2, 2), a Code 128 barcode at (2, 10), an ellipse at (30, 1), a flat line at (1,
		/// 25) and a 15 mm QR code at (30, 12), all in mm.
		/// </summary>
		private static LabelDefinition Label () => new LabelDefinition {
			Width = 50, Height = 30, Elements = new List<LabelElement> {
				new LabelElement { Type = "text", Text = "Milk 1L", X = 2, Y = 2, Width = 40, Height = 6, FontSize = 24 },
				new LabelElement { Type = "barcode", Text = "4006381333931", Symbology = Symbology.Code128, X = 2, Y = 10, Width = 40, Height = 12, ShowText = true },
				new LabelElement { Type = "ellipse", X = 30, Y = 1, Width = 10, Height = 10, StrokeWidth = 0.3 },
				new LabelElement { Type = "line", X = 1, Y = 25, Width = 40, Height = 0, StrokeWidth = 0.3 },
				new LabelElement { Type = "barcode", Text = "ValtaTro", Symbology = Symbology.QR, X = 30, Y = 12, Width = 15, Height = 15 }
			}
		};

		/// <summary>Sets up a label printer of the driver at the emulator, prints the label (gap 2, 3 copies) and gives the bytes that came.</summary>
		private string Print (string driver, out IEnumerable<LabelPrintWarning> warnings)
		{
			emulator = new DeviceEmulatorHost (EmulatorMode.Raw, 0, null, null);
			emulator.Start ();
			var manager = (DeviceManager) BusinessDomain.DeviceManager;
			manager.Devices.Add (new DeviceSettings { Name = "Labels", Driver = driver, Parameters = {
				["NetworkAddress"] = "127.0.0.1", ["NetworkPort"] = emulator.Port.ToString () } });
			manager.SaveDevices ();

			// The saved device must be the only barcode printer, so Single fails if another device
			// is present.
			Device device = Assert.Single (Device.GetAllByType (DeviceType.BarcodePrinter));
			var printer = (IBarcodePrinterController) BusinessDomain.DeviceManager.ConnectDevice (device);
			// A 2 mm gap and 3 copies.
			warnings = printer.PrintLabel (Label (), 2, 3).ToList ();
			// Waits for the barcode's digits as the sign that the job arrived, then 200 ms more
			// for its tail.
			Assert.True (SpinWait.SpinUntil (() => Encoding.ASCII.GetString (emulator.Received).Contains ("4006381333931"), 5000));
			Thread.Sleep (200);
			return Encoding.ASCII.GetString (emulator.Received);
		}

		public override void Dispose ()
		{
			emulator?.Dispose ();
			base.Dispose ();
		}

		[Fact]
		public void TsplPrinterGetsTheLabelsCommands ()
		{
			string job = Print ("App.Labels.EthernetDriverTwo", out var warnings);
			Assert.Empty (warnings);
			Assert.StartsWith ("SIZE 50 mm,30 mm", job);
			Assert.Contains ("GAP 2 mm", job);
			Assert.Contains ("TEXT 16,16,", job);
			Assert.Contains ("\"Milk 1L\"", job);
			Assert.Contains ("BARCODE 16,80,\"128\"", job);
			// The ellipse at (30, 1) mm goes out as a bitmap, and the line at (1, 25) mm as a BAR.
			Assert.Contains ("BITMAP 240,8,", job);
			Assert.Contains ("BAR 8,200,", job);
			// The QR code at (30, 12) mm is sent as a native QRCODE command.
			Assert.Contains ("QRCODE 240,96,", job);
			Assert.Contains ("PRINT 3", job);
		}

		[Fact]
		public void ZplPrinterGetsTheLabelsCommands ()
		{
			string job = Print ("App.Labels.EthernetDriverThree", out var warnings);
			Assert.Empty (warnings);
			Assert.StartsWith ("^XA", job);
			Assert.Contains ("^FO16,16^A0N", job);
			Assert.Contains ("^FDMilk 1L^FS", job);
			Assert.Contains ("^FO16,80^BCN", job);
			// The ellipse is drawn with ^GC and the line with ^GB.
			Assert.Contains ("^GC", job);
			Assert.Contains ("^FO8,200^GB", job);
			Assert.Contains ("^BQN", job);
			Assert.Contains ("^PQ3", job);
			Assert.EndsWith ("^XZ", job.TrimEnd ());
		}

		[Fact]
		public void CpclPrinterPrintsTheQrCodeAsABitmap ()
		{
			string job = Print ("App.Labels.EthernetDriverOne", out var warnings);
			Assert.Empty (warnings);
			Assert.Contains ("BARCODE 128 ", job);
			// The 15 mm QR code: 120 rows of 15 bytes at 240, 96, with dark modules in them.
			string qr = job.Split ('\n').Single (l => l.StartsWith ("EG 15 120 240 96 "));
			// The row data holds F digits, so some of its bits are set.
			Assert.Contains ('F', qr.Substring ("EG 15 120 240 96 ".Length));
		}

		[Fact]
		public void BarcodeGeneratorGivesTheModulesOfEanAndQr ()
		{
			var ean = new BarCodeGenerator (new BarCodeSettings { Type = BarCodeType.Ean13, Data = "400638133393" });
			Assert.True (ean.Validate (out _));
			// EAN-13 is 95 modules: 3 guard, 42, 5 guard, 42, 3 guard. Modules 0, 47 and 94 fall
			// in guards, while module 10 falls in a digit.
			bool [] bars = ean.LinearModules (out bool [] guard, out int quiet);
			Assert.Equal (95, bars.Length);
			Assert.Equal (9, quiet);
			Assert.True (guard [0] && guard [47] && guard [94] && !guard [10]);
			// The 13th digit is the check digit computed from the 12 digits given.
			Assert.Equal ("4006381333931", BarCodeGenerator.HumanReadable (BarCodeType.Ean13, "400638133393"));

			bool [,] qr = new BarCodeGenerator (new BarCodeSettings { Type = BarCodeType.QrCode, Data = "ValtaTro" }).MatrixModules (out quiet);
			Assert.Equal (21, qr.GetLength (0));
			// A 21 × 21 matrix whose corner finder pattern is dark at (0, 0) and (6, 6), with the
			// light separator at (7, 7).
			Assert.True (qr [0, 0] && qr [6, 6] && !qr [7, 7]);

			var wrong = new BarCodeGenerator (new BarCodeSettings { Type = BarCodeType.Ean13, Data = "12AB" });
			// Letters are not valid EAN-13 data, and Validate reports a message for them.
			Assert.False (wrong.Validate (out string problem));
			Assert.False (string.IsNullOrEmpty (problem));
		}
	}
}
