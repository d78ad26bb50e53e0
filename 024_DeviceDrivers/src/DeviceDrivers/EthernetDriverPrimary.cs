/*
 * Defines a fiscal driver for a device reached over the network, built on ShiftFiscalDriver with
 * an Ethernet connector. The host reads its capabilities from GetAttributes and its device models
 * from GetSupportedDevices. Initialize sets line widths and logo size before the base setup runs.
 * Connect fills in the network endpoint, encoding and password before the base opens the link.
 * ParseStatus then trims the error flags that the base decodes from each status reply.
 */
using System;
using ValtaTro.Addins;

using App.Text;
using Warehouse.Business.Devices;
using Warehouse.Hardware;
using Warehouse.Server.Business;
using Warehouse.Data;

namespace DeviceDrivers
{
    [Extension("/Warehouse/Business/Drivers")]
    public class EthernetDriverPrimary : ShiftFiscalDriver<EthernetDeviceConnector>
    {
        #region Driver basic methods
        public override SerializableDictionary<String, Object> GetAttributes()
        {
            SerializableDictionary<String, Object> infoSet = new SerializableDictionary<String, Object>();
            // Each key comes from the string table and maps to a flag, a number or another table
            // string. This set matches the secondary Ethernet driver's set except for the extra
            // entry mapped to 32.
            infoSet.Add(StringTable.StringEntry0(), true);
            infoSet.Add(StringTable.StringEntry1(), true);
            infoSet.Add(StringTable.StringEntry2(), true);
            infoSet.Add(StringTable.StringEntry3(), StringTable.StringEntry120());
            infoSet.Add(StringTable.StringEntry10(), true);
            infoSet.Add(StringTable.StringEntry154(), true);
            infoSet.Add(StringTable.StringEntry110(), 32);
            infoSet.Add(StringTable.StringEntry223(), 3999);
            infoSet.Add(StringTable.StringEntry224(), StringTable.StringEntry631());
            infoSet.Add(StringTable.StringEntry11(), 866111);
            infoSet.Add(StringTable.StringEntry108(), true);
            infoSet.Add(StringTable.StringEntry226(), true);
            return infoSet;
        }
        public override DeviceInfo[] GetSupportedDevices()
        {
            // Both models share the same first string and differ only in the second.
            return new DeviceInfo[] 
            { 
                new DeviceInfo(StringTable.StringEntry626(), StringTable.StringEntry632()), 
                new DeviceInfo(StringTable.StringEntry626(), StringTable.StringEntry633())
            };
        }

        #endregion
        public override void Initialize()
        {
            // These fields are assigned before base.Initialize, so the base setup runs with these
            // widths and logo dimensions in place. The non-fiscal width of 46 only lasts until
            // Connect replaces it with 32.
            FiscalTextCharsPerLine = 30;
            NonFiscalTextCharsPerLine = 46;

            itemNameCharsPerLine = 72;
            graphicalLogoWidth = 432;
            graphicalLogoHeight = 96;
            base.Initialize();
        }
        public override void Connect(ConnectParametersCollection parameters)
        {
            // Address and port are applied only while disconnected, so calling Connect on an open
            // link keeps the current endpoint. Encoding and password below are applied on every
            // call.
            if (Connector.IsConnected == false)
            {
                Connector.SetNetworkAddress(parameters);
                Connector.SetNetworkPort(parameters);

            }
            SetEncoding(parameters);

            SetPassword(parameters);
            base.Connect(parameters);

            // This is assigned after base.Connect, so once connected the driver uses 32 characters
            // per non-fiscal line, whatever Initialize set.
            NonFiscalTextCharsPerLine = 32;

        }
        protected override void ParseStatus(Byte[] status)
        {
            base.ParseStatus(status);
            // Clearing these two flags after the base has parsed the status means a status read
            // through this driver never reports paper end or a fiscal memory problem.
            lastErrorState.Unset(DeviceErrorState.DEVICE_ERROR_STATE_PRINTER_PAPER_END);
            lastErrorState.Unset(DeviceErrorState.DEVICE_ERROR_STATE_PROBLEM_ON_FISCAL_MEMOSRY);
        }
    }
}
