/*
 * Network fiscal printer driver built on NetworkPrinterDriver. It publishes its own attribute set
 * and three supported models. It keeps the receipt document's logo command at StringEntry859 by
 * reassigning it after both Connect and CloseNonFiscal. Its attributes match
 * NetworkReceiptPrinter's except for a different StringEntry224 value and one extra StringEntry226
 * entry.
 */
using ValtaTro.Addins;
using App.Text;
using DeviceDrivers;
using Warehouse.Business.Devices;
using Warehouse.Data;
using Warehouse.Hardware;

namespace DeviceDrivers2;

[Extension("/Warehouse/Business/Drivers")]
public class FiscalNetworkPrinter : NetworkPrinterDriver
{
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
        serializableDictionary.Add(StringTable.StringEntry224(), StringTable.StringEntry861());
        serializableDictionary.Add(StringTable.StringEntry108(), true);
        serializableDictionary.Add(StringTable.StringEntry114(), true);
        serializableDictionary.Add(StringTable.StringEntry226(), true);
        return serializableDictionary;
    }

    public override DeviceInfo[] GetSupportedDevices()
    {
        return new DeviceInfo[3]
        {
            new DeviceInfo(StringTable.StringEntry382(), StringTable.StringEntry874()),
            new DeviceInfo(StringTable.StringEntry156(), StringTable.StringEntry875()),
            new DeviceInfo(StringTable.StringEntry384(), StringTable.StringEntry876())
        };
    }

    /// <summary>
    /// The logo command is assigned after base.Connect returns, so this is the value left in place
    /// whatever the base connect set.
    /// </summary>
    public override void Connect(ConnectParametersCollection parameters)
    {
        base.Connect(parameters);
        receiptDocument.CmdLogo = StringTable.StringEntry859();
    }

    /// <summary>
    /// Reassigns the logo command after the base close, so the next receipt again starts with
    /// StringEntry859 as its logo command.
    /// </summary>
    public override void CloseNonFiscal()
    {
        base.CloseNonFiscal();
        receiptDocument.CmdLogo = StringTable.StringEntry859();
    }
}
