extern alias app026;
using System.Data;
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
		private readonly DeviceEmulatorHost printer = new DeviceEmulatorHost (EmulatorMode.Raw, 0);

		[Fact]
		public void AReportsRowsArePrintedAsKeyAndValueLinesOnTheOrderPrinter ()
		{
			printer.Start ();
			DeviceManager devices = (DeviceManager) BusinessDomain.DeviceManager;
			devices.Devices.Add (new DeviceSettings { Name = "Orders", Driver = "DeviceDrivers2.NetworkReceiptPrinter",
				Parameters = { ["NetworkAddress"] = "127.0.0.1", ["NetworkPort"] = printer.Port.ToString () } });
			devices.SaveDevices ();
			DataTable table = new DataTable ("Sales by item");
			table.Columns.Add ("Item");
			table.Columns.Add ("Quantity");
			table.Rows.Add ("Coffee", "12");
			table.Rows.Add ("Tea", "5");

			ReceiptExporter exporter = new ReceiptExporter ();
			Gui.Run (() => {
				exporter.GetCustomWidget (table);
				exporter.Export (null, false, false, null, null, new DataExchangeSet ("Sales by item", table));
			});

			string printed () => Encoding.UTF8.GetString (printer.Received);
			Assert.True (SpinWait.SpinUntil (() => printed ().Contains ("Tea") && printed ().Contains ("5"), 5000), printed ());
			Assert.Contains ("Sales by item", printed ());
			Assert.Matches ("Coffee +12\n", printed ());
		}

		public override void Dispose ()
		{
			((DeviceManager) BusinessDomain.DeviceManager).DisconnectAll ();
			printer.Dispose ();
			base.Dispose ();
		}
	}
}
