/*
 * Second fiscal driver variant, registered under the same extension path as ExtendedFiscalDriver.
 * It differs only in configuration: an attribute set without entries 154 and 107 and with entry
 * 110 at 34, two supported device entries, and GetTotals added to the command list. All receipt
 * handling is inherited from FiscalPrinterDriver2.
 */
using ValtaTro.Addins;
using Warehouse.Data;
using Warehouse.Business.Devices;
using System.Collections.Generic;
using App.Text;
using DeviceDrivers;

namespace DeviceDrivers2
{
    [Extension("/Warehouse/Business/Drivers")]
    public class StandardFiscalDriver : FiscalPrinterDriver2
    {
        public override SerializableDictionary<string, object> GetAttributes()
        {
            SerializableDictionary<string, object> attributes = new SerializableDictionary<string, object>();
            attributes.Add(StringTable.StringEntry146(), true);
            attributes.Add(StringTable.StringEntry2(), true);
            attributes.Add(StringTable.StringEntry3(), StringTable.StringEntry197());
            attributes.Add(StringTable.StringEntry148(), true);
            attributes.Add(StringTable.StringEntry147(), 115200);
            attributes.Add(StringTable.StringEntry110(), 34);
            attributes.Add(StringTable.StringEntry11(), 1251);
            attributes.Add(StringTable.StringEntry155(), true);
            attributes.Add(StringTable.StringEntry108(), true);
            attributes.Add(StringTable.StringEntry114(), true);
            return attributes;
        }

        public override DeviceInfo[] GetSupportedDevices()
        {
            return new DeviceInfo[] 
			{
				new DeviceInfo(StringTable.StringEntry893(), StringTable.StringEntry894()),
                new DeviceInfo(StringTable.StringEntry846(), StringTable.StringEntry895())
			};
        }

        /// <summary>
        /// GetTotals is appended to the base list. List.Add does not check for duplicates, so it
        /// would appear twice if the base already included it.
        /// </summary>
        public override List<DeviceCommands> SupportedCommands
        {
            get
            {
                List<DeviceCommands> commands = base.SupportedCommands;
                commands.Add(DeviceCommands.GetTotals);
                return commands;
            }
        }
    }
}
