/*
 * Registers a receipt printer driver at the drivers extension path that builds on the base receipt
 * printer driver. It reports a fixed attribute set and a single supported device, and adds
 * SetDateTime to the base command list. Each override calls the base method and then adds its own
 * step, such as sending an extra command string or resetting the receipt document's command
 * strings.
 */
using System.Collections.Generic;

using App.Text;
using ValtaTro.Addins;
using Warehouse.Business.Devices;
using Warehouse.Data;

namespace DeviceDrivers
{
	[Extension("/Warehouse/Business/Drivers")]
	public class ReceiptPrinterDriver3 : ReceiptPrinterDriverBase
	{
		public override List<DeviceCommands> SupportedCommands
		{
			get
			{
				List<DeviceCommands> list = base.SupportedCommands;

				// The returned list is the base set plus SetDateTime.
				list.Add(DeviceCommands.SetDateTime);
				return list;
			}
		}

		/// <summary>
		/// Get device attributes, such as paper width,
		/// and maximum lines per receipts
		/// </summary>
		/// <returns>Device attributes</returns>
		public override SerializableDictionary<string, object> GetAttributes()
		{
			// A fresh dictionary is built on every call, so no base attributes carry over.
			SerializableDictionary<string, object> attributes = new SerializableDictionary<string, object>();

			attributes.Add(StringTable.StringEntry146(), true);
			attributes.Add(StringTable.StringEntry148(), true);
			attributes.Add(StringTable.StringEntry373(), true);
			attributes.Add(StringTable.StringEntry374(), 4);
			attributes.Add(StringTable.StringEntry375(), true);
			attributes.Add(StringTable.StringEntry10(), true);
			attributes.Add(StringTable.StringEntry154(), true);
			attributes.Add(StringTable.StringEntry147(), 115200);

			attributes.Add(StringTable.StringEntry110(), 48);
			attributes.Add(StringTable.StringEntry111(), StringTable.StringEntry112());
			attributes.Add(StringTable.StringEntry113(), false);
			attributes.Add(StringTable.StringEntry108(), true);
			attributes.Add(StringTable.StringEntry114(), true);
			return attributes;
		}

		public override DeviceInfo[] GetSupportedDevices()
		{
			DeviceInfo[] devices;

			devices = new DeviceInfo[1];
			devices[0] = new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry856());
			return (devices);
		}

		public override void PrintTitleNonFiscal(string title)
		{
			// This string is sent before the base method prints the title.
			SendMessage(GetTextBytes(StringTable.StringEntry857()));
			base.PrintTitleNonFiscal(title);
		}

		public override void PaperCut()
		{
			// Feed an extra line or two
			for (int count = 0; count < linesBeforePaperCut; ++count)
			{
				// The feed string is sent once per linesBeforePaperCut. With a value of 2 it is
				// sent twice before the cut; with 0 or less the cut is sent at once.
				SendMessage(GetTextBytes(StringTable.StringEntry206()));
			}
			SendMessage(GetTextBytes(StringTable.StringEntry858()));
		}

		public override void Connect(ConnectParametersCollection parameters)
		{
			base.Connect(parameters);
			// Assigned after base.Connect, so this value replaces any paper cut command the base
			// set.
			receiptDocument.CmdPaperCut = StringTable.StringEntry858();
		}


		public override void CloseNonFiscal()
		{
			base.CloseNonFiscal();

			// Set after the base close so that the next document uses these logo and cut commands.
			receiptDocument.CmdLogo = StringTable.StringEntry859();
			receiptDocument.CmdPaperCut = StringTable.StringEntry858();
		}

	}
}
