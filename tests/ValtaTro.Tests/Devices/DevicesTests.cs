using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using DeviceEmulator;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Business.Entities;
using Warehouse.Business.Restaurant.Waiter;
using Warehouse.Data;
using Xunit;

namespace ValtaTro.Tests.Devices
{
	/// <summary>The device manager and the drivers of 021 and 022, against the device emulator on 127.0.0.1.</summary>
	public class DevicesTests : DatabaseTest
	{
		/// <summary>
		/// Every emulator started by Emulator, so that Dispose can stop each one even when a test
		/// fails.
		/// </summary>
		private readonly List<DeviceEmulatorHost> emulators = new List<DeviceEmulatorHost> ();

		private DeviceEmulatorHost Emulator (EmulatorMode mode)
		{
			// Port 0 is passed, and the tests read the actual port from Port. The strings "1234"
			// and "4321" match AddEcr's admin password and the PIN used by the passing ECR tests.
			DeviceEmulatorHost emulator = new DeviceEmulatorHost (mode, 0, "1234", "4321");
			emulator.Start ();
			emulators.Add (emulator);
			return emulator;
		}

		/// <summary>
		/// Cast to the concrete DeviceManager for members the tests need: Devices, SaveDevices,
		/// DriverTypes, DisconnectAll and ConnectDevice.
		/// </summary>
		private static DeviceManager Manager => (DeviceManager) BusinessDomain.DeviceManager;

		/// <summary>
		/// Each parameter is stored as a string under its enum name; for example (NetworkPort,
		/// 9100) becomes Parameters["NetworkPort"] = "9100". The device is saved straight away, so
		/// a restart reads it back.
		/// </summary>
		private static DeviceSettings AddDevice (string driver, params (ConnectParameters key, object value) [] parameters)
		{
			DeviceSettings device = new DeviceSettings { Name = driver, Driver = driver };
			foreach (var (key, value) in parameters)
				device.Parameters [key.ToString ()] = Convert.ToString (value);
			Manager.Devices.Add (device);
			Manager.SaveDevices ();
			return device;
		}

		private static DeviceSettings AddEcr (int port, string pin)
		{
			// The admin password and operator 3 are fixed, and only the operator PIN varies
			// between tests.
			return AddDevice ("EcrFiscal.EcrPrinterDriver", (ConnectParameters.NetworkAddress, "127.0.0.1"), (ConnectParameters.NetworkPort, port),
				(ConnectParameters.AdminPassword, "1234"), (ConnectParameters.Password, pin), (ConnectParameters.OperatorID, 3));
		}

		[Fact]
		public void ManagerIsSetAtStartWithTheRegisteredDriversAndKeepsTheDevices ()
		{
			// DriverTypes must list drivers from both 021 and 022, and the two generic drivers
			// must come from the 022_DeviceDrivers assembly.
			Assert.Contains (Manager.DriverTypes, n => n.Type.FullName == "EcrFiscal.EcrPrinterDriver");
			Assert.Contains (Manager.DriverTypes, n => n.Type.FullName == "DeviceDrivers.EthernetDriver" && n.Type.Assembly.GetName ().Name == "022_DeviceDrivers");
			Assert.Contains (Manager.DriverTypes, n => n.Type.FullName == "DeviceDrivers.SerialDriver" && n.Type.Assembly.GetName ().Name == "022_DeviceDrivers");

			AddDevice ("DeviceDrivers.EthernetDriver", (ConnectParameters.NetworkPort, 9100));
			// Start reloads the configuration and database, and the device saved before it must
			// come back with its parameter as a string.
			Start ();
			Assert.Equal ("9100", Assert.Single (Manager.Devices).Parameters ["NetworkPort"]);
		}

