/*
 * Defines a fiscal driver for a device on a serial port, built on ShiftFiscalDriver with a serial
 * connector. Its attribute set includes a 115200 value and several serial-specific keys, and it
 * lists three device models. Initialize fixes widths and logo size before the base setup. Connect
 * applies port, baud rate, password and encoding before base.Connect. ParseStatus clears two error
 * flags after base decoding.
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
    public class SerialDriver : ShiftFiscalDriver<SerialDeviceConnector>
    {
        #region Driver basic methods

        public override SerializableDictionary<String, Object> GetAttributes()
        {
            SerializableDictionary<String, Object> infoSet = new SerializableDictionary<String, Object>();
            // Several keys here differ from the Ethernet drivers, and the number 115200 is one of
            // the values.
            infoSet.Add(StringTable.StringEntry146(), true);
            infoSet.Add(StringTable.StringEntry2(), true);
            infoSet.Add(StringTable.StringEntry3(), StringTable.StringEntry120());
            infoSet.Add(StringTable.StringEntry148(), true);
            infoSet.Add(StringTable.StringEntry147(), 115200);
            infoSet.Add(StringTable.StringEntry10(), true);
            infoSet.Add(StringTable.StringEntry11(), 866111);
            infoSet.Add(StringTable.StringEntry155(), true);
            infoSet.Add(StringTable.StringEntry108(), true);
            return infoSet;
        }

        public override DeviceInfo[] GetSupportedDevices()
        {
            return new DeviceInfo[] 
            { 
                new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry628()),
                new DeviceInfo(StringTable.StringEntry626(), StringTable.StringEntry629()),
                new DeviceInfo(StringTable.StringEntry626(), StringTable.StringEntry630())
            };
        }
        #endregion

        public override void Initialize()
        {
            FiscalTextCharsPerLine = 30;
            NonFiscalTextCharsPerLine = 32;

            // Item names get 72 characters per line. The logo is 432 by 96, the same values the
            // Ethernet drivers use.
            itemNameCharsPerLine = 72;
            graphicalLogoWidth = 432;
            graphicalLogoHeight = 96;
            base.Initialize();
        }
        public override void Connect(ConnectParametersCollection parameters)
        {
            // Unlike the Ethernet drivers, password and encoding are set inside this check as
            // well. Calling Connect again on an open port therefore leaves all four settings
            // unchanged.
            if (Connector.IsConnected == false)
            {
                Connector.SetPortName(parameters);
                Connector.SetBaudRate(parameters);
                
                SetPassword(parameters);
                SetEncoding(parameters);
            }
            base.Connect(parameters);

            // This is assigned after base.Connect, so the non-fiscal width is 32 once connected.
            NonFiscalTextCharsPerLine = 32;
        }
        protected override void ParseStatus(Byte[] status)
        {
            base.ParseStatus(status);
            // Paper end and fiscal memory flags are removed from whatever the base decoded, so
            // this driver never reports them from a status read.
            lastErrorState.Unset(DeviceErrorState.DEVICE_ERROR_STATE_PRINTER_PAPER_END);
            lastErrorState.Unset(DeviceErrorState.DEVICE_ERROR_STATE_PROBLEM_ON_FISCAL_MEMOSRY);
        }
    }
}
