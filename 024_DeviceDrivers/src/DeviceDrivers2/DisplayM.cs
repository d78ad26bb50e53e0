/*
 * Adapts the framed line display to a variant that writes text and clear as raw cursor-control
 * bytes instead of Escape-framed commands. PrefixedDisplayBase caches its command list and
 * replaces initialization, clear and text output, while the date and time still go out as a framed
 * command. DisplayDriver supplies attributes, device descriptions and the connect sequence.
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


    public abstract class PrefixedDisplayBase : DeviceDrivers.LineDisplayBase
    {
        protected PrefixedDisplayBase() { }


        /// <summary>
        /// Built lazily on first access and then returned as the same list instance. The four
        /// display commands are therefore added only once, and any change a caller makes to the
        /// list persists.
        /// </summary>
        List<Data.DeviceCommands> deviceCommands = null;
        public override List<Data.DeviceCommands> SupportedCommands
        {
            get
            {
                if (deviceCommands != null)
                    return deviceCommands;

                deviceCommands = base.SupportedCommands;
                deviceCommands.Add(DeviceCommands.Display84);
                deviceCommands.Add(DeviceCommands.Display83);
                deviceCommands.Add(DeviceCommands.Display81);
                deviceCommands.Add(DeviceCommands.Display82);
                return deviceCommands;
            }
        }

        public override void Initialize()
        {
            // Only a clear is sent; the base init and code-setting frames are not.
            DisplayClear();
        }

        public override void DisplayClear()
        {
            // A single 12 with no Escape prefix, whereas the base DisplayClear sends 27, 12.
            SendRawBytes(new byte[] { 0x0c }); //Display Clear
        }

        public override void DisplayShowDateTime()
        {
            var sdate = Business.BusinessDomain.Now;
            SendCommand(DisplayCommand.DisplayShowDateTime, (byte)sdate.Hour, (byte)sdate.Minute);
        }
        public override void DisplayUpperText(string text)
        {
            text = Str.Trim(text, displayCharsPerLine);

            // 13 and 11 match CursorLeftMost and CursorHome in the base enum. There is no
            // empty-text placeholder here, so empty input sends just these two bytes.
            var cmd = new List<byte> { 0x0d, 0x0b };
            cmd.AddRange(GetTextBytes(text));
            SendRawBytes(cmd.ToArray());
        }

        public override void DisplayLowerText(string text)
        {
            text = Str.Trim(text, displayCharsPerLine);

            // The extra 10 matches CursorDown, sent after homing to reach the second line.
            var cmd = new List<byte> { 0x0d, 0x0b, 0x0a };
            cmd.AddRange(GetTextBytes(text));
            SendRawBytes(cmd.ToArray());
        }
    }

    [ValtaTro.Addins.Extension("/Warehouse/Business/Drivers")]
    public sealed class DisplayDriver : PrefixedDisplayBase, Business.Devices.IAddinDriver
    {
        public override SerializableDictionary<string, object> GetAttributes()
        {
            var at = new Data.SerializableDictionary<string, object>();
            at.Add(StringTable.StringEntry146(), true);
            at.Add(StringTable.StringEntry148(), true);
            at.Add(StringTable.StringEntry147(), 9600);
            at.Add(StringTable.StringEntry10(), true);
            at.Add(StringTable.StringEntry154(), true);
            at.Add(StringTable.StringEntry110(), 20);
            return at;
        }

        public override Business.Devices.DeviceInfo[] GetSupportedDevices()
        {
            return new Business.Devices.DeviceInfo[] {
                new Business.Devices.DeviceInfo(StringTable.StringEntry121(), StringTable.StringEntry902()),
                new Business.Devices.DeviceInfo(StringTable.StringEntry115(), StringTable.StringEntry902()),
            };
        }

        public override void Connect(Business.Devices.ConnectParametersCollection connectParameters)
        {
            if (!Connector.IsConnected)
            {
                Connector.SetPortName(connectParameters);
                Connector.SetBaudRate(connectParameters);

                SetEncoding(connectParameters);
                // Set after SetEncoding on each fresh connection; DisplayDriver uses KBP where
                // NumberDisplayDriver uses KB2.
                customEnc = Business.Devices.DriverBase.CustomEncoding.KBP;
            }
            base.Connect(connectParameters);
        }
    }

} // namespace DeviceDrivers2
