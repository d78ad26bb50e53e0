/*
 * Registers a serial-port receipt printer driver as an add-in extension. The driver reports its
 * configuration attributes and one supported device. It sets line widths and logo dimensions
 * before base initialization, and applies port, baud rate, password and encoding settings when it
 * connects.
 */
using System;
using ValtaTro.Addins;
using App.Text;
using Warehouse.Business.Devices;
using Warehouse.Data;
using Warehouse.Hardware;

namespace DeviceDrivers;

[Extension("/Warehouse/Business/Drivers")]
public class SerialReceiptPrinter : ShiftFiscalDriver<SerialDeviceConnector>
{
    /// <summary>
    /// Each call builds a new dictionary that maps table-entry keys to flags and values, such as
    /// 115200.
    /// </summary>
    public override SerializableDictionary<String, Object> GetAttributes()
    {
        var properties = new SerializableDictionary<String, Object>();
        properties.Add(StringTable.StringEntry146(), true);
        properties.Add(StringTable.StringEntry2(), true);
        properties.Add(StringTable.StringEntry3(), StringTable.StringEntry120());
        properties.Add(StringTable.StringEntry148(), true);
        properties.Add(StringTable.StringEntry147(), 115200);
        properties.Add(StringTable.StringEntry10(), true);
        properties.Add(StringTable.StringEntry11(), 866111);
        properties.Add(StringTable.StringEntry155(), true);
        properties.Add(StringTable.StringEntry108(), true);
        return properties;
    }

    public override DeviceInfo[] GetSupportedDevices()
    {
        return [new DeviceInfo(StringTable.StringEntry626(), StringTable.StringEntry627())];
    }

    public override void Initialize()
    {
        // These sizes are set before base.Initialize runs, so the base class sees them.
        this.FiscalTextCharsPerLine = 30;
        this.NonFiscalTextCharsPerLine = 46;
        this.itemNameCharsPerLine = 72;
        this.graphicalLogoWidth = 432;
        this.graphicalLogoHeight = 96;
        base.Initialize();
    }

    public override void Connect(ConnectParametersCollection parameters)
    {
        // Port, baud rate, password and encoding are applied only while the connector is
        // disconnected, but base.Connect is always called.
        if (!this.Connector.IsConnected)
        {
            this.Connector.SetPortName(parameters);
            this.Connector.SetBaudRate(parameters);
            this.SetPassword(parameters);
            this.SetEncoding(parameters);
        }
        base.Connect(parameters);
    }
}
