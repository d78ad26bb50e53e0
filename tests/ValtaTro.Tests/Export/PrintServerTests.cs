/*
 * Sets up a network receipt printer named Kitchen that points at a raw emulator, plus a soup item
 * in group S1. It writes one queued order into the application log under the source PrintServer1.
 * It then enables the print server at logical address 1, polling every 1, and builds its status
 * widget. The test spins until the emulator has received the order and the PrintServer1 log
 * entries are gone. Dispose pauses, disconnects the devices and only then disposes the emulator.
 */
extern alias app026;
using System.Linq;
using System.Text;
using System.Threading;
using app026::App.Export;
using DeviceEmulator;
using ValtaTro.Tests.Presentation;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Business.Entities;
using Warehouse.Data;
using Xunit;

namespace ValtaTro.Tests.Export
{
	/// <summary>026's print server: the receipts another station queues in the log, printed here.</summary>
	public class PrintServerTests : DatabaseTest
	{
		/// <summary>
		/// Port 0 lets the emulator take a free port, which is read back from printer.Port when the
		/// device is set up.
		/// </summary>
		private readonly DeviceEmulatorHost printer = new DeviceEmulatorHost (EmulatorMode.Raw, 0);

		[Fact]
		public void AQueuedKitchenOrderIsPrintedOnTheKitchenPrinterAndLeavesTheLog ()
		{
			printer.Start ();
			DeviceManager devices = (DeviceManager) BusinessDomain.DeviceManager;
			devices.Devices.Add (new DeviceSettings { Name = "Kitchen", Driver = "DeviceDrivers2.NetworkReceiptPrinter",
				Parameters = { ["NetworkAddress"] = "127.0.0.1", ["NetworkPort"] = printer.Port.ToString () } });
			devices.SaveDevices ();
			// The group code S1 is the same value carried in the queued message's fields.
			ItemsGroup soups = new ItemsGroup { Code = "S1", Name = "Soups" }.CommitChanges ();
			new Item { Name = "Soup", Code = "SP", GroupId = soups.Id, PriceOut = 5 }.CommitChanges ();
			// The header's command sits at offset 21 ("SO": a sale order); field 7 is not "1", so the kitchen prints only.
			string [] fields = { new string ('0', 21) + "SO", "Guest", "", "admin", "", "Default location", "", "0", "",
				"Soup", "no salt", "2", "5", "S1", "" };
			// The fields are joined with \x01 and the message ends with \r. MessageSource
			// PrintServer1 is also the source whose entries must be gone by the end.
			BusinessDomain.DataAccessProvider.AddUpdateObject ("applicationlog", new ApplicationLogEntry {
				Message = string.Join ("\x01", fields) + "\r", TimeStamp = BusinessDomain.Now, MessageSource = "PrintServer1" });
			PrintServerConfig config = PrintServerConfig.GetInstance ();
			config.PrintServerEnabled = true;
			config.PrintServerLogicalAddress = 1;
			config.PrintServerPollInterval = 1;

			PrintServerStatusWidget widget = new PrintServerStatusWidget ();
			// Reading widget.Widget builds the status widget; the discard keeps the getter call,
			// and Refresh runs on the GUI thread.
			Gui.Run (() => { _ = widget.Widget; widget.Refresh (); });
			string printed () => Encoding.UTF8.GetString (printer.Received);
			// Spins for up to 10000 ms until both are true: the note "no salt" has reached the
			// emulator, and no PrintServer1 entry is left in the log.
			bool done = SpinWait.SpinUntil (() => printed ().Contains ("no salt") && InternalLogEntry.GetAll ("PrintServer1").Count == 0, 10000);
			// The server is switched off before any assertion, so a failing assertion does not
			// leave it enabled.
			config.PrintServerEnabled = false;

			// On failure, everything the emulator received is shown.
			Assert.True (done, printed ());
			Assert.Contains ("Kitchen order", printed ());
			Assert.Contains ("2 x Soup", printed ());
		}

		public override void Dispose ()
		{
			// After the pause, devices are disconnected before the emulator goes away, and the
			// base cleanup runs last.
			Thread.Sleep (1500);
			((DeviceManager) BusinessDomain.DeviceManager).DisconnectAll ();
			printer.Dispose ();
			base.Dispose ();
		}
	}
}
