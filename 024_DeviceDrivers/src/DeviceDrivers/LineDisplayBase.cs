/*
 * Drives a serial line display by turning each operation into a byte frame and writing it through
 * the connector. Public operations call SendCommand, which passes the enum value to SendFrame.
 * SendFrame builds the bytes with BuildCommand and sends them only while the connector is
 * connected, dropping any send error. SendRawBytes is the unframed path used by subclasses, and it
 * logs the bytes before sending.
 */
namespace DeviceDrivers
{
    using Warehouse.Data;
    using Warehouse.Hardware.Drivers;
    using Warehouse.Hardware;
    using Warehouse.Business;
    using System.Collections.Generic;
    using App.Text;
    using Data = Warehouse.Data;
    using Business = Warehouse.Business;


    public class LineDisplayBase : DisplayBase<SerialDeviceConnector>
    {
        public override SerializableDictionary<string, object> GetAttributes()
        {
            var at = new Data.SerializableDictionary<string, object>();
            at.Add(StringTable.StringEntry146(), true);
            at.Add(StringTable.StringEntry148(), true);
            at.Add(StringTable.StringEntry10(), true);
            at.Add(StringTable.StringEntry147(), 9600);
            at.Add(StringTable.StringEntry110(), 32);
            return at;
        }

        public override Business.Devices.DeviceInfo[] GetSupportedDevices()
        {
            return new Business.Devices.DeviceInfo[] {new Business.Devices.DeviceInfo(StringTable.StringEntry121(), StringTable.StringEntry849())};
        }

        protected LineDisplayBase() : base() { }
        /// <summary>
        /// Line width used both for trimming text and for DisplayCharsPerLine; as a readonly field,
        /// subclasses can read it but cannot reassign it.
        /// </summary>
        protected readonly int displayCharsPerLine = 20;

        /// <summary>
        /// Order matters: init first, then the two code settings (both given 0x52), then a clear.
        /// DisplayInit goes out as the frame 27, 64.
        /// </summary>
        public override void Initialize()
        {
            SendCommand(DisplayCommand.DisplayInit);
            SendCommand(DisplayCommand.DisplaySetCharactersCode, 0x52);
            SendCommand(DisplayCommand.DisplaySetFontsCode, 0x52);
            SendCommand(DisplayCommand.DisplayClear);
        }

        public override int DisplayCharsPerLine => displayCharsPerLine;

        public override void DisplayClear()
        {
            SendCommand(DisplayCommand.DisplayClear);
        }
        public override void DisplayShowDateTime()
        {
            var sdate = Business.BusinessDomain.Now;
            // Hour and minute fit in a byte (0–23 and 0–59), so the casts lose nothing; 14:05
            // gives the frame 27, 84, 14, 5.
            SendCommand(DisplayCommand.DisplayShowDateTime, (byte)sdate.Hour, (byte)sdate.Minute);
        }

        public override void DisplayLowerText(string val)
        {
            val = Str.Trim(val, displayCharsPerLine);

            // An empty result is replaced by a translated placeholder, so this line is not sent
            // blank.
            if (val.Length == 0)
                val = Translator.GetString(StringTable.StringEntry850());

            SendCommand(DisplayCommand.DisplaySetLowerText, GetTextBytes(val));
        }

        public override void DisplayUpperText(string val)
        {
            val = Str.Trim(val, displayCharsPerLine);
            if (val.Length == 0)
                val = Translator.GetString(StringTable.StringEntry850());

            SendCommand(DisplayCommand.DisplaySetUpperText, GetTextBytes(val));
        }


        protected virtual void SendCommand(DisplayCommand command, params byte[] commandArgs)
        {
            SendFrame((byte)command, commandArgs);
        }

        protected byte[] BuildCommand(byte command, params byte[] commandArgs)
        {
            // Every frame starts with Escape (27). For upper or lower text, StringMode (81) goes
            // before the command and CursorLeftMost (13) after the arguments, so upper text with
            // bytes t1..tn becomes 27, 81, 65, t1..tn, 13; any other command is just 27, command,
            // arguments.
            var cmd = new List<byte> { (byte)DisplayCommand.Escape };

            switch (command)
            {
                case (byte)DisplayCommand.DisplaySetUpperText:
                case (byte)DisplayCommand.DisplaySetLowerText:
                    cmd.Add((byte)DisplayCommand.DisplayStringMode);
                    break;
            }
            cmd.Add(command);
            cmd.AddRange(commandArgs);
            switch (command)
            {
                case (byte)DisplayCommand.DisplaySetUpperText:
                case (byte)DisplayCommand.DisplaySetLowerText:
                    cmd.Add((byte)DisplayCommand.CursorLeftMost);
                    break;
            }
            return cmd.ToArray();
        }

        protected void SendFrame(byte command, params byte[] commandArgs)
        {
            var data = BuildCommand(command, commandArgs);

            // The frame is built before this check, so when disconnected the work is discarded and
            // nothing is reported.
            if (!Connector.IsConnected)
                return;

            // Send failures are swallowed, so callers get no sign that the display did not update.
            try
            {
                Connector.SendMessage(data);
            }
            catch
            {
            }
        }

        protected void SendRawBytes(params byte[] commandArgs)
        {
            if (!Connector.IsConnected)
                return;

            try
            {
                // Raw bytes are logged before sending; frames sent through SendFrame are not
                // logged here.
                Business.Devices.DriverBase.LogDriverPortMonitorData(commandArgs);

                Connector.SendMessage(commandArgs);
            }
            catch
            {
            }
            
        }
        #region Inner types
        protected enum DisplayCommand
        {
            CursorDown = 10,
            CursorHome = 11,
            DisplayClear = 12,
            CursorLeftMost = 13,
            Escape = 27,

            DisplaySetUpperText = 65,
            DisplaySetLowerText = 66,

            DisplayStringMode = 81,
            DisplayShowDateTime = 84,

            DisplayInit = 64,
            DisplaySetCharactersCode = 102,
            DisplaySetFontsCode = 99,
        }
        #endregion
    }
}
