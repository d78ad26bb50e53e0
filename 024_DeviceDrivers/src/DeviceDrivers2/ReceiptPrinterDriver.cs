/*
 * Receipt printer driver on PrinterDriverBase that SerialReceiptPrinter and
 * SlowSerialReceiptPrinter extend. It adds GetModelInfo to the supported commands and publishes an
 * attribute set and two models. It sets the logo command to StringEntry859 both before connecting
 * and after closing a non-fiscal receipt. The subclasses replace GetAttributes and
 * GetSupportedDevices but keep Connect and CloseNonFiscal.
 */
using System.Collections.Generic;
using ValtaTro.Addins;
using App.Text;
using DeviceDrivers;
using Warehouse.Business.Devices;
using Warehouse.Data;
using Warehouse.Hardware;

namespace DeviceDrivers2;

[Extension("/Warehouse/Business/Drivers")]
public class ReceiptPrinterDriver : PrinterDriverBase
{
    public override List<DeviceCommands> SupportedCommands
    {
        get
        {
            List<DeviceCommands> supportedCommands = base.SupportedCommands;
            supportedCommands.Add(DeviceCommands.GetModelInfo);
            return supportedCommands;
        }
    }

    /// <summary>
    /// Subclasses rebuild this dictionary without calling it, keeping these keys and changing only
    /// the StringEntry110 and StringEntry147 values.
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
        serializableDictionary.Add(StringTable.StringEntry110(), 48);
        serializableDictionary.Add(StringTable.StringEntry111(), StringTable.StringEntry112());
        serializableDictionary.Add(StringTable.StringEntry113(), false);
        serializableDictionary.Add(StringTable.StringEntry108(), true);
        serializableDictionary.Add(StringTable.StringEntry114(), true);
        return serializableDictionary;
    }

    /// <summary>
    /// Unlike the network drivers, the logo command is set before base.Connect, so base.Connect
    /// runs with it already assigned, and whatever base.Connect leaves there stands.
    /// </summary>
    public override void Connect(ConnectParametersCollection parameters)
    {
        receiptDocument.CmdLogo = StringTable.StringEntry859();
        base.Connect(parameters);
    }

    public override DeviceInfo[] GetSupportedDevices()
    {
        return new DeviceInfo[2]
        {
            new DeviceInfo(StringTable.StringEntry846(), StringTable.StringEntry885()),
            new DeviceInfo(StringTable.StringEntry846(), StringTable.StringEntry886())
        };
    }

    /// <summary>
    /// Reassigns the logo command after the base close so it holds StringEntry859 for the next
    /// receipt.
    /// </summary>
    public override void CloseNonFiscal()
    {
        base.CloseNonFiscal();
        receiptDocument.CmdLogo = StringTable.StringEntry859();
    }
}