		[Fact]
		public void WaiterOrderIsPrintedOnTheTcpDevice ()
		{
			DeviceEmulatorHost printer = Emulator (EmulatorMode.Raw);
			AddDevice ("DeviceDrivers.EthernetDriver", (ConnectParameters.NetworkAddress, "127.0.0.1"), (ConnectParameters.NetworkPort, printer.Port),
				(ConnectParameters.Encoding, 1251));
			Location table = new Location { Name = "Стол 4" }.CommitChanges ();
			Item soup = new Item { Name = "Soup", PriceOut = 5 }.CommitChanges ();

			WaiterSaveResult result = WaiterService.Save (1, new WaiterSaveRequest { TableId = table.Id, Lines = new List<WaiterLine> {
				new WaiterLine { ItemId = soup.Id, Quantity = 2 } } }, true, WaiterOrderingMode.Office);
			BusinessDomain.DeviceManager.FinalizeOperation (result.Print);

			// The driver is expected to send the title, a newline, the text and a newline, with
			// nothing else.
			byte [] expected = Encoding.GetEncoding (1251).GetBytes (result.Print.Title + "\n" + result.Print.Text + "\n");
			Assert.True (SpinWait.SpinUntil (() => printer.Received.Length >= expected.Length, 5000));
			Assert.Equal (expected, printer.Received);
			Assert.Contains ((byte) 0xD1, printer.Received); // "С" in code page 1251
			Assert.Contains ("Soup", result.Print.Text);
		}

		[Fact]
		public void NetworkReceiptPrinterPrintsTheOrderInEscPos ()
		{
			DeviceEmulatorHost printer = Emulator (EmulatorMode.Raw);
			AddDevice ("DeviceDrivers2.NetworkReceiptPrinter", (ConnectParameters.NetworkAddress, "127.0.0.1"), (ConnectParameters.NetworkPort, printer.Port),
				(ConnectParameters.Header, "Shop"), (ConnectParameters.LinesBeforePaperCut, 2));

			BusinessDomain.DeviceManager.FinalizeOperation (new FinalizeOperationOptions { Title = "Table 5", Text = "Soup x 2\n" });

			// The byte order expected: the leading four bytes, the Header line, ESC ! 0x30 before
			// the title, ESC ! 0x00 after it, then the text.
			var expected = new List<byte> { 0x1C, 0x70, 0x01, 0x00 };
			expected.AddRange (Encoding.ASCII.GetBytes ("Shop\n"));
			expected.AddRange (new byte [] { 0x1B, 0x21, 0x30 });
			expected.AddRange (Encoding.ASCII.GetBytes ("Table 5\n"));
			expected.AddRange (new byte [] { 0x1B, 0x21, 0x00 });
			// The two extra newlines after "Soup x 2\n" match LinesBeforePaperCut = 2.
			expected.AddRange (Encoding.ASCII.GetBytes ("Soup x 2\n\n\n"));
			Assert.True (SpinWait.SpinUntil (() => printer.Received.Length >= expected.Count, 5000));
			Assert.Equal (expected, printer.Received);
		}

		[Fact]
		public void PrintAfterTheDeviceDroppedTheConnectionConnectsAgain ()
		{
			DeviceEmulatorHost printer = Emulator (EmulatorMode.Raw);
			AddDevice ("DeviceDrivers.EthernetDriver", (ConnectParameters.NetworkAddress, "127.0.0.1"), (ConnectParameters.NetworkPort, printer.Port));
			BusinessDomain.DeviceManager.FinalizeOperation (new FinalizeOperationOptions { Text = "first" });
			// "first\n" is 6 bytes, so reaching 6 means the first print has fully arrived.
			Assert.True (SpinWait.SpinUntil (() => printer.Received.Length == 6, 5000));

			printer.DropConnections ();
			// This pause lets the drop take effect before the second print, so the driver meets a
			// dead connection.
			Thread.Sleep (100);
			BusinessDomain.DeviceManager.FinalizeOperation (new FinalizeOperationOptions { Text = "second" });

			// 13 bytes is "first\nsecond\n", so the second print arrived on a new connection, with
			// nothing lost or repeated.
			Assert.True (SpinWait.SpinUntil (() => printer.Received.Length == 13, 5000));
			Assert.Equal ("first\nsecond\n", Encoding.UTF8.GetString (printer.Received));
		}

		[Fact]
		public void SerialDevicePassesTheBytes ()
		{
			using SerialPty port = new SerialPty ();
			// The driver is named with its assembly as well as its type name.
			AddDevice ("DeviceDrivers.SerialDriver, 022_DeviceDrivers", (ConnectParameters.SerialPort, port.SlavePath), (ConnectParameters.BaudRate, 9600));

			BusinessDomain.DeviceManager.FinalizeOperation (new FinalizeOperationOptions { Title = "Order 7", Text = "1 x Tea" });

			byte [] expected = Encoding.UTF8.GetBytes ("Order 7\n1 x Tea\n");
			Assert.True (SpinWait.SpinUntil (() => port.Received.Length >= expected.Length, 5000));
			Assert.Equal (expected, port.Received);
		}

