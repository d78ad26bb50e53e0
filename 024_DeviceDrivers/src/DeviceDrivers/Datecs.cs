/*
 * Defines a serial-port receipt printer driver and the generic fiscal base class it builds on.
 * SerialReceiptDriver publishes its configuration attributes and supported devices, sets line
 * widths before base initialization, configures the serial connector, password and encoding only
 * while disconnected, and after connecting sends a named command sequence line by line.
 * ReceiptPrinterDriver2 supplies a lazily built command list that subclasses can change. It reads
 * header, footer and details text from the connection parameters before the base connects and
 * formats fiscal text lines. After each status query it reacts to two information flags, either
 * finishing the open receipt or sending one command with no payload.
 */
using System.Collections.Generic;
using System.Text;
using System.Threading;
using App.Text;
using Warehouse.Business.Devices;
using Warehouse.Data;
using Warehouse.Hardware;

namespace DeviceDrivers
{
    #region Classic driver
    /// <summary>
    /// Registered through the add-in Extension attribute under the drivers path.
    /// </summary>
    [ValtaTro.Addins.Extension("/Warehouse/Business/Drivers")]
    public class SerialReceiptDriver : ReceiptPrinterDriver2<SerialDeviceConnector>
    {
        /// <summary>
        /// Builds a new dictionary on each call; keys come from the string table and values are
        /// booleans, strings or plain numbers.
        /// </summary>
        public override SerializableDictionary<string, object> GetAttributes()
        {
            SerializableDictionary<string, object> attributes = new SerializableDictionary<string, object>();

            attributes.Add(StringTable.StringEntry146(), true);

            attributes.Add(StringTable.StringEntry2(), true);

            attributes.Add(StringTable.StringEntry3(), StringTable.StringEntry120());

            attributes.Add(StringTable.StringEntry148(), true);

            attributes.Add(StringTable.StringEntry147(), 38400);

            attributes.Add(StringTable.StringEntry10(), true);

            attributes.Add(StringTable.StringEntry11(), 1251);

            attributes.Add(StringTable.StringEntry155(), true);

            attributes.Add(StringTable.StringEntry108(), true);

            attributes.Add(StringTable.StringEntry114(), true);

            return attributes;
        }

