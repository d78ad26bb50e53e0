/*
 * Drives the device manager the way the sales screens do, against fiscal printers on a local
 * emulator or on a serial pseudo-terminal, then checks what they received. FiscalPrinter starts an
 * emulator and registers a driver on its network port, and AddDevice saves any driver's settings
 * as text parameters. SaleWithReceipt builds the same two-line card sale for every receipt test.
 * The retry test runs on the GUI thread because a refused print raises a question dialog that the
 * test answers itself.
 */
using System.Collections.Generic;
using System.Linq;
using DeviceEmulator;
using Gtk;
using ValtaTro.Tests.Presentation;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Data;
using Warehouse.Presentation.Dialogs;
using Xunit;

namespace ValtaTro.Tests.Devices
{
	/// <summary>The device manager's calls of the sales screens: the cash drawer, a sale's fiscal receipt, a device's error.</summary>
	public class SaleDevicesTests : DatabaseTest
	{
		private readonly List<DeviceEmulatorHost> emulators = new List<DeviceEmulatorHost> ();

		/// <summary>
		/// Casts the domain's device manager to its concrete type so the tests can reach Devices,
		/// SaveDevices and DisconnectAll.
		/// </summary>
		private static DeviceManager Manager => (DeviceManager) BusinessDomain.DeviceManager;

		/// <summary>A fiscal printer of the driver at the emulator's fiscal mode, set up as the cash receipt printer.</summary>
		private DeviceEmulatorHost FiscalPrinter (string driver)
		{
			DeviceEmulatorHost emulator = new DeviceEmulatorHost (EmulatorMode.Fiscal, 0);
			emulator.Start ();
			emulators.Add (emulator);
			// The port is an int and the width is 42; AddDevice stores both as text.
			AddDevice (driver, (ConnectParameters.NetworkAddress, "127.0.0.1"), (ConnectParameters.NetworkPort, emulator.Port),
				(ConnectParameters.TextCharsPerLine, 42));
			return emulator;
		}

		private static void AddDevice (string driver, params (ConnectParameters key, object value) [] parameters)
		{
			DeviceSettings device = new DeviceSettings { Name = driver, Driver = driver + ", 024_DeviceDrivers" };
			// Each parameter is stored under its enum name, with the value converted by ToString.
			foreach (var (key, value) in parameters)
				device.Parameters [key.ToString ()] = value.ToString ();
			Manager.Devices.Add (device);
			Manager.SaveDevices ();
		}

		/// <summary>A sale of 2 bread at 1.50 and 1 milk at 2.00, paid 5.00 by card, to finish with its receipt.</summary>
		private static FinalizeOperationOptions SaleWithReceipt ()
		{
			Sale sale = new Sale ();
			// Bread at 2 × 1.50 = 3.00 plus Milk at 1 × 2.00 = 2.00 makes 5.00, the card payment
			// added below.
			foreach ((string name, double price, double quantity) in new [] { ("Bread", 1.5, 2.0), ("Milk", 2.0, 1.0) }) {
				SaleDetail line = new SaleDetail { Quantity = quantity };
				// Each item is committed before SetItem, so every sale line refers to a saved
				// item.
				line.SetItem (new Item { Name = name, PriceOut = price, MUnit = "pcs" }.CommitChanges ());
				sale.Details.Add (line);
			}
			PaymentType card = new PaymentType { Name = "Card", BaseType = BasePaymentType.Card }.CommitChanges ();
			sale.Payments.Add (new Payment { Quantity = 5, TypeId = card.Id });
			// The flags ask FinalizeOperation both to book the stock and to print the bill.
			return new FinalizeOperationOptions { Sale = sale, Action = FinalizeAction.BookStock | FinalizeAction.PrintBill };
		}

		[Fact]
		public void CashDrawerOpenedThroughTheManagerReachesThePrinter ()
		{
			DeviceEmulatorHost emulator = FiscalPrinter ("DeviceDrivers.EthernetFiscalDriver");

			BusinessDomain.DeviceManager.OpenCashDrawer (null);

			Assert.Contains (emulator.Commands, c => c.StartsWith ("6A: "));
		}

		[Fact]
		public void FinalizedSalePrintsAFiscalReceiptOfItsLinesAndPayment ()
		{
			DeviceEmulatorHost emulator = FiscalPrinter ("DeviceDrivers.EthernetFiscalDriver2");

			BusinessDomain.DeviceManager.FinalizeOperation (SaleWithReceipt ());

			// Everything logged before the first line starting with 30 is skipped, so anything
			// sent on connecting is not counted.
			string [] commands = emulator.Commands.SkipWhile (c => !c.StartsWith ("30: ")).ToArray ();
			// The item name is the text after the four-character prefix, up to the first tab.
			Assert.Equal (new [] { "Bread", "Milk" }, commands.Where (c => c.StartsWith ("31: ")).Select (c => c.Substring (4).Split ('\t') [0]));
			// Exactly one payment line is expected, and it carries the 5.00 paid by card.
			Assert.Contains ("5.00", Assert.Single (commands, c => c.StartsWith ("35: ")));
			Assert.StartsWith ("38: ", commands.Last ());
		}

