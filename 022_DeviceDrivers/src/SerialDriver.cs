/*
 * Drives a serial-port device: it reports fixed attributes and one supported device. Connect sets
 * the port name and baud rate from the parameters only while the connector is disconnected, then
 * calls Initialize.
 */
using System;
using System.IO;
using Warehouse.Business.Devices;
using App.Strings;
using Warehouse.Data;
using Warehouse.Hardware;
using ValtaTro.Addins;

namespace DeviceDrivers;

[Extension("/Warehouse/Business/Drivers")]
public class SerialDriver : ConnectorDriver<SerialDeviceConnector>,
    IAddinDriver
{
    /// <summary>
    /// Returns a new dictionary on each call. Besides four true flags and one text value, it
    /// carries the constants 9600 and 36.
    /// </summary>
    public override SerializableDictionary<string, object> GetAttributes()
    {
        SerializableDictionary<string, object> serializableDictionary = new SerializableDictionary<string, object>();
        serializableDictionary.Add(StringTable.GetText0(), true);
        serializableDictionary.Add(StringTable.GetText1(), true);
        serializableDictionary.Add(StringTable.GetText2(), StringTable.GetText3());
        serializableDictionary.Add(StringTable.GetText4(), true);
        serializableDictionary.Add(StringTable.GetText5(), 9600);
        serializableDictionary.Add(StringTable.GetText167(), true);
        serializableDictionary.Add(StringTable.GetText168(), 36);
        return serializableDictionary;
    }

    public override DeviceInfo[] GetSupportedDevices()
    {
        return new DeviceInfo[1]
        {
            new DeviceInfo(StringTable.GetText169(), StringTable.GetText172())
        };
    }

    public override void Connect(ConnectParametersCollection connectParams)
    {
        try
        {
            // Unlike the network driver, this one sets no timeout, auto-disconnect or encoding
            // here, and an already open connector is left as it is before Initialize.
            if (!base.Connector.IsConnected)
            {
                base.Connector.SetPortName(connectParams);
                base.Connector.SetBaudRate(connectParams);
            }
            Initialize();
        }
        catch (IOException)
        {
            // I/O and access failures from the setup or from Initialize both surface as one
            // critical hardware error, without the original exception.
            throw new HardwareErrorException(new ErrorState(StringTable.GetText171(), HardwareErrorSeverity.CriticalError), null);
        }
        catch (UnauthorizedAccessException)
        {
            throw new HardwareErrorException(new ErrorState(StringTable.GetText171(), HardwareErrorSeverity.CriticalError), null);
        }
    }
}
