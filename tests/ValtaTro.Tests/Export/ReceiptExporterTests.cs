/*
 * Sends a report table through ReceiptExporter to configured printers and checks what the
 * emulators received. In the first test, a raw network printer named Orders gets a title line and
 * one padded key-and-value line per row. In the second test, a fiscal printer named Receipts with
 * 42 characters per line gets a text receipt. Its commands are checked after the first "26: "
 * command. In both tests GetCustomWidget and Export run together on the GUI thread. Dispose
 * disconnects all devices before disposing the raw emulator.
 */
extern alias app026;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using app026::App.Export;
using DeviceEmulator;
using ValtaTro.Tests.Presentation;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Xunit;

namespace ValtaTro.Tests.Export
{
	/// <summary>026's receipt exporter: a report's rows printed on the order printer.</summary>
	public class ReceiptExporterTests : DatabaseTest
	{
		/// <summary>
		/// Port 0 gives the raw emulator a free port, which is passed to the printer's settings.
		/// </summary>
		private readonly DeviceEmulatorHost printer = new DeviceEmulatorHost (EmulatorMode.Raw, 0);

		[Fact]
		public void AReportsRowsArePrintedAsKeyAndValueLinesOnTheOrderPrinter ()
		{
			printer.Start ();
			DeviceManager devices = (DeviceManager) BusinessDomain.DeviceManager;
			devices.Devices.Add (new DeviceSettings { Name = "Orders", Driver = "DeviceDrivers2.NetworkReceiptPrinter",
				Parameters = { ["NetworkAddress"] = "127.0.0.1", ["NetworkPort"] = printer.Port.ToString () } });
			devices.SaveDevices ();
			// The table's name matches the title given to the DataExchangeSet, and that title is
			// expected in the printout.
			DataTable table = new DataTable ("Sales by item");
			table.Columns.Add ("Item");
			table.Columns.Add ("Quantity");
			table.Rows.Add ("Coffee", "12");
			table.Rows.Add ("Tea", "5");

			ReceiptExporter exporter = new ReceiptExporter ();
			Gui.Run (() => {
				// GetCustomWidget is called with the same table before Export, on the same
				// GUI-thread call.
				exporter.GetCustomWidget (table);
				exporter.Export (null, false, false, null, null, new DataExchangeSet ("Sales by item", table));
			});

			string printed () => Encoding.UTF8.GetString (printer.Received);
			// Waits up to 5000 ms for the last row's text. On failure, the received text is the
			// assertion message.
			Assert.True (SpinWait.SpinUntil (() => printed ().Contains ("Tea") && printed ().Contains ("5"), 5000), printed ());
			Assert.Contains ("Sales by item", printed ());
			// The pattern needs the key, then one or more spaces, then the value and a newline, as
			// in "Coffee      12\n".
			Assert.Matches ("Coffee +12\n", printed ());
		}

		[Fact]
		public void AReportExportedToTheCashReceiptPrinterIsANonFiscalReceiptOfTextThatIsClosed ()
		{
			using DeviceEmulatorHost cashPrinter = new DeviceEmulatorHost (EmulatorMode.Fiscal, 0);
			cashPrinter.Start ();
			DeviceManager devices = (DeviceManager) BusinessDomain.DeviceManager;
			devices.Devices.Add (new DeviceSettings { Name = "Receipts", Driver = "DeviceDrivers.EthernetFiscalDriver, 024_DeviceDrivers",
				Parameters = { ["NetworkAddress"] = "127.0.0.1", ["NetworkPort"] = cashPrinter.Port.ToString (), ["TextCharsPerLine"] = "42" } });
			devices.SaveDevices ();
			DataTable table = new DataTable ("Sales by item");
			table.Columns.Add ("NAME");
			table.Columns.Add ("VALUE");
			table.Rows.Add ("Coffee", "12");

			ReceiptExporter exporter = new ReceiptExporter ();
			Gui.Run (() => {
				exporter.GetCustomWidget (table);
				exporter.Export (null, false, false, null, null, new DataExchangeSet ("Sales by item", table));
			});

			// Commands before the first one starting "26: " are dropped, so the checks look only
			// at what follows it.
			string [] commands = cashPrinter.Commands.SkipWhile (c => !c.StartsWith ("26: ")).ToArray ();
			// A "2A: " command must carry the row's key, and no "36: " command may follow the "26:
			// " one.
			Assert.Contains (commands, c => c.StartsWith ("2A: ") && c.Contains ("Coffee"));
			Assert.DoesNotContain (commands, c => c.StartsWith ("36: "));
			Assert.Contains (commands, c => c.StartsWith ("27: "));
		}

		public override void Dispose ()
		{
			((DeviceManager) BusinessDomain.DeviceManager).DisconnectAll ();
			printer.Dispose ();
			base.Dispose ();
		}
	}
}
