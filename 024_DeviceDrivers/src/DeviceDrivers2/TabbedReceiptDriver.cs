/*
 * Registers a receipt printer driver that shifts the printed text right by a left margin. Before
 * each message it sends a tab position and a tab character, halving the margin while double height
 * is active.
 */
using App.Text;
using DeviceDrivers;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Data;
using Addins = ValtaTro.Addins;

namespace DeviceDrivers2
{
	[Addins.Extension("/Warehouse/Business/Drivers")]
	public class TabbedReceiptDriver: ReceiptPrinterDriver3
	{
		private int leftTab;
		private bool doubleSize;

		public override DeviceInfo[] GetSupportedDevices()
		{
			return new DeviceInfo[] {
				new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry899()),
			};
		}

		/// <summary>
		/// The margin is half the gap between 68 columns and the configured width, using integer
		/// division. A width of 48 or 47 both give 10. TextCharsPerLine is set after base.Connect,
		/// so this value is the one kept.
		/// </summary>
		public override void Connect(ConnectParametersCollection connectParameters)
		{
			leftTab = (68 - (int)connectParameters[ConnectParameters.TextCharsPerLine]) / 2;

			base.Connect(connectParameters);
			
			TextCharsPerLine = (int)connectParameters[ConnectParameters.TextCharsPerLine];
		}

		/// <summary>
		/// Each message is preceded by 0x1B 0x44, the margin (halved when doubleSize is set), a
		/// terminating 0, and then byte 9 (a tab character). For example, a margin of 10 becomes 5
		/// in double size.
		/// </summary>
		protected override void SendMessage(params byte[] packedCommand)
		{
			if (!doubleSize) {
				base.SendMessage(new byte[] { 0x1b, 0x44, (byte)leftTab, 0 });	
			} else {
				base.SendMessage(new byte[] { 0x1b, 0x44, (byte)(leftTab / 2), 0 });
			}
			
			base.SendMessage(new byte[] { 9 });
			base.SendMessage(0, packedCommand);
		}

		/// <summary>
		/// Only doubleHeight controls the halved margin; doubleWidth is passed on to the base
		/// unchanged.
		/// </summary>
		public override void SetDoubleSize(bool doubleHeight, bool doubleWidth)
		{
			doubleSize = doubleHeight;
			base.SetDoubleSize(doubleHeight, doubleWidth);
		}

		/// <summary>
		/// Sends an extra tab byte straight through the base SendMessage before the fiscal text.
		/// </summary>
		public override void PrintTextFiscal(string text)
		{
			base.SendMessage(new byte[] { 9 });
			base.PrintTextFiscal(text);
		}
	}
}
