using System;
using System.Collections.Generic;
using System.Linq;
using DeviceEmulator;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Data;
using Xunit;

namespace ValtaTro.Tests.Devices
{
	/// <summary>024's fiscal printers through the device manager, against the emulator's fiscal printer.</summary>
	public class FiscalPrinterTests : DatabaseTest
	{
		/// <summary>
		/// Every emulator a test started, so Dispose can stop each one even when an assertion
		/// failed first.
		/// </summary>
		private readonly List<DeviceEmulatorHost> emulators = new List<DeviceEmulatorHost> ();

		private DeviceEmulatorHost Emulator ()
		{
			// Asked for port 0; the tests read the port actually used back through Port.
			DeviceEmulatorHost emulator = new DeviceEmulatorHost (EmulatorMode.Fiscal, 0);
			emulator.Start ();
			emulators.Add (emulator);
			return emulator;
		}

		private static ICashReceiptPrinterController Printer (string driver, int port)
		{
			DeviceManager manager = (DeviceManager) BusinessDomain.DeviceManager;
			// Driver names the driver type followed by its assembly, as "type, assembly".
			DeviceSettings device = new DeviceSettings { Name = driver, Driver = driver + ", 024_DeviceDrivers" };
			// Parameters are keyed by the enum member's name as a string, not by the enum value.
			device.Parameters [ConnectParameters.NetworkAddress.ToString ()] = "127.0.0.1";
			device.Parameters [ConnectParameters.NetworkPort.ToString ()] = port.ToString ();
			device.Parameters [ConnectParameters.TextCharsPerLine.ToString ()] = "42";
			manager.Devices.Add (device);
			manager.SaveDevices ();
			// The driver is read from the manager only after the new device has been added and
			// saved.
			return manager.CashReceiptPrinterDriver;
		}

		private static void Receipt (ICashReceiptPrinterController printer)
		{
			printer.OpenFiscal ();
			// Two at 1.5 make the 3 that the single cash payment below matches.
			printer.AddItem ("1", "Bread", 2, "pcs", 1.5, 3, 0, FiscalPrinterTaxGroup.B);
			printer.Payment (3, BasePaymentType.Cash, string.Empty);
			printer.CloseFiscal ();
		}

		[Fact]
		public void NibbleFramedPrinterTakesAReceiptOfItsLinesAndPayment ()
		{
			DeviceEmulatorHost emulator = Emulator ();
			Receipt (Printer ("DeviceDrivers.EthernetFiscalDriver2", emulator.Port));

			string [] commands = emulator.Commands;
			// Recorded commands are strings of a code, a colon and a space, then the command's
			// fields separated by tabs.
			Assert.Contains (commands, c => c.StartsWith ("30: "));
			Assert.Contains (commands, c => c.StartsWith ("31: Bread\t"));
			Assert.Contains (commands, c => c.StartsWith ("35: 0\t3.00"));
			// This driver alone is held to an order: its last recorded command must start with 38.
			Assert.StartsWith ("38:", commands.Last ());
		}

		[Fact]
		public void OneByteFramedPrinterTakesAReceiptOfItsLinesAndPayment ()
		{
			DeviceEmulatorHost emulator = Emulator ();
			Receipt (Printer ("DeviceDrivers.EthernetFiscalDriver", emulator.Port));

			string [] commands = emulator.Commands;
			// The one-byte framed driver is checked more loosely: each code must appear, and Bread
			// may sit anywhere in the 31 command.
			Assert.Contains (commands, c => c.StartsWith ("30: "));
			Assert.Contains (commands, c => c.StartsWith ("31: ") && c.Contains ("Bread"));
			Assert.Contains (commands, c => c.StartsWith ("35: "));
			Assert.Contains (commands, c => c.StartsWith ("38: "));
		}

		[Fact]
		public void NonFiscalReceiptTakesALinesDiscountOffItsTotal ()
		{
			DeviceEmulatorHost emulator = Emulator ();
			// The concrete driver type is used for the non-fiscal calls below.
			DeviceDrivers.EthernetFiscalDriver printer = (DeviceDrivers.EthernetFiscalDriver) Printer ("DeviceDrivers.EthernetFiscalDriver", emulator.Port);
			printer.OpenNonFiscal (false);
			printer.PrintTitleNonFiscal ("Bill");
			printer.AddItemNonFiscal ("1", "Bread", 2, "pcs", 10, 20, 15, 0, FiscalPrinterTaxGroup.A, new string [0]);
			printer.CloseNonFiscal ();

			// 2 x 10.00 less 15 % is 17.00 (23.00 when the discount was added).
			Assert.Contains (emulator.Commands, c => c.StartsWith ("2A: ") && c.Contains ("17.00"));
			Assert.DoesNotContain (emulator.Commands, c => c.Contains ("23.00"));
		}

