/*
 * Network receipt printer driver on NetworkPrinterDriver that publishes an attribute set and two
 * models, and sets a fixed logo command once after connecting. Unlike FiscalNetworkPrinter it does
 * not override CloseNonFiscal, so the logo command is reassigned only on Connect.
 */
using ValtaTro.Addins;
using App.Text;
using DeviceDrivers;
using Warehouse.Business.Devices;
using Warehouse.Data;
using Warehouse.Hardware;

namespace DeviceDrivers2;

[Extension("/Warehouse/Business/Drivers")]
public class NetworkReceiptPrinter : NetworkPrinterDriver
{
    /// <summary>
    /// A new dictionary per call. The StringEntry224 value here is StringEntry887, and no
    /// StringEntry226 entry is added, unlike the fiscal network driver.
    /// </summary>
    public override SerializableDictionary<string, object> GetAttributes()
    {
        SerializableDictionary<string, object> serializableDictionary = new SerializableDictionary<string, object>();
        serializableDictionary.Add(StringTable.StringEntry0(), true);
        serializableDictionary.Add(StringTable.StringEntry1(), true);
        serializableDictionary.Add(StringTable.StringEntry373(), true);
        serializableDictionary.Add(StringTable.StringEntry374(), 4);
        serializableDictionary.Add(StringTable.StringEntry375(), true);
        serializableDictionary.Add(StringTable.StringEntry10(), true);
        serializableDictionary.Add(StringTable.StringEntry113(), false);
        serializableDictionary.Add(StringTable.StringEntry154(), true);
        serializableDictionary.Add(StringTable.StringEntry111(), StringTable.StringEntry112());
        serializableDictionary.Add(StringTable.StringEntry110(), 48);
        serializableDictionary.Add(StringTable.StringEntry223(), 9100);
        serializableDictionary.Add(StringTable.StringEntry224(), StringTable.StringEntry887());
        serializableDictionary.Add(StringTable.StringEntry108(), true);
        serializableDictionary.Add(StringTable.StringEntry114(), true);
        return serializableDictionary;
    }

    /// <summary>
    /// Both models share the StringEntry846 first argument.
    /// </summary>
    public override DeviceInfo[] GetSupportedDevices()
    {
        return new DeviceInfo[2]
        {
            new DeviceInfo(StringTable.StringEntry846(), StringTable.StringEntry888()),
            new DeviceInfo(StringTable.StringEntry846(), StringTable.StringEntry889())
        };
    }

    /// <summary>
    /// Assigned after base.Connect, so this value is the one left in place once connecting
    /// finishes.
    /// </summary>
    public override void Connect(ConnectParametersCollection parameters)
    {
        base.Connect(parameters);
        receiptDocument.CmdLogo = StringTable.StringEntry859();
    }
}
