/*
 * Receipt printer driver that inherits ReceiptPrinterDriver's connect, logo handling and
 * GetModelInfo support, replacing only the attributes and the single supported model.
 */
using ValtaTro.Addins;
using App.Text;
using Warehouse.Business.Devices;
using Warehouse.Data;

namespace DeviceDrivers2;

[Extension("/Warehouse/Business/Drivers")]
public class SerialReceiptPrinter : ReceiptPrinterDriver
{
    /// <summary>
    /// Uses the same keys as ReceiptPrinterDriver.GetAttributes, with StringEntry110 at 32 instead
    /// of 48 while StringEntry147 keeps 19200. SlowSerialReceiptPrinter differs from this set only
    /// in its StringEntry147 value of 9600.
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
        serializableDictionary.Add(StringTable.StringEntry147(), 19200);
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
            new DeviceInfo(StringTable.StringEntry846(), StringTable.StringEntry901())
        };
    }
}