		private static DeviceDrivers.FiscalPrinterDriver2 StxPrinter (SerialPty port, string detailsText = null)
		{
			DeviceManager manager = (DeviceManager) BusinessDomain.DeviceManager;
			DeviceSettings device = new DeviceSettings { Name = "Stx", Driver = "DeviceDrivers.FiscalPrinterDriver2, 024_DeviceDrivers" };
			device.Parameters [ConnectParameters.SerialPort.ToString ()] = port.SlavePath;
			device.Parameters [ConnectParameters.BaudRate.ToString ()] = "9600";
			device.Parameters [ConnectParameters.TextCharsPerLine.ToString ()] = "34";
			// When null, DetailsText is left out of the parameters altogether.
			if (detailsText != null)
				device.Parameters [ConnectParameters.DetailsText.ToString ()] = detailsText;
			manager.Devices.Add (device);
			manager.SaveDevices ();
			return (DeviceDrivers.FiscalPrinterDriver2) manager.CashReceiptPrinterDriver;
		}

		[Fact]
		public void StxKitchenTicketListsAChangedItemsAddedModifiersOnce ()
		{
			using SerialPty port = new SerialPty ();
			DeviceDrivers.FiscalPrinterDriver2 printer = StxPrinter (port);
			printer.OpenNonFiscal (true);
			printer.PrintTitleNonFiscal ("Table 5");
			// The one modifier, Salt, must show up in exactly one command sent.
			printer.AddModifiedItemNonFiscal ("1", "Soup", 1, 2, "pcs", 5, 20, 0, FiscalPrinterTaxGroup.A, new string [0], new [] { "Salt" });
			printer.CloseNonFiscal ();

			Assert.Single (port.Stx.Commands, c => c.Contains ("Salt"));
		}

		[Fact]
		public void StxNonFiscalItemWithAMarkupIsPricedAboveItsPrice ()
		{
			using SerialPty port = new SerialPty ();
			// This template makes the item's line read as its name and price, so the price can be
			// matched as text.
			DeviceDrivers.FiscalPrinterDriver2 printer = StxPrinter (port, "{ItemName} {ItemPrice}");
			printer.OpenNonFiscal (false);
			printer.PrintTitleNonFiscal ("Bill");
			// A discount of -15 works as a 15 % markup: 10.00 × 1.15 = 11.50, the price asserted
			// below.
			printer.AddItemNonFiscal ("1", "Bread", 2, "pcs", 10, 20, -15, 0, FiscalPrinterTaxGroup.A, new string [0]);
			printer.CloseNonFiscal ();

			Assert.Contains (port.Stx.Commands, c => c.Contains ("Bread 11.50"));
		}

		[Fact]
		public void StxCancelWithANonFiscalReceiptOpenClosesNoFiscalReceipt ()
		{
			using SerialPty port = new SerialPty ();
			DeviceDrivers.FiscalPrinterDriver2 printer = StxPrinter (port);
			printer.OpenNonFiscal (false);
			printer.CancelFiscalOperation (out bool _);

			// SkipWhile drops every command before the first one starting with 39; no later
			// command may start with 36.
			Assert.DoesNotContain (port.Stx.Commands.SkipWhile (c => !c.StartsWith ("39")), c => c.StartsWith ("36"));
		}

		[Fact]
		public void FrameTheDeviceRefusesWithNakIsSentAgainAndDoneOnce ()
		{
			DeviceEmulatorHost emulator = Emulator ();
			ICashReceiptPrinterController printer = Printer ("DeviceDrivers.EthernetFiscalDriver2", emulator.Port);
			// The emulator refuses the next two frames, so the driver must resend, and the open
			// command must still be recorded once only.
			emulator.NakNext = 2;
			printer.OpenFiscal ();

			Assert.Single (emulator.Commands, c => c.StartsWith ("30: "));
		}

		[Fact]
		public void PrinterThatNeverAcknowledgesIsAHardwareError ()
		{
			DeviceEmulatorHost emulator = Emulator ();
			ICashReceiptPrinterController printer = Printer ("DeviceDrivers.EthernetFiscalDriver2", emulator.Port);
			// With 100 refusals the driver gives up, raising HardwareErrorException, and the
			// emulator records nothing.
			emulator.NakNext = 100;

			Assert.Throws<HardwareErrorException> (() => printer.OpenFiscal ());
			Assert.Empty (emulator.Commands);
		}

		public override void Dispose ()
		{
			((DeviceManager) BusinessDomain.DeviceManager).DisconnectAll ();
			foreach (DeviceEmulatorHost emulator in emulators)
				emulator.Dispose ();
			base.Dispose ();
		}
	}
}
