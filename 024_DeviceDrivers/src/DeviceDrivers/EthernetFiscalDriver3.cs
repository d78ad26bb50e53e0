/*
 * Registers a driver for one networked fiscal device under the add-in drivers path. It builds on
 * NetworkDriverBase and supplies only two things: a fixed set of attribute values and a single
 * supported-device entry.
 */
using App.Text;
using Warehouse.Business.Devices;
using Warehouse.Data;
using Addins = ValtaTro.Addins;

namespace DeviceDrivers
{
	[Addins.Extension("/Warehouse/Business/Drivers")]
	public class EthernetFiscalDriver3: NetworkDriverBase
	{
		/// <summary>
		/// Builds a new dictionary on every call, so a caller that changes the result does not
		/// affect later calls. The keys come from StringTable, and the values are fixed flags,
		/// numbers and strings.
		/// </summary>
		public override SerializableDictionary<string, object> GetAttributes()
		{
			SerializableDictionary<string, object> result = new SerializableDictionary<string, object>();

			result.Add(StringTable.StringEntry0(), true);
			result.Add(StringTable.StringEntry1(), true);
			result.Add(StringTable.StringEntry373(), true);
			result.Add(StringTable.StringEntry374(), 4);
			result.Add(StringTable.StringEntry375(), true);
			result.Add(StringTable.StringEntry10(), true);
			result.Add(StringTable.StringEntry113(), false);
			result.Add(StringTable.StringEntry154(), true);
			result.Add(StringTable.StringEntry111(), StringTable.StringEntry112());
			result.Add(StringTable.StringEntry110(), 48);
			result.Add(StringTable.StringEntry223(), 9100);
			result.Add(StringTable.StringEntry224(), StringTable.StringEntry854());
			result.Add(StringTable.StringEntry108(), true);
			result.Add(StringTable.StringEntry114(), true);

			return result;
		}

		public override DeviceInfo[] GetSupportedDevices()
		{
			return new DeviceInfo[] {
				new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry855()),
			};
		}
	}
}
