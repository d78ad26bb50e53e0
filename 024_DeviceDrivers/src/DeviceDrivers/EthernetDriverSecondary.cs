/*
 * Defines a second network fiscal driver on ShiftFiscalDriver with an Ethernet connector, with the
 * same setup flow as the primary one. It advertises three device models, one of them under a
 * different first string. Its attribute set has no entry mapped to 32, and its Connect sets the
 * encoding but never the password. Initialize sets widths and logo size before base setup, Connect
 * prepares the endpoint before base.Connect, and ParseStatus filters the decoded error state.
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
    public class EthernetDriverSecondary : ShiftFiscalDriver<EthernetDeviceConnector>
    {
        #region Driver basic methods


        public override SerializableDictionary<String, Object> GetAttributes()
        {
            SerializableDictionary<String, Object> infoSet = new SerializableDictionary<String, Object>();

            // Keys and values come from the string table or are literal flags and numbers. The
            // host reads this dictionary as the driver's capability set.
            infoSet.Add(StringTable.StringEntry0(), true);
            infoSet.Add(StringTable.StringEntry1(), true);
            infoSet.Add(StringTable.StringEntry2(), true);
            infoSet.Add(StringTable.StringEntry3(), StringTable.StringEntry120());
            infoSet.Add(StringTable.StringEntry10(), true);
            infoSet.Add(StringTable.StringEntry154(), true);
            infoSet.Add(StringTable.StringEntry223(), 3999);
            infoSet.Add(StringTable.StringEntry224(), StringTable.StringEntry631());
            infoSet.Add(StringTable.StringEntry11(), 866111);
            infoSet.Add(StringTable.StringEntry108(), true);
            infoSet.Add(StringTable.StringEntry226(), true);

            return infoSet;
        }

        public override DeviceInfo[] GetSupportedDevices()
        {
            return new DeviceInfo[] 
            { 
                new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry634()),
                new DeviceInfo(StringTable.StringEntry626(), StringTable.StringEntry635()),
                new DeviceInfo(StringTable.StringEntry626(), StringTable.StringEntry636())
            };
        }
        #endregion

        public override void Initialize()
        {
            FiscalTextCharsPerLine = 30;
            // Here the non-fiscal width is already 32, the same value Connect assigns later, so it
            // stays the same before and after connecting.
            NonFiscalTextCharsPerLine = 32;

            itemNameCharsPerLine = 72;
            graphicalLogoWidth = 432;
            graphicalLogoHeight = 96;
            base.Initialize();
        }
        public override void Connect(ConnectParametersCollection parameters)
        {
            // Endpoint settings are applied only when no link is open, so an existing connection
            // keeps its address and port.
            if (Connector.IsConnected == false)
            {
                Connector.SetNetworkAddress(parameters);
                Connector.SetNetworkPort(parameters);
            }
            // Only the encoding is taken from the parameters here, so any password stays at
            // whatever the base holds.
            SetEncoding(parameters);
            base.Connect(parameters);

            NonFiscalTextCharsPerLine = 32;
        }
        protected override void ParseStatus(Byte[] status)
        {
            base.ParseStatus(status);
            // These run after base parsing, so paper end and fiscal memory problems are always
            // cleared from the state this driver reports.
            lastErrorState.Unset(DeviceErrorState.DEVICE_ERROR_STATE_PRINTER_PAPER_END);
            lastErrorState.Unset(DeviceErrorState.DEVICE_ERROR_STATE_PROBLEM_ON_FISCAL_MEMOSRY);
        }
    }
}
