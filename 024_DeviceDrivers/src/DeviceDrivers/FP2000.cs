/*
 * Defines fiscal printer drivers that build separator-joined command strings from string-table
 * parts and send them by numeric command code through SendMessage. ShiftFiscalDriver caches
 * whether a shift is open. It queries the device once while that is unknown, opens a shift when it
 * is closed, and marks it closed after a Z report. Its GetStatus can print a Z or X report before
 * checking the shift again. FiscalDriver formats sale item lines, rounding and clamping price,
 * quantity and discount, and maps tax groups to codes. EthernetFiscalDriver2 and
 * SerialFiscalDriver bind FiscalDriver to a network or a serial connector, each with its own
 * attributes, device list, text widths and logo size.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using App.Text;
using Warehouse.Business.Devices;
using Warehouse.Business.Entities;
using Warehouse.Data;
using Warehouse.Hardware;

namespace DeviceDrivers
{
    #region Generic DATECS driver base class
    /// <summary>
    /// CheckOperatorMode and CheckClockValid here hide the base members with new, so calls made
    /// through a FiscalPrinterBase reference still reach the base versions.
    /// </summary>
    public class ShiftFiscalDriver<T> : FiscalPrinterBase<T>, IAddinDriver where T : DeviceConnector, new()
    {
        /// <summary>
        /// null means the shift state has not yet been read from the device; true or false is the
        /// cached state, and DailyZReport sets it to false.
        /// </summary>
        protected bool? shiftIsOpen;

        public override void OpenFiscal()
        {
            // GetStatus runs first and may close a pending receipt and open a shift before the
            // receipt is opened.
            GetStatus();

            SendMessage(57, GetTextBytes(StringTable.StringEntry273()));

            StringBuilder sb = new StringBuilder();

            if (!string.IsNullOrWhiteSpace(openFiscalParameters))
            {
                // The optional second command 57 carries 1 when openFiscalParameters contains
                // StringEntry85 and 0 otherwise; it is skipped when the parameters are null or
                // blank.
                int invoiceFlag = openFiscalParameters.Contains(StringTable.StringEntry85()) ? 1 : 0;

                sb.Append(invoiceFlag);
                sb.Append(StringTable.StringEntry247());
                sb.Append(StringTable.StringEntry17());
                sb.Append(StringTable.StringEntry247());

                SendMessage(57, GetTextBytes(sb.ToString()));
            }

            // The builder is reused, and Clear drops the optional 57 payload so that the 48
            // message starts empty.
            sb.Clear();

            sb.Append(StringTable.StringEntry120());
            sb.Append(StringTable.StringEntry247());
            sb.Append(operatorPassword); //	пароль
            sb.Append(StringTable.StringEntry247());
            sb.Append(StringTable.StringEntry120());
            sb.Append(StringTable.StringEntry247());
            // Takes the operation-type code from this class's string-returning CheckClockValid,
            // not from the base member it hides.
            sb.Append(this.CheckClockValid());
            sb.Append(StringTable.StringEntry247());
            sb.Append(StringTable.StringEntry247());
            SendMessage(48, GetTextBytes(sb.ToString()));

            // The running balance restarts at zero for the new receipt.
            balance = 0;
        }

        protected new virtual void CheckOperatorMode()
        {
            if (!shiftIsOpen.HasValue)
            {
                // Queried only while the state is unknown. The reply arguments are decoded with
                // defaultEnc and split on tab. If the reply has fewer than two fields, indexing
                // throws and shiftIsOpen stays null.
                SendMessage((byte)77, new byte[0]);
                string[] shiftState = defaultEnc.GetString(receivedArguments).Split('\t');

                shiftIsOpen = shiftState[1] == StringTable.StringEntry120();
            }
            if (shiftIsOpen == false)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(StringTable.StringEntry120());
                sb.Append(StringTable.StringEntry247());
                sb.Append(operatorPassword); //	пароль
                sb.Append(StringTable.StringEntry247());
                sb.Append(StringTable.StringEntry120());
                sb.Append(StringTable.StringEntry247());
                // Unlike OpenFiscal, the last field here is a fixed string-table entry instead of
                // CheckClockValid's result.
                sb.Append(StringTable.StringEntry4());
                sb.Append(StringTable.StringEntry247());
                sb.Append(StringTable.StringEntry247());
                SendMessage(48, GetTextBytes(sb.ToString()));

                // Cached without reading a reply, so later calls skip both the query and the open
                // until DailyZReport sets it to false.
                shiftIsOpen = true;
            }
        }

        public override void DailyZReport(bool clearRegs, out String response, out Dictionary<FiscalPrinterTaxGroup, double> report)
        {
            base.DailyZReport(clearRegs, out response, out report);

            // Marks the shift closed, so the next CheckOperatorMode opens a new one without
            // querying the device.
            shiftIsOpen = false;
        }

        protected override void ParseStatus(byte[] data)
        {
            base.ParseStatus(data);

            lastErrorState.Unset(StringTable.StringEntry194());
            lastErrorState.Unset(StringTable.StringEntry175());
        }

        public override void GetStatus()
        {
            base.GetStatus();

            if (lastErrorState.CheckInformation(StringTable.StringEntry177()))
            {
                Payment();

                CloseFiscal();
            }
            else if (lastErrorState.CheckInformation(StringTable.StringEntry179()))
            {
                SendMessage(39, new byte[0]);
            }

            // Uses the base CheckClockValid, which returns a bool. When it is true, the base
            // CheckOperatorMode decides between a Z report with clearRegs true and an X report,
            // and both outputs are discarded.
            if (base.CheckClockValid())
            {
                string temp; Dictionary<FiscalPrinterTaxGroup, double> temp2;

                if (base.CheckOperatorMode())
                {
                    // This call goes through the override below, so shiftIsOpen becomes false
                    // here.
                    DailyZReport(true, out temp, out temp2);
                }
                else
                {
                    DailyXReport(true, out temp, out temp2);
                }
            }

            // Runs after any Z report above, so a shift that report closed is reopened here.
            this.CheckOperatorMode();
        }

        public override void OpenCashDrawer()
        {
            // GetStatus runs first so a pending receipt is handled and a shift exists before
            // command 106 is sent with a separator as its payload.
            GetStatus();

            SendMessage(106, GetTextBytes(StringTable.StringEntry247()));
        }

        public override List<DeviceCommands> SupportedCommands
        {
            get
            {
                // Each read adds CopyReceipt and FastReport to the list returned by
                // base.SupportedCommands before returning it.
                List<DeviceCommands> commands = base.SupportedCommands;

                commands.Add(DeviceCommands.CopyReceipt);
                commands.Add(DeviceCommands.FastReport);

                return commands;
            }
        }

        /// <summary>
        /// Returns a string-table code chosen by OperationType. ReturnSale, any type not listed,
        /// and any exception from reading OperationType all give StringEntry197.
        /// </summary>
        public new virtual string CheckClockValid()
        {
            try
            {
                switch (OperationType)
                {
                    case OperationType.RetailSale:
                        return StringTable.StringEntry203();
                    case OperationType.ReturnSale:
                        return StringTable.StringEntry197();
                    case OperationType.CashInFlow:
                        return StringTable.StringEntry120();
                    case OperationType.InWayOut:
                        return StringTable.StringEntry204();
                    default:
                        return StringTable.StringEntry197();
                }
            }
            catch
            {
                return StringTable.StringEntry197();
            }
        }
    }
    #endregion

    #region Generic fiscal driver base class
    /// <summary>
    /// Connector-generic fiscal base for the Ethernet and serial drivers below. It overrides
    /// receipt opening, item lines and tax-group codes.
    /// </summary>
    public class FiscalDriver<T> : FiscalPrinterBase<T> where T : DeviceConnector, new()
    {
        protected override void ParseStatus(byte[] data)
        {
            base.ParseStatus(data);

            lastErrorState.Unset(StringTable.StringEntry194());
            lastErrorState.Unset(StringTable.StringEntry175());
        }

        public override void OpenFiscal()
        {
            // Sends a single command 48 after GetStatus. The password is left-padded with zeros to
            // four characters, so "7" becomes "0007".
            GetStatus();

            StringBuilder sb = new StringBuilder();

            sb.Append(StringTable.StringEntry120());
            sb.Append(StringTable.StringEntry247());
            sb.Append(operatorPassword.PadLeft(4, '0'));
            sb.Append(StringTable.StringEntry247());
            sb.Append(StringTable.StringEntry120());
            sb.Append(StringTable.StringEntry247());
            // When openFiscalParameters equals StringEntry17, both trailing fields are that entry.
            // Otherwise they carry StringEntry253 and the raw openFiscalParameters.
            sb.Append(openFiscalParameters == StringTable.StringEntry17() ? StringTable.StringEntry17() : StringTable.StringEntry253());
            sb.Append(StringTable.StringEntry247());
            sb.Append(openFiscalParameters == StringTable.StringEntry17() ? StringTable.StringEntry17() : openFiscalParameters);
            sb.Append(StringTable.StringEntry247());
            SendMessage(48, GetTextBytes(sb.ToString()));

            balance = 0;
        }

        public override List<DeviceCommands> SupportedCommands
        {
            get
            {
                List<DeviceCommands> commands = base.SupportedCommands;

                commands.Add(DeviceCommands.ReprintLastReceipt);

                return commands;
            }
        }

        public override void AddItem(string itemCode, string itemName, double quantity, string measure, double price, double wholeSumBeforeDiscount, double discountRate, FiscalPrinterTaxGroup fpTaxGroup)
        {
            // Folds the discount into a single-unit line. For example, with quantity 3, price 10
            // and rate 12.5, price becomes 30 plus Currency.Round(3.75), quantity becomes 1 and
            // rate becomes 0.
            if (Number.GetNumberOfSignificantDigits(discountRate) > 2)
            {
                price *= quantity;
                price += Currency.Round(price * discountRate / 100, PriceType.Regular);
                discountRate = 0;
                quantity = 1;
            }

            // Control characters are filtered before the trim, so the itemNameCharsPerLine limit
            // applies to the filtered text.
            itemName = Str.FilterControlCharacters(itemName);
            //trim the string to dev allowed max...
            itemName = Str.Trim(itemName, itemNameCharsPerLine, false);

            StringBuilder itemMessage = new StringBuilder(itemName);
            itemMessage.Append(StringTable.StringEntry247());

            itemMessage.Append(TaxGroupToString(fpTaxGroup));

            // One NumberFormatInfo is reused for price, quantity and discount, with only its
            // decimal separator switched. The group separator stays empty, so no thousands
            // separators are emitted.
            NumberFormatInfo nfi = new NumberFormatInfo()
            {
                NumberDecimalSeparator = priceDecimalSeparator,
                NumberGroupSeparator = string.Empty
            };
            //truncate the item price

            price = Math.Round(price, 2, MidpointRounding.AwayFromZero);

            // Rounded half away from zero to 2 decimals (2.125 becomes 2.13) and capped at
            // maxItemPrice; there is no lower bound.
            price = Math.Min(price, maxItemPrice);

            itemMessage.Append(StringTable.StringEntry247());
            itemMessage.Append(price.ToString(StringTable.StringEntry248(), nfi));

            //truncate the quantity
            quantity = Math.Round(quantity, 3, MidpointRounding.AwayFromZero);

            // Quantity is rounded to 3 decimals and clamped to 0..maxItemQuantity, so a negative
            // quantity is sent as 0.
            quantity = Math.Min(quantity, maxItemQuantity);
            quantity = Math.Max(quantity, 0);

            nfi.NumberDecimalSeparator = quantityDecimalSeparator;

            itemMessage.Append(StringTable.StringEntry247());
            itemMessage.Append(quantity.ToString(StringTable.StringEntry249(), nfi));
            discountRate = Math.Round(discountRate, 2, MidpointRounding.AwayFromZero);
            //truncate the discount
            discountRate = Math.Min(discountRate, 99.99);
            // Clamped to ±99.99, so 150 becomes 99.99 and -120 becomes -99.99.
            discountRate = Math.Max(discountRate, -99.99);

            // A non-zero rate is written with a sign code chosen by whether it is positive,
            // followed by its absolute value in the price format; a zero rate gets a fixed
            // string-table field instead.
            if (!Number.IsZero(discountRate))
            {
                nfi.NumberDecimalSeparator = priceDecimalSeparator;

                itemMessage.AppendFormat(StringTable.StringEntry250(), discountRate > 0 ? StringTable.StringEntry120() : StringTable.StringEntry203(), Math.Abs(discountRate).ToString(StringTable.StringEntry248(), nfi));
            }
            else
            {
                itemMessage.Append(StringTable.StringEntry251());
            }
            itemMessage.Append(StringTable.StringEntry254());
            // Measure is cut to its first 6 characters; null or whitespace uses a string-table
            // default.
            itemMessage.Append(string.IsNullOrWhiteSpace(measure) ? StringTable.StringEntry255() : new string(measure.Take(6).ToArray()));
            itemMessage.Append(StringTable.StringEntry247());
            // The balance uses the rounded and clamped values, so it matches the figures in the
            // line being sent.
            IncrementBalance(quantity, price, discountRate);

            SendMessage(49, GetTextBytes(itemMessage.ToString()));
        }

        /// <summary>
        /// A through E and TaxExempt each get their own string-table code; any other group falls
        /// back to A's code.
        /// </summary>
        protected override string TaxGroupToString(FiscalPrinterTaxGroup taxGroup)
        {
            switch (taxGroup)
            {
                case FiscalPrinterTaxGroup.A:
                    return StringTable.StringEntry120();

                case FiscalPrinterTaxGroup.B:
                    return StringTable.StringEntry203();

                case FiscalPrinterTaxGroup.C:
                    return StringTable.StringEntry204();

                case FiscalPrinterTaxGroup.D:
                    return StringTable.StringEntry4();

                case FiscalPrinterTaxGroup.E:
                    return StringTable.StringEntry256();

                case FiscalPrinterTaxGroup.TaxExempt:
                    return StringTable.StringEntry257();

                default:
                    return StringTable.StringEntry120();
            }
        }
    }
    #endregion

    #region Generic driver for Ethernet DATECS printers
    /// <summary>
    /// Network-connected FiscalDriver with a seven-entry device list, 30- and 32-character text and
    /// item-name widths, and a 432×96 logo size.
    /// </summary>
    [ValtaTro.Addins.Extension("/Warehouse/Business/Drivers")]
    public class EthernetFiscalDriver2 : FiscalDriver<EthernetDeviceConnector>
    {
        public override SerializableDictionary<string, object> GetAttributes()
        {
            SerializableDictionary<string, object> attributes = new SerializableDictionary<string, object>();

            attributes.Add(StringTable.StringEntry0(), true);

            attributes.Add(StringTable.StringEntry1(), true);

            attributes.Add(StringTable.StringEntry2(), true);

            attributes.Add(StringTable.StringEntry3(), StringTable.StringEntry120());

            attributes.Add(StringTable.StringEntry10(), true);

            attributes.Add(StringTable.StringEntry154(), true);

            attributes.Add(StringTable.StringEntry223(), 3999);

            attributes.Add(StringTable.StringEntry224(), StringTable.StringEntry225());

            attributes.Add(StringTable.StringEntry110(), 42);

            attributes.Add(StringTable.StringEntry11(), 1251);

            attributes.Add(StringTable.StringEntry155(), true);

            attributes.Add(StringTable.StringEntry226(), true);

            return attributes;
        }

        public override DeviceInfo[] GetSupportedDevices()
        {
            return new DeviceInfo[] {
                new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry258()),
                new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry259()),
                new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry260()),
                new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry261()),
                new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry262()),
                new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry263()),
                new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry264()) };
        }

        public override void Initialize()
        {
            FiscalTextCharsPerLine = 30;
            itemNameCharsPerLine = 32;
            graphicalLogoWidth = 432;
            graphicalLogoHeight = 96;

            base.Initialize();
        }

        public override void Connect(ConnectParametersCollection connectionParameters)
        {
            // Address and port are set only while disconnected, but encoding and password are
            // applied on every Connect. SerialFiscalDriver sets both only while disconnected.
            if (!Connector.IsConnected)
            {
                Connector.SetNetworkAddress(connectionParameters);
                Connector.SetNetworkPort(connectionParameters);
            }

            SetEncoding(connectionParameters);
            SetPassword(connectionParameters);

            base.Connect(connectionParameters);
        }
    }
    #endregion

    #region Generic driver for serial port DATECS printers
    /// <summary>
    /// Serial counterpart of EthernetFiscalDriver2 with the same widths and logo size and an
    /// eight-entry device list.
    /// </summary>
    [ValtaTro.Addins.Extension("/Warehouse/Business/Drivers")]
    public class SerialFiscalDriver : FiscalDriver<SerialDeviceConnector>
    {
        public override SerializableDictionary<string, object> GetAttributes()
        {
            SerializableDictionary<string, object> attributes = new SerializableDictionary<string, object>();

            attributes.Add(StringTable.StringEntry146(), true);

            attributes.Add(StringTable.StringEntry2(), true);

            attributes.Add(StringTable.StringEntry3(), StringTable.StringEntry120());

            attributes.Add(StringTable.StringEntry148(), true);

            attributes.Add(StringTable.StringEntry147(), 115200);

            attributes.Add(StringTable.StringEntry110(), 42);

            attributes.Add(StringTable.StringEntry154(), true);

            attributes.Add(StringTable.StringEntry10(), true);

            attributes.Add(StringTable.StringEntry11(), 1251);

            attributes.Add(StringTable.StringEntry155(), true);

            return attributes;
        }

        public override DeviceInfo[] GetSupportedDevices()
        {
            return new DeviceInfo[] {
                new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry265()),
                new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry266()),
                new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry267()),
                new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry268()),
                new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry269()),
                new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry270()),
                new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry271()),
                new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry272()) };
        }

        public override void Initialize()
        {
            FiscalTextCharsPerLine = 30;
            itemNameCharsPerLine = 32;
            graphicalLogoWidth = 432;
            graphicalLogoHeight = 96;

            base.Initialize();
        }

        public override void Connect(ConnectParametersCollection connectionParameters)
        {
            // Port, baud rate, password and encoding are all skipped when the connector is already
            // connected.
            if (!Connector.IsConnected)
            {
                Connector.SetPortName(connectionParameters);
                Connector.SetBaudRate(connectionParameters);
                SetPassword(connectionParameters);
                SetEncoding(connectionParameters);
            }

            base.Connect(connectionParameters);
        }
    }
    #endregion
}