        public override DeviceInfo[] GetSupportedDevices()
        {
            // All eight entries share the same first string-table value and differ only in the
            // second.
            return new DeviceInfo[] {new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry237()), new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry238()), new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry239()),
                                     new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry240()), new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry241()),
                                     new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry242()), new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry243()),
                                     new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry244())};
        }

        public override void Initialize()
        {
            // Widths are assigned before base.Initialize so they are already in place while the
            // base initializes.
            itemNameCharsPerLine = 22;

            FiscalTextCharsPerLine = 30;
            NonFiscalTextCharsPerLine = 40;

            base.Initialize();
            // The SupportedCommands getter caches its list, so this Remove lasts for later reads.
            // This driver therefore reports the base list without PrintBarcode.
            SupportedCommands.Remove(DeviceCommands.PrintBarcode);
        }

        public override void Connect(ConnectParametersCollection connectionParameters)
        {
            // Port, baud rate, password and encoding are applied only when the connector is not
            // connected; reconnecting over a live connector keeps the earlier settings.
            if (!Connector.IsConnected)
            {
                Connector.SetPortName(connectionParameters);
                Connector.SetBaudRate(connectionParameters);
                SetPassword(connectionParameters);
                SetEncoding(connectionParameters);
            }

            base.Connect(connectionParameters);

            // The command sequence goes out only after base.Connect, because SendCommandSequence
            // sends its messages through the connector.
            SendCommandSequence(StringTable.StringEntry245());
        }

        /// <summary>
        /// Sends each non-empty line of the translated sequence as a separate command 80, with a
        /// suffix formatted from 200. Device debug logging is switched off for the loop and
        /// restored to its previous value afterwards.
        /// </summary>
        protected override void SendCommandSequence(string imageName)
        {
            bool debugState = DriverHelper.DEBUG_DEVICES;

            DriverHelper.DEBUG_DEVICES = false;

            foreach (string s in TranslateCommandSequence(imageName))
            {
                if (!string.IsNullOrEmpty(s))
                {
                    StringBuilder temp = new StringBuilder();
                    temp.Append(s);
                    temp.AppendFormat(StringTable.StringEntry236(), 200);
                    SendMessage(80, GetTextBytes(temp.ToString()));

                    // The 100 ms pause follows each sent line; empty lines are skipped without a
                    // pause.
                    Thread.Sleep(100);
                }
            }
            DriverHelper.DEBUG_DEVICES = debugState;
        }
    }

    #endregion

    #region Fiscal receipt printer base class
    /// <summary>
    /// T must derive from DeviceConnector and have a parameterless constructor.
    /// </summary>
    public class ReceiptPrinterDriver2<T> : NonFiscalReceiptPrinter<T>, IAddinDriver where T : DeviceConnector, new()
    {
        private List<DeviceCommands> supportedCommands;

        /// <summary>
        /// Only subclasses can construct it. It sets the separator that PrintTextFiscal appends and
        /// marks the receipt document as fiscal.
        /// </summary>
        protected ReceiptPrinterDriver2()
        {
            MARKER_DATA_SEPARATOR = StringTable.StringEntry125();
            receiptDocument.IsFiscalPrinter = true;
        }

        public override List<DeviceCommands> SupportedCommands
        {
            get
            {
                // Built on the first read and then returned as the same list object, so changes
                // made by callers, such as SerialReceiptDriver.Initialize, are seen by every later
                // reader.
                if (supportedCommands != null)
                    return supportedCommands;

                supportedCommands = new List<DeviceCommands>
                {
                    DeviceCommands.Initialize,
                    DeviceCommands.Payment,
                    DeviceCommands.PrintTextFiscal,
                    DeviceCommands.OpenFiscal,
                    DeviceCommands.Subtotal,
                    DeviceCommands.AddItem,
                    DeviceCommands.VoidFiscal,
                    DeviceCommands.SetDateTime,
                    DeviceCommands.DailyXReport,
                    DeviceCommands.DailyZReport,
                    DeviceCommands.DetailFMReportByNumbers,
                    DeviceCommands.DetailFMReportByDates,
                    DeviceCommands.ShortFMReportByNumbers,
                    DeviceCommands.ShortFMReportByDates,
                    DeviceCommands.ServiceOperation,
                    DeviceCommands.CashIn,
                    DeviceCommands.CashOut,
                    DeviceCommands.GetDateTime,
                    DeviceCommands.OperatorReport,
                    DeviceCommands.DepartmentReport,
                    DeviceCommands.ItemReport,
                    DeviceCommands.TaxRatesReport,
                    DeviceCommands.PaymentsReport,
                    DeviceCommands.ElectronicJournalReport,
                    DeviceCommands.PrintBarcode,
                    DeviceCommands.PrintGraphicalLogo,
                    DeviceCommands.OpenNonFiscal,
                    DeviceCommands.CloseNonFiscal,
                    DeviceCommands.PrintTextNonFiscal,
                    DeviceCommands.CutPaper,
                    DeviceCommands.OpenCashDrawer,
                    DeviceCommands.PaperFeed,
                    DeviceCommands.CloseFiscal
                };
                return supportedCommands;
            }
        }

        public override void Connect(ConnectParametersCollection connectionParameters)
        {
            // Direct casts: a null value stays null, while a non-string value throws
            // InvalidCastException before base.Connect runs.
            header = (string)connectionParameters[ConnectParameters.Header];
            footer = (string)connectionParameters[ConnectParameters.Footer];
            detailsText = (string)connectionParameters[ConnectParameters.DetailsText];

            base.Connect(connectionParameters);
        }

        public override void PrintTextFiscal(string text, DriverBase.TextAlign align)
        {
            text = DriverBase.GetAlignedString(text, FiscalTextCharsPerLine, align);
            // An empty or null aligned result is replaced by a string-table placeholder, so a text
            // line is still sent.
            if (string.IsNullOrEmpty(text))
                text = StringTable.StringEntry127();

            text += MARKER_DATA_SEPARATOR;
            SendMessage(54, GetTextBytes(text));
        }

        protected override void ParseStatus(byte[] data)
        {
            // The base parses the status bytes first; the two flags are cleared afterwards so
            // later checks of lastErrorState don't see them.
            base.ParseStatus(data);

            lastErrorState.Unset(StringTable.StringEntry194());
            lastErrorState.Unset(StringTable.StringEntry175());
        }

        public override void GetStatus()
        {
            base.GetStatus();

            // If the first flag is set, Payment then CloseFiscal complete the pending receipt.
            // Otherwise, if the second flag is set, command 39 is sent with an empty payload.
            if (lastErrorState.CheckInformation(StringTable.StringEntry177()))
            {
                Payment();

                CloseFiscal();
            }
            else if (lastErrorState.CheckInformation(StringTable.StringEntry179()))
            {
                SendMessage(39, new byte[0]);
            }
        }
    }
    #endregion
}