		[Fact]
		public void BothScalesGiveTheWeightOnThem ()
		{
			using SerialPty scale = new SerialPty { Weight = 1.25 };
			DeviceSettings device = AddDevice ("DeviceDrivers.SerialScaleDriver", (ConnectParameters.SerialPort, scale.SlavePath), (ConnectParameters.BaudRate, 9600));
			Assert.True (BusinessDomain.DeviceManager.ElectronicScaleConnected);
			Assert.Equal (1.25, BusinessDomain.DeviceManager.GetWeightFromElectronicScale (3));

			// The same saved device is switched to the other scale driver. It is disconnected
			// first, so the next reading goes through the switched driver.
			Manager.DisconnectAll ();
			device.Driver = "DeviceDrivers.HexSerialScaleDriver";
			scale.Weight = 0.732;
			Assert.Equal (0.732, BusinessDomain.DeviceManager.GetWeightFromElectronicScale (3));
			// After the hex driver's reading, Received must hold exactly these three bytes.
			Assert.Equal (new byte [] { 0x0A, 0x0D, 0xAA }, scale.Received);
		}

		[Fact]
		public void NeitherScaleMakesUpAWeightWhenItGivesNoReading ()
		{
			using SerialPty scale = new SerialPty (answering: false);
			DeviceSettings device = AddDevice ("DeviceDrivers.SerialScaleDriver", (ConnectParameters.SerialPort, scale.SlavePath), (ConnectParameters.BaudRate, 9600));
			Assert.Throws<HardwareErrorException> (() => BusinessDomain.DeviceManager.GetWeightFromElectronicScale (3));

			Manager.DisconnectAll ();
			device.Driver = "DeviceDrivers.HexSerialScaleDriver";
			Assert.Throws<HardwareErrorException> (() => BusinessDomain.DeviceManager.GetWeightFromElectronicScale (3));
		}

		[Fact]
		public void CustomerDisplayShowsTheItemOnTwoLines ()
		{
			using SerialPty display = new SerialPty ();
			AddDevice ("DeviceDrivers2.DisplayDriver", (ConnectParameters.SerialPort, display.SlavePath), (ConnectParameters.BaudRate, 9600));

			BusinessDomain.DeviceManager.DisplayNameQttyPrice ("Soup", 2, 4.5);

			// The expected bytes are a control prefix, the name, a second control sequence, then
			// quantity and price on the second line, with 4.5 written as "4.50".
			var expected = new List<byte> { 0x0C, 0x0D, 0x0B };
			expected.AddRange (Encoding.ASCII.GetBytes ("Soup"));
			expected.AddRange (new byte [] { 0x0D, 0x0B, 0x0A });
			expected.AddRange (Encoding.ASCII.GetBytes ("2 x             4.50"));
			Assert.True (SpinWait.SpinUntil (() => display.Received.Length >= expected.Count, 5000));
			Assert.Equal (expected, display.Received);
		}

		[Fact]
		public void DeviceThatCantBeReachedGivesTheDriversErrorToTheUser ()
		{
			// A listener on port 0 gets a free port and is stopped at once, so nothing is
			// listening there when the driver connects.
			System.Net.Sockets.TcpListener closed = new System.Net.Sockets.TcpListener (System.Net.IPAddress.Loopback, 0);
			closed.Start ();
			int port = ((System.Net.IPEndPoint) closed.LocalEndpoint).Port;
			closed.Stop ();
			AddDevice ("DeviceDrivers.EthernetDriver", (ConnectParameters.NetworkAddress, "127.0.0.1"), (ConnectParameters.NetworkPort, port));
			var error = Assert.Throws<HardwareErrorException> (() => BusinessDomain.DeviceManager.FinalizeOperation (new FinalizeOperationOptions { Text = "x" }));
			// The failure carries exactly one error, marked critical, and a message that can be
			// shown to the user.
			Assert.Equal (HardwareErrorSeverity.CriticalError, Assert.Single (error.Error.Errors).Value);
			Assert.False (string.IsNullOrEmpty (error.Message));

			DeviceSettings serial = AddDevice ("DeviceDrivers.SerialDriver", (ConnectParameters.SerialPort, "/dev/no-such-port"), (ConnectParameters.BaudRate, 9600));
			// A path with no device must fail when the device is connected.
			Assert.Throws<HardwareErrorException> (() => Manager.ConnectDevice (serial));
		}

