/*
 * A USB-connected driver that implements the cash receipt printer controller interface.
 * GetAttributes supplies default settings, and GetSupportedDevices reports a device entry chosen
 * by platform. Connect sets the encoding, opens the connector, then runs base.Connect.
 */
using System;
using App.Text;
using Warehouse.Business.Devices;
using Warehouse.Data;
using Warehouse.Hardware;

namespace DeviceDrivers;

public class UsbDeviceDriver : ConnectorDriverBase<USBDeviceConnector>, IDisposable, IAddinDriver, IConnectableDevice, ICashReceiptPrinterController
{
    public override SerializableDictionary<string, object> GetAttributes()
    {
        var dictionary = new SerializableDictionary<string, object>();

        dictionary.Add(StringTable.StringEntry10(), true);
        dictionary.Add(StringTable.StringEntry105(), 20);
        dictionary.Add(StringTable.StringEntry106(), 40);
        dictionary.Add(StringTable.StringEntry107(), true);
        dictionary.Add(StringTable.StringEntry108(), true);
        dictionary.Add(StringTable.StringEntry109(), true);
        dictionary.Add(StringTable.StringEntry110(), 32);
        dictionary.Add(StringTable.StringEntry111(), StringTable.StringEntry112());
        dictionary.Add(StringTable.StringEntry113(), false);
        dictionary.Add(StringTable.StringEntry114(), true);

        return dictionary;
    }

    public override DeviceInfo[] GetSupportedDevices()
    {
        // Windows gets one device description; every other platform gets the second.
        if (PlatformHelper.Platform == PlatformTypes.Windows)
        {
            return new[] { new DeviceInfo(StringTable.StringEntry115(), StringTable.StringEntry116()) };
        }

        return new[] { new DeviceInfo(StringTable.StringEntry115(), StringTable.StringEntry117()) };
    }

    public override void Connect(ConnectParametersCollection args)
    {
        // The encoding is set before the connector opens. Connect is called without first checking
        // IsConnected.
        SetEncoding(args);

        Connector.Connect();

        base.Connect(args);
    }
}