		[Fact]
		public void StxPrinterOnASerialPortPrintsTheFinalizedSalesReceipt ()
		{
			using SerialPty port = new SerialPty ();
			// The driver gets the slave path as its serial port, and port.Stx collects the
			// commands it sends.
			AddDevice ("DeviceDrivers.FiscalPrinterDriver2", (ConnectParameters.SerialPort, port.SlavePath), (ConnectParameters.BaudRate, 9600),
				(ConnectParameters.TextCharsPerLine, 34), (ConnectParameters.Encoding, 1251), (ConnectParameters.OperatorPassword, "7"));

			BusinessDomain.DeviceManager.FinalizeOperation (SaleWithReceipt ());

			string [] commands = port.Stx.Commands;
			// The whole exchange must be exactly these six command codes, in this order.
			Assert.Equal (new [] { "20", "30", "31", "31", "35", "36" }, commands.Select (c => c.Substring (0, 2)));
			// The 7 here is the operator password set above.
			Assert.Equal ("30: 1,7,1", commands [1]);
			// Names are padded to 36 characters, followed by the price with two decimals and the
			// quantity with three: 1.50*2.000 for the two breads.
			Assert.Equal ("31: " + "Bread".PadRight (36) + ",1,1.50*2.000", commands [2]);
			Assert.Equal ("31: " + "Milk".PadRight (36) + ",1,2.00*1.000", commands [3]);
			// The 5.00 paid is right-aligned in a field of ten characters.
			Assert.Equal ("35: 0;0;      5.00;", commands [4]);
		}

		[Fact]
		public void SerialDriverBasicWithoutALineWidthPrintsTheReceiptOnTheEmulatorsSerialPort ()
		{
			// This emulator is not started on a network port; StartSerial returns the serial port
			// path given to the driver.
			DeviceEmulatorHost emulator = new DeviceEmulatorHost (EmulatorMode.Fiscal, 0);
			emulators.Add (emulator);
			// Its settings ask for no line width, which its base reads at connecting.
			AddDevice ("DeviceDrivers2.SerialDriverBasic", (ConnectParameters.SerialPort, emulator.StartSerial ()), (ConnectParameters.BaudRate, 115200),
				(ConnectParameters.Encoding, 866));

			BusinessDomain.DeviceManager.FinalizeOperation (SaleWithReceipt ());

			string [] commands = emulator.Commands.SkipWhile (c => !c.StartsWith ("30: ")).ToArray ();
			Assert.Equal (new [] { "Bread", "Milk" }, commands.Where (c => c.StartsWith ("31: ")).Select (c => c.Substring (4).Split ('\t') [0]));
			Assert.StartsWith ("38: ", commands.Last ());
		}

		[Fact]
		public void ReceiptThePrinterRefusedIsPrintedOnceTheUserTriesAgain ()
		{
			DeviceEmulatorHost emulator = FiscalPrinter ("DeviceDrivers.EthernetFiscalDriver2");
			FinalizeOperationOptions options = SaleWithReceipt ();
			// Every frame will be refused, so the first FinalizeOperation inside the retry call
			// fails.
			emulator.NakNext = 100;
			int attempts = 0;
			bool done = false;

			// Started on the GUI thread because the retry call shows a modal question and waits
			// for its answer.
			Gui.Start (() => {
				BusinessDomain.DeviceManager.TryReceiptPrinterCommand (r => {
					attempts++;
					BusinessDomain.DeviceManager.FinalizeOperation (options);
				}, true, MessageButtons.All);
				done = true;
			});
			Gui.WaitFor (() => DialogBase.TopWindow is Dialog);
			// While the question is open, only the first attempt has run and nothing has been
			// printed.
			Assert.Equal (1, attempts);
			Assert.Empty (emulator.Commands);
			// The emulator accepts frames again before the test answers Yes.
			emulator.NakNext = 0;
			Gui.Run (() => ((Dialog) DialogBase.TopWindow).Respond (ResponseType.Yes));
			Gui.WaitFor (() => done);

			// Answering Yes ran the action a second time, and that attempt printed exactly one
			// receipt.
			Assert.Equal (2, attempts);
			Assert.Single (emulator.Commands, c => c.StartsWith ("38: "));
		}

		public override void Dispose ()
		{
			// Devices are disconnected before the emulators they talk to are disposed.
			Manager.DisconnectAll ();
			foreach (DeviceEmulatorHost emulator in emulators)
				emulator.Dispose ();
			base.Dispose ();
		}
	}
}