		[Fact]
		public void EcrFiscalReceiptGoesThroughLoginAndTheEncryptedExchange ()
		{
			DeviceEmulatorHost ecr = Emulator (EmulatorMode.Ecr);
			AddEcr (ecr.Port, "4321");

			ICashReceiptPrinterController printer = BusinessDomain.DeviceManager.CashReceiptPrinterDriver;
			// The calls follow this order: status, open fiscal receipt, items, payments, close.
			// The emulator records one JSON receipt per completed exchange.
			printer.GetStatus ();
			printer.OpenFiscal ();
			printer.AddItem ("101", "01.01#Bread", 2, "pcs", 1.5, 3, 0, FiscalPrinterTaxGroup.A);
			printer.AddItem ("102", "Milk", 1, "l", 2, 2, 0, FiscalPrinterTaxGroup.B);
			printer.Payment (4, BasePaymentType.Cash, null);
			printer.Payment (1, BasePaymentType.Card, null);
			printer.CloseFiscal ();

			var receipt = System.Text.Json.Nodes.JsonNode.Parse (Assert.Single (ecr.Receipts));
			var items = receipt ["items"].AsArray ();
			// "01.01#Bread" is split at '#': "01.01" becomes adgCode and "Bread" becomes
			// productName.
			Assert.Equal (new [] { "Bread", "Milk" }, items.Select (i => (string) i ["productName"]));
			Assert.Equal ("01.01", (string) items [0] ["adgCode"]);
			// Tax groups A and B map to departments 1 and 2.
			Assert.Equal (new [] { 1, 2 }, items.Select (i => (int) i ["dep"]));
			Assert.Equal (101, (int) items [0] ["productCode"]);
			// Cash 4 and card 1 are reported as separate amounts.
			Assert.Equal (4m, (decimal) receipt ["paidAmount"]);
			Assert.Equal (1m, (decimal) receipt ["paidAmountCard"]);
			Assert.Equal (2, (int) receipt ["mode"]);
		}

		[Fact]
		public void EcrReceiptAfterAReconnectLogsInAgain ()
		{
			DeviceEmulatorHost ecr = Emulator (EmulatorMode.Ecr);
			AddEcr (ecr.Port, "4321");
			ICashReceiptPrinterController printer = BusinessDomain.DeviceManager.CashReceiptPrinterDriver;
			printer.GetStatus ();
			((DriverBase) printer).Disconnect ();

			printer.GetStatus ();
			printer.OpenFiscal ();
			printer.AddItem ("101", "Bread", 1, "pcs", 1.5, 1.5, 0, FiscalPrinterTaxGroup.A);
			printer.Payment (1.5, BasePaymentType.Cash, null);
			printer.CloseFiscal ();

			// The receipt still arrives, which shows the fresh login worked.
			Assert.Single (ecr.Receipts);
		}

		[Fact]
		public void EcrRefusingTheOperatorsPinIsAHardwareError ()
		{
			DeviceEmulatorHost ecr = Emulator (EmulatorMode.Ecr);
			// PIN 1111 differs from the emulator's 4321, so login is refused.
			AddEcr (ecr.Port, "1111");

			Assert.Throws<HardwareErrorException> (() => BusinessDomain.DeviceManager.CashReceiptPrinterDriver.GetStatus ());
			// No receipt may be recorded once login is refused.
			Assert.Empty (ecr.Receipts);
		}

		public override void Dispose ()
		{
			// Devices are disconnected before their emulators stop, and both happen before
			// base.Dispose deinitializes the domain and deletes the folder.
			Manager.DisconnectAll ();
			foreach (DeviceEmulatorHost emulator in emulators)
				emulator.Dispose ();
			base.Dispose ();
		}
	}
}
