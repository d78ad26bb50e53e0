/*
 * Defines two serial fiscal printer drivers that share the same attribute set, line widths and
 * connect sequence. They differ only in the device description and in which printer commands they
 * drop from the base list. Each Initialize sets fiscal and non-fiscal line widths to 34 before
 * running the base initialization. Connect prepares the connector and parameters only when no
 * connection is open, then always defers to the base Connect.
 */
namespace DeviceDrivers
{
    using Warehouse.Data;
    using Warehouse.Hardware.Drivers;
    using Warehouse.Hardware;
    using System.Collections.Generic;
    using System.IO.Ports;
    using App.Text;
    using Data = Warehouse.Data;
    using Business = Warehouse.Business;

    [ValtaTro.Addins.Extension("/Warehouse/Business/Drivers")]
    public class FiscalPrinterDriver2 : FiscalPrinterDriver<SerialDeviceConnector>
    {
        /// <summary>
        /// Ten entries, built fresh on each call; FiscalPrinterAltDriver repeats the same keys and
        /// values.
        /// </summary>
        public override SerializableDictionary<string, object> GetAttributes()
        {
            var at = new Data.SerializableDictionary<string, object>();
            at.Add(StringTable.StringEntry146(), true);
            at.Add(StringTable.StringEntry2(), true);
            at.Add(StringTable.StringEntry3(), StringTable.StringEntry197());
            at.Add(StringTable.StringEntry148(), true);
            at.Add(StringTable.StringEntry147(), 9600);
            at.Add(StringTable.StringEntry110(), 34);
            at.Add(StringTable.StringEntry11(), 1251);
            at.Add(StringTable.StringEntry155(), true);
            at.Add(StringTable.StringEntry108(), true);
            at.Add(StringTable.StringEntry114(), true);
            return at;
        }

        public override List<DeviceCommands> SupportedCommands
        {
            get
            {
                var commands = base.SupportedCommands;
                // List.Remove returns false without throwing when the command is absent, so this
                // is harmless if the base list lacks Printer104.
                commands.Remove(DeviceCommands.Printer104);
                return commands;
            }
        }

        public override Business.Devices.DeviceInfo[] GetSupportedDevices()
        {
            return new Business.Devices.DeviceInfo[1] { new Business.Devices.DeviceInfo(StringTable.StringEntry846(), StringTable.StringEntry847()) };
        }

        public override void Initialize()
        {
            // Assigned ahead of base.Initialize so the widths are in place when it runs.
            FiscalTextCharsPerLine = 34;
            NonFiscalTextCharsPerLine = 34;
            base.Initialize();
            // The getter above already removed Printer104. This Remove finds a second occurrence
            // only if the base list held it twice; otherwise it returns false.
            SupportedCommands.Remove(DeviceCommands.Printer104);
        }

        public override void Connect(Business.Devices.ConnectParametersCollection connectParameters)
        {
            // Port, baud and parameter setup run only for a fresh connection; base.Connect below
            // runs in both cases.
            if (!Connector.IsConnected)
            {
                Connector.SetPortName(connectParameters);
                Connector.SetBaudRate(connectParameters);
                // Line width is stored back as a string right-padded to four characters: 34
                // becomes "34  " with two trailing spaces. A longer value such as 12345 is left as
                // it is, because PadRight never truncates.
                connectParameters[Business.Devices.ConnectParameters.Printer_LineWidth] = connectParameters[Business.Devices.ConnectParameters.Printer_LineWidth].ToString().PadRight(4);
                ReadOperatorPassword(connectParameters);
                SetEncoding(connectParameters);
            }
            base.Connect(connectParameters);
        }

    }

    [ValtaTro.Addins.Extension("/Warehouse/Business/Drivers")]
    public class FiscalPrinterAltDriver : FiscalPrinterDriver<SerialDeviceConnector>
    {
        public override SerializableDictionary<string, object> GetAttributes()
        {
            var at = new Data.SerializableDictionary<string, object>();
            at.Add(StringTable.StringEntry146(), true);
            at.Add(StringTable.StringEntry2(), true);
            at.Add(StringTable.StringEntry3(), StringTable.StringEntry197());
            at.Add(StringTable.StringEntry148(), true);
            at.Add(StringTable.StringEntry147(), 9600);
            at.Add(StringTable.StringEntry110(), 34);
            at.Add(StringTable.StringEntry11(), 1251);
            at.Add(StringTable.StringEntry155(), true);
            at.Add(StringTable.StringEntry108(), true);
            at.Add(StringTable.StringEntry114(), true);
            return at;
        }

        public override List<DeviceCommands> SupportedCommands
        {
            get
            {
                var commands = base.SupportedCommands;
                commands.Remove(DeviceCommands.Printer104);
                // Unlike FiscalPrinterDriver2, this driver also drops Printer103.
                commands.Remove(DeviceCommands.Printer103);
                return commands;
            }
        }

        public override Business.Devices.DeviceInfo[] GetSupportedDevices()
        {
            return new Business.Devices.DeviceInfo[1] { new Business.Devices.DeviceInfo(StringTable.StringEntry846(), StringTable.StringEntry848()) };
        }

        public override void Initialize()
        {
            FiscalTextCharsPerLine = 34;
            NonFiscalTextCharsPerLine = 34;
            base.Initialize();
            // Only Printer104 is removed again here; Printer103 is left to the getter.
            SupportedCommands.Remove(DeviceCommands.Printer104);
        }

        public override void Connect(Business.Devices.ConnectParametersCollection connectParameters)
        {
            if (!Connector.IsConnected)
            {
                Connector.SetPortName(connectParameters);
                Connector.SetBaudRate(connectParameters);

                // Same four-character padding as in FiscalPrinterDriver2.
                connectParameters[Business.Devices.ConnectParameters.Printer_LineWidth] = connectParameters[Business.Devices.ConnectParameters.Printer_LineWidth].ToString().PadRight(4);

                ReadOperatorPassword(connectParameters);
                SetEncoding(connectParameters);
            }
            base.Connect(connectParameters);
        }

    }
}
