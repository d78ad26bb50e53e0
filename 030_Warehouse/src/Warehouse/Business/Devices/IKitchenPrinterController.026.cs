using System.Collections.Generic;
using Warehouse.Data;

namespace Warehouse.Business.Devices
{
	/// <summary>What 026's receipt exporter asks of a printer of free text: its line width and commands.</summary>
	public partial interface IKitchenPrinterController
	{
		int TextCharsPerLine => 40;

		List<DeviceCommands> SupportedCommands => new List<DeviceCommands> ();

		/// <summary>Feeds the paper (a printer that lists <see cref="DeviceCommands.PrinterPaperFeed"/>).</summary>
		void PaperFeed ()
		{
		}
	}
}
