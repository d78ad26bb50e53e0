/*
 * Variant of SerialFiscalPrinter that inherits its connect, initialize, status parsing and
 * receipt-opening behaviour. It replaces only the attribute set and the model list.
 */
using ValtaTro.Addins;
using App.Text;
using DeviceDrivers;
using Warehouse.Business.Devices;
using Warehouse.Data;
using Warehouse.Hardware;

namespace DeviceDrivers2;

[Extension("/Warehouse/Business/Drivers")]
internal class HighSpeedSerialFiscalPrinter : SerialFiscalPrinter
{
    /// <summary>
    /// Repeats every entry of the base GetAttributes with the same keys and values except
    /// StringEntry147, which is 115200 instead of 9600. The base method is not called, so any
    /// change to the base entries has to be copied here by hand.
    /// </summary>
    public override SerializableDictionary<string, object> GetAttributes()
    {
        SerializableDictionary<string, object> serializableDictionary = new SerializableDictionary<string, object>();
        serializableDictionary.Add(StringTable.StringEntry146(), true);
        serializableDictionary.Add(StringTable.StringEntry2(), true);
        serializableDictionary.Add(StringTable.StringEntry3(), StringTable.StringEntry197());
        serializableDictionary.Add(StringTable.StringEntry148(), true);
        serializableDictionary.Add(StringTable.StringEntry147(), 115200);
        serializableDictionary.Add(StringTable.StringEntry110(), 28);
        serializableDictionary.Add(StringTable.StringEntry10(), true);
        serializableDictionary.Add(StringTable.StringEntry11(), 1251);
        serializableDictionary.Add(StringTable.StringEntry155(), true);
        serializableDictionary.Add(StringTable.StringEntry108(), true);
        serializableDictionary.Add(StringTable.StringEntry114(), true);
        return serializableDictionary;
    }

    public override DeviceInfo[] GetSupportedDevices()
    {
        // Two models, replacing rather than extending the base list of four.
        return new DeviceInfo[2]
        {
            new DeviceInfo(StringTable.StringEntry391(), StringTable.StringEntry890()),
            new DeviceInfo(StringTable.StringEntry391(), StringTable.StringEntry891())
        };
    }
}
