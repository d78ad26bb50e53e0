/*
 * Drives a scale over a serial port. Connect configures the port, and GetWeight sends a one-byte
 * request and turns the fixed-size reply into a weight. All traffic goes through
 * SendCommandWithReply, which holds syncRoot and retries the send up to the connector's limit. For
 * a nonzero reply size it hands off to ReceiveAck to collect the bytes. The reply is kept in
 * receivedMessage, which GetWeight reads right after the send returns. A send that never succeeds
 * ends in a HardwareErrorException built from lastErrorState.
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
    public class HexSerialScaleDriver : ElectronicScaleBase<SerialDeviceConnector>
    {
        /// <summary>
        /// Built by SupportedCommands on its first call and returned unchanged on later calls.
        /// </summary>
        private List<DeviceCommands> deviceCommands;
        /// <summary>
        /// Bytes of the last reply, overwritten by each send that asks for a reply.
        /// </summary>
        private byte[] receivedMessage;

        #region Protocol parameters

        protected const int MSG_SEND_RETRY_WAIT = 50; // delay between retries on send from the port
        /// <summary>
        /// ReceiveAck resets its counter after every byte it gets, so with this at 1 the first
        /// timeout or access error ends the read.
        /// </summary>
        protected const int MSG_RECEIVE_RETRIES = 1;  // how many bytes to try to receive
        protected const int MSG_RECEIVE_RETRY_WAIT = 50; // delay between retries on receive from the port

        #endregion

        /// <summary>
        /// Builds a new dictionary of default settings on each call, so changes a caller makes do
        /// not carry over to the next call.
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
            return new DeviceInfo[] { new DeviceInfo(StringTable.StringEntry152(), StringTable.StringEntry153()) };
        }

        public override List<DeviceCommands> SupportedCommands
        {
            get
            {
                // The base list is fetched and extended with SetZero only once; repeated calls do
                // not add SetZero again.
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
        /// Port settings are applied only while the connector is not yet connected; base.Connect
        /// runs in either case.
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
            // An ackSize of 0 makes the send return as soon as the message goes out, without
            // reading a reply.
            SendCommandWithReply(0, packedCommand);
        }

        protected void SendCommandWithReply(Int32 ackSize, params byte[] packedCommand)
        {
            lock (syncRoot)
            {
                lastErrorState.Clear();

                // Each pass reconnects if needed and sends. A false send result, a missing
                // acknowledgement or a timeout falls through to a 50 ms wait and another try. If
                // MaxSendRetries is 0, nothing is sent and the error is raised at once.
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

                            // The reply is stored before returning so GetWeight can read it. If
                            // fewer than ackSize bytes arrive, ReceiveAck throws and the send is
                            // tried again.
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

            // Reached only after every attempt has failed; the error is recorded in lastErrorState
            // and thrown after the lock is released.
            lastErrorState.SetError(StringTable.StringEntry150());
            throw new HardwareErrorException(lastErrorState, null);
        }

        /// <summary>
        /// Reads one byte at a time until ackSize bytes are buffered or the retry count runs out. A
        /// short buffer raises CommandNotAcknowledgedException, which the sender catches. Bytes
        /// beyond ackSize are left unread, because the loop stops as soon as the count is reached.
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

            return buffer.ToArray();
        }

        #endregion

        #region Scale Commands

        public override void GetWeight(out double weight)
        {
            try
            {
                // Requests a reading with the single byte 170 and expects a reply of exactly 4
                // bytes.
                SendCommandWithReply(4, new byte[] { 170 });

                // BitConverter.ToString writes two hex digits per byte, joined by dashes. After
                // the substitution, the last two characters are cut off before parsing.
                var result = BitConverter.ToString(receivedMessage).Replace(StringTable.StringEntry26(), StringTable.StringEntry17());
                result = result.Remove(result.Length - 2, 2);

                // The parsed number is divided by 1000, so a parsed 1234 becomes 1.234.
                // Double.Parse follows the current culture and throws on text it cannot read,
                // which ends up in the catch below.
                weight = Double.Parse(result) / 1000;
            }
            catch (Exception exception)
            {
                ErrorHandling.LogException(exception);
                // Any failure is logged and passed on to the caller.
                throw;
            }
        }

        #endregion
    }
}
