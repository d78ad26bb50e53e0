/*
 * Drives a networked device: it reports fixed attributes and one supported device. Connect sets up
 * the inherited connector from the parameters only while it is disconnected, then calls
 * Initialize.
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
public class EthernetDriver : ConnectorDriver<EthernetDeviceConnector>,
    IAddinDriver
{
    /// <summary>
    /// Returns a new dictionary on each call, with string-table keys and constant values: four true
    /// flags, one text value and the number 36.
    /// </summary>
    public override SerializableDictionary<string, object> GetAttributes()
    {
        SerializableDictionary<string, object> serializableDictionary = new SerializableDictionary<string, object>();
        serializableDictionary.Add(StringTable.GetText165(), true);
        serializableDictionary.Add(StringTable.GetText166(), true);
        serializableDictionary.Add(StringTable.GetText1(), true);
        serializableDictionary.Add(StringTable.GetText2(), StringTable.GetText3());
        serializableDictionary.Add(StringTable.GetText167(), true);
        serializableDictionary.Add(StringTable.GetText168(), 36);
        return serializableDictionary;
    }

    public override DeviceInfo[] GetSupportedDevices()
    {
        return new DeviceInfo[1]
        {
            new DeviceInfo(StringTable.GetText169(), StringTable.GetText170())
        };
    }

    public override void Connect(ConnectParametersCollection connectParams)
    {
        try
        {
            // A connector that is already connected keeps its current timeout, address, port and
            // encoding, but Initialize below still runs either way.
            if (!base.Connector.IsConnected)
            {
                base.Connector.ReadTimeout = 5000;
                base.Connector.SetNetworkAddress(connectParams);
                base.Connector.SetNetworkPort(connectParams);
                base.Connector.AutoDisconnect = false;
                base.SetEncoding(connectParams);
            }
            Initialize();
        }
        catch (IOException)
        {
            // Both caught exception types become the same critical hardware error, and the
            // original exception object is not attached to it.
            throw new HardwareErrorException(new ErrorState(StringTable.GetText171(), HardwareErrorSeverity.CriticalError), null);
        }
        catch (UnauthorizedAccessException)
        {
            throw new HardwareErrorException(new ErrorState(StringTable.GetText171(), HardwareErrorSeverity.CriticalError), null);
        }
    }
}
