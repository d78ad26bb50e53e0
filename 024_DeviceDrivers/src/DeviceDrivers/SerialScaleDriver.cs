/*
 * Reads weights from a scale over a serial port. Connect sets up the port, and GetWeight sends a
 * two-byte request, then parses the start of a 22-byte reply as a number. Sends go through
 * SendCommandWithReply, which serializes access with syncRoot, reconnects when needed and retries
 * up to the connector's send limit. ReceiveAck gathers the reply and logs it to the port monitor.
 * The reply is left in receivedMessage for GetWeight to read. When all send attempts fail,
 * lastErrorState carries the error in a HardwareErrorException.
 */
using System;
using System.Collections.Generic;
using App.Text;
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Data;
using Warehouse.Hardware;
using Warehouse.Hardware.Drivers;

namespace DeviceDrivers
{
    [Extension("/Warehouse/Business/Drivers")]
    public class SerialScaleDriver : ElectronicScaleBase<SerialDeviceConnector>
    {
        /// <summary>
        /// Cached command list, filled by SupportedCommands on its first call.
        /// </summary>
        private List<DeviceCommands> deviceCommands;
        /// <summary>
        /// Holds the most recent reply; each send with a nonzero reply size replaces it.
        /// </summary>
        private byte[] receivedMessage;

        #region Protocol parameters

        protected const int MSG_SEND_RETRY_WAIT = 50; // delay between retries on send from the port
        /// <summary>
        /// The counter resets whenever a byte arrives, so at 1 a single timeout or access error
        /// stops the read.
        /// </summary>
        protected const int MSG_RECEIVE_RETRIES = 1;  // how many bytes to try to receive
        protected const int MSG_RECEIVE_RETRY_WAIT = 50; // delay between retries on receive from the port

        #endregion

        /// <summary>
        /// Returns a new dictionary of defaults on every call.
        /// </summary>
        public override SerializableDictionary<string, object> GetAttributes()
        {
            var dictionary = new SerializableDictionary<string, object>();

            dictionary.Add(StringTable.StringEntry146(), true);
            dictionary.Add(StringTable.StringEntry147(), 9600);
            dictionary.Add(StringTable.StringEntry148(), true);
            dictionary.Add(StringTable.StringEntry10(), true);
            dictionary.Add(StringTable.StringEntry11(), 1251);

            return dictionary;
        }

        public override DeviceInfo[] GetSupportedDevices()
        {
            return new DeviceInfo[] { new DeviceInfo(StringTable.StringEntry121(), StringTable.StringEntry149()) };
        }

        public override List<DeviceCommands> SupportedCommands
        {
            get
            {
                // SetZero is appended to the base list only on the first call, so the list never
                // holds it twice.
                if (deviceCommands != null)
                {
                    return deviceCommands;
                }

                deviceCommands = base.SupportedCommands;
                deviceCommands.Add(DeviceCommands.SetZero);

                return deviceCommands;
            }
        }

        public override void Initialize()
        {
        }

        /// <summary>
        /// The port is configured only when not already connected; base.Connect is called either
        /// way.
        /// </summary>
        public override void Connect(ConnectParametersCollection args)
        {
            if (!Connector.IsConnected)
            {
                Connector.SetBaudRate(args);
                Connector.SetPortName(args);
                Connector.Parity = System.IO.Ports.Parity.None;
                Connector.StopBits = System.IO.Ports.StopBits.One;
                SetEncoding(args);
            }

            base.Connect(args);
        }

        #region Port Send/Receive Methods Methods

        protected void SendCommand(params byte[] packedCommand)
        {
            DriverBase.LogDriverPortMonitorData(packedCommand, true);
            // Passing 0 as the reply size means nothing is read back.
            SendCommandWithReply(0, packedCommand);
        }

        protected void SendCommandWithReply(Int32 ackSize, params byte[] packedCommand)
        {
            lock (syncRoot)
            {
                lastErrorState.Clear();

                // A false result from SendMessage, an unacknowledged command or a timeout leads to
                // a 50 ms pause and the next attempt. With MaxSendRetries at 0, the loop is
                // skipped and the error is thrown straight away.
                for (var retries = 0; retries < Connector.MaxSendRetries; retries++)
                {
                    if (!Connector.IsConnected)
                    {
                        Connector.Connect();
                    }

                    try
                    {
                        DriverBase.LogDriverPortMonitorData(packedCommand, true);

                        if (Connector.SendMessage(packedCommand))
                        {
                            if (ackSize == 0)
                            {
                                return;
                            }

                            // A reply shorter than ackSize makes ReceiveAck throw, which is caught
                            // below and causes a resend.
                            receivedMessage = ReceiveAck(ackSize);
                            return;
                        }
                    }
                    catch (CommandNotAcknowledgedException)
                    {
                    }
                    catch (TimeoutException)
                    {
                    }

                    System.Threading.Thread.Sleep(MSG_SEND_RETRY_WAIT);
                }
            }

            // Only reached when no attempt succeeded; the exception is thrown once the lock is no
            // longer held.
            lastErrorState.SetError(StringTable.StringEntry150());
            throw new HardwareErrorException(lastErrorState, null);
        }

        /// <summary>
        /// Collects bytes until ackSize is reached or reading fails, then throws
        /// CommandNotAcknowledgedException on a short buffer. No byte past ackSize is read.
        /// </summary>
        private byte[] ReceiveAck(Int32 ackSize)
        {
            var buffer = new List<byte>();
            var messageRetryCount = 0;

            while (messageRetryCount < MSG_RECEIVE_RETRIES)
            {
                try
                {
                    byte letter = Connector.ReceiveByte();
                    messageRetryCount = 0;

                    buffer.Add(letter);
                }
                catch (System.TimeoutException)
                {
                    System.Threading.Thread.Sleep(MSG_RECEIVE_RETRY_WAIT);
                    messageRetryCount++;
                }
                catch (System.UnauthorizedAccessException)
                {
                    System.Threading.Thread.Sleep(MSG_RECEIVE_RETRY_WAIT);
                    messageRetryCount++;
                }
                if (buffer.Count >= ackSize)
                {
                    break;
                }
            }

            if (buffer.Count < ackSize)
            {
                throw new CommandNotAcknowledgedException(StringTable.StringEntry151());
            }

            // The complete reply is logged as incoming data before it is returned.
            DriverBase.LogDriverPortMonitorData(buffer.ToArray(), false);

            return buffer.ToArray();
        }

        #endregion

        #region Scale Commands

        public override void GetWeight(out double weight)
        {
            try
            {
                // The request is these two bytes; the scale is expected to answer with ackSize
                // bytes.
                var command = new List<byte> { 10, 13 };
                int ackSize = 22;

                SendCommandWithReply(ackSize, command.ToArray());

                // Decodes the reply with Encoding.Default and keeps its first five characters.
                // Substring throws if the text is shorter. For example, text starting "01234"
                // parses to 1234, which becomes 1.234 after the division.
                string result = System.Text.Encoding.Default.GetString(receivedMessage).Substring(0, 5);
                weight = Double.Parse(result) / 1000;
            }
            catch (Exception exception)
            {
                ErrorHandling.LogException(exception);
                // The failure goes to the caller, so no reading is reported when the scale gives none.
                throw;
            }
        }

        #endregion
    }
}
