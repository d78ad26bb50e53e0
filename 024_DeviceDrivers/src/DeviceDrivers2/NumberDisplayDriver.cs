/*
 * Drives a numeric serial display that shows only numbers. Text output is disabled, clear is a
 * single raw byte, and DisplayNumber writes a framed number through the raw send path.
 * Initialization is inherited, so the base sequence of four framed commands runs.
 */
namespace DeviceDrivers2
{
    using Warehouse.Data;
    using Warehouse.Hardware.Drivers;
    using Warehouse.Hardware;
    using System;
    using System.Collections.Generic;
    using App.Text;
    using Data = Warehouse.Data;
    using Business = Warehouse.Business;


    [ValtaTro.Addins.Extension("/Warehouse/Business/Drivers")]
    public sealed class NumberDisplayDriver : DeviceDrivers.LineDisplayBase, Business.Devices.IAddinDriver
    {
        public override SerializableDictionary<string, object> GetAttributes()
        {
            var at = new Data.SerializableDictionary<string, object>();
            at.Add(StringTable.StringEntry146(), true);
            at.Add(StringTable.StringEntry148(), true);
            at.Add(StringTable.StringEntry147(), 2400);
            at.Add(StringTable.StringEntry10(), false);
            at.Add(StringTable.StringEntry154(), false);
            at.Add(StringTable.StringEntry110(), 15);
            return at;
        }

        /// <summary>
        /// Cached after first access, as in PrefixedDisplayBase, so Display86 and Display81 are
        /// added once.
        /// </summary>
        List<Data.DeviceCommands> deviceCommands = null;
        public override List<Data.DeviceCommands> SupportedCommands
        {
            get
            {
                if (deviceCommands != null)
                    return deviceCommands;

                deviceCommands = base.SupportedCommands;
                deviceCommands.Add(DeviceCommands.Display86);
                deviceCommands.Add(DeviceCommands.Display81);
                return deviceCommands;
            }
        }

        public override Business.Devices.DeviceInfo[] GetSupportedDevices()
        {
            return new Business.Devices.DeviceInfo[] { new Business.Devices.DeviceInfo(StringTable.StringEntry121(), StringTable.StringEntry898()) };
        }


        public override void Connect(Business.Devices.ConnectParametersCollection connectParameters)
        {
            if (!Connector.IsConnected)
            {
                Connector.SetPortName(connectParameters);
                Connector.SetBaudRate(connectParameters);

                SetEncoding(connectParameters);

                customEnc = Business.Devices.DriverBase.CustomEncoding.KB2;
            }
            base.Connect(connectParameters);
        }


        public override void DisplayClear()
        {
            SendRawBytes(new byte[] { 12 });
        }

        public override void DisplayNumber(string number)
        {
            // The clear goes out as its own raw write before the number frame.
            DisplayClear();
            // Decimal commas become dots, so "12,50" is sent as "12.50".
            string n = number.Replace(',','.');
            // These bytes equal Escape, StringMode and DisplaySetUpperText, and the closing 13 is
            // CursorLeftMost. The frame therefore matches what BuildCommand makes for upper text,
            // but sending it through SendRawBytes also logs it.
            List<byte> cmd = new List<byte> { 0x1b, 0x51, 0x41 };
            cmd.AddRange(GetTextBytes(n));
            cmd.Add(0x0d);
            SendRawBytes(cmd.ToArray());
        }

        /// <summary>
        /// Left empty so the inherited text output is not sent to this display.
        /// </summary>
        public override void DisplayUpperText(string text)
        {
        }

        public override void DisplayLowerText(string text)
        {
        }

    }
}
