/*
 * Receipt printer driver on ReceiptPrinterDriver that keeps the base connect and logo handling and
 * supplies its own attributes and one supported model.
 */
using ValtaTro.Addins;
using App.Text;
using Warehouse.Business.Devices;
using Warehouse.Data;

namespace DeviceDrivers2;

[Extension("/Warehouse/Business/Drivers")]
public class SlowSerialReceiptPrinter : ReceiptPrinterDriver
{
    /// <summary>
    /// Matches SerialReceiptPrinter's attributes except StringEntry147, which is 9600 here instead
    /// of 19200. StringEntry110 is 32 rather than the base 48.
    /// </summary>
    public override SerializableDictionary<string, object> GetAttributes()
    {
        SerializableDictionary<string, object> serializableDictionary = new SerializableDictionary<string, object>();
        serializableDictionary.Add(StringTable.StringEntry146(), true);
        serializableDictionary.Add(StringTable.StringEntry148(), true);
        serializableDictionary.Add(StringTable.StringEntry373(), true);
        serializableDictionary.Add(StringTable.StringEntry374(), 4);
        serializableDictionary.Add(StringTable.StringEntry375(), true);
        serializableDictionary.Add(StringTable.StringEntry10(), true);
        serializableDictionary.Add(StringTable.StringEntry154(), true);
        serializableDictionary.Add(StringTable.StringEntry147(), 9600);
        serializableDictionary.Add(StringTable.StringEntry110(), 32);
        serializableDictionary.Add(StringTable.StringEntry111(), StringTable.StringEntry112());
        serializableDictionary.Add(StringTable.StringEntry113(), false);
        serializableDictionary.Add(StringTable.StringEntry108(), true);
        serializableDictionary.Add(StringTable.StringEntry114(), true);
        return serializableDictionary;
    }

    public override DeviceInfo[] GetSupportedDevices()
    {
        // One model, replacing the base list of two.
        return new DeviceInfo[1]
        {
            new DeviceInfo(StringTable.StringEntry846(), StringTable.StringEntry900())
        };
    }
}
