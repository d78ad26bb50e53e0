/*
 * Implements a serial-port fiscal printer driver directly on FiscalPrinterBase. It publishes its
 * attributes and a single supported device, and sets fiscal, non-fiscal and item-name widths to 30
 * with a 432×96 logo. On connect it sets the Windows_1251 custom encoding before the base
 * connects, then sets both text widths back to 30. Status parsing clears the same two flags as the
 * other drivers. Tax groups map to three codes and payment types to four. Item lines follow
 * FiscalDriver's layout but end with a different string-table terminator and carry no measure
 * field.
 */
using System;
using System.Text;
using System.Globalization;

using App.Text;
using Warehouse.Business.Entities;
using Warehouse.Business.Devices;
using Warehouse.Hardware;
using Warehouse.Data;

namespace DeviceDrivers
{
    #region DP150 EFT driver
    [ValtaTro.Addins.Extension("/Warehouse/Business/Drivers")]
    public class SerialFiscalPrinterDriver : FiscalPrinterBase<SerialDeviceConnector>
    {
        public override SerializableDictionary<string, object> GetAttributes()
        {
            SerializableDictionary<string, object> attributes = new SerializableDictionary<string, object>();

            attributes.Add(StringTable.StringEntry146(), true);

            attributes.Add(StringTable.StringEntry2(), true);

            attributes.Add(StringTable.StringEntry3(), StringTable.StringEntry120());

            attributes.Add(StringTable.StringEntry148(), true);

            attributes.Add(StringTable.StringEntry147(), 115200);

            attributes.Add(StringTable.StringEntry10(), true);

            attributes.Add(StringTable.StringEntry11(), 1251);

            attributes.Add(StringTable.StringEntry155(), true);

            attributes.Add(StringTable.StringEntry108(), true);

            return attributes;
        }

        public override DeviceInfo[] GetSupportedDevices()
        {
            // Only one device entry is published.
            return new DeviceInfo[] {new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry246()) };
        }

        public override void Initialize()
        {
            FiscalTextCharsPerLine = 30;

            NonFiscalTextCharsPerLine = 30;
            itemNameCharsPerLine = 30;
            graphicalLogoWidth = 432;
            graphicalLogoHeight = 96;
            base.Initialize();

        }

        public override void Connect(ConnectParametersCollection connectionParameters)
        {
            if (!Connector.IsConnected)
            {
                Connector.SetPortName(connectionParameters);
                Connector.SetBaudRate(connectionParameters);
                SetPassword(connectionParameters);
                SetEncoding(connectionParameters);
            }

            // Assigned on every Connect, whether or not the connector was already connected, and
            // before base.Connect runs.
            customEnc = DriverBase.CustomEncoding.Windows_1251;
            base.Connect(connectionParameters);

            // Set again after base.Connect, so whatever base.Connect leaves in these fields is
            // replaced with 30.
            NonFiscalTextCharsPerLine = 30;
            FiscalTextCharsPerLine = 30;

        }

        protected override void ParseStatus(byte[] data)
        {
            base.ParseStatus(data);

            // Same two flags as in the other drivers, cleared after base parsing so lastErrorState
            // does not report them.
            lastErrorState.Unset(StringTable.StringEntry194());
            lastErrorState.Unset(StringTable.StringEntry175());
        }

        protected override String TaxGroupToString(FiscalPrinterTaxGroup taxGroup)
        {
            // Only A, B and C have codes; D, E, TaxExempt and any other group are sent with A's
            // code.
            switch (taxGroup)
            {
                case FiscalPrinterTaxGroup.A:
                    return StringTable.StringEntry120();

                case FiscalPrinterTaxGroup.B:
                    return StringTable.StringEntry203();

                case FiscalPrinterTaxGroup.C:
                    return StringTable.StringEntry204();

                default:
                    return StringTable.StringEntry120();
            }
        }

        protected override string PaymentTypeToString(BasePaymentType paymentType)
        {
            // Cash and card get one code each, bank transfer and bonus card share a third, and
            // every other payment type gets StringEntry197.
            switch (paymentType)
            {
                case BasePaymentType.CashCurrency:
                    return StringTable.StringEntry203();
                case BasePaymentType.CardCurrency:
                    return StringTable.StringEntry120();
                case BasePaymentType.BankTransfer:
                case BasePaymentType.BonusCard:
                    return StringTable.StringEntry204();
                default:
                    return StringTable.StringEntry197();
            }
        }

        public override void AddItem(string itemCode, string itemName, double quantity, string measure, double price, double wholeSumBeforeDiscount, double discountRate, FiscalPrinterTaxGroup fpTaxGroup)
        {
            // Same folding as FiscalDriver.AddItem: a discount with more than two significant
            // digits is merged into the price of a single-unit line with rate 0.
            if (Number.GetNumberOfSignificantDigits(discountRate) > 2)
            {
                price *= quantity;
                price += Currency.Round(price * discountRate / 100, PriceType.Regular);
                discountRate = 0;
                quantity = 1;
            }

            itemName = Str.FilterControlCharacters(itemName);
            //trim the string to dev allowed max...
            itemName = Warehouse.Data.Str.Trim(itemName, itemNameCharsPerLine, false);

            StringBuilder itemMessage = new StringBuilder(itemName);
            itemMessage.Append(StringTable.StringEntry247());

            itemMessage.Append(TaxGroupToString(fpTaxGroup));

            NumberFormatInfo nfi = new NumberFormatInfo()
            {
                NumberDecimalSeparator = priceDecimalSeparator,
                NumberGroupSeparator = string.Empty
            };
            //truncate the item price

            price = Math.Round(price, 2, MidpointRounding.AwayFromZero);

            // Price is rounded half away from zero to 2 decimals and capped at maxItemPrice, with
            // no lower bound.
            price = Math.Min(price, maxItemPrice);

            itemMessage.Append(StringTable.StringEntry247());
            itemMessage.Append(price.ToString(StringTable.StringEntry248(), nfi));

            //truncate the quantity
            quantity = Math.Round(quantity, 3, MidpointRounding.AwayFromZero);

            quantity = Math.Min(quantity, maxItemQuantity);
            // A negative quantity becomes 0, for example -2 becomes 0, and IncrementBalance also
            // receives that 0.
            quantity = Math.Max(quantity, 0);

            nfi.NumberDecimalSeparator = quantityDecimalSeparator;

            itemMessage.Append(StringTable.StringEntry247());
            itemMessage.Append(quantity.ToString(StringTable.StringEntry249(), nfi));
            discountRate = Math.Round(discountRate, 2, MidpointRounding.AwayFromZero);
            //truncate the discount
            discountRate = Math.Min(discountRate, 99.99);
            // Example: -120 becomes -99.99, which is sent with the StringEntry203 sign code and
            // the absolute value 99.99.
            discountRate = Math.Max(discountRate, -99.99);

            if (!Number.IsZero(discountRate))
            {
                nfi.NumberDecimalSeparator = priceDecimalSeparator;

                itemMessage.AppendFormat(StringTable.StringEntry250(), discountRate > 0 ? StringTable.StringEntry120() : StringTable.StringEntry203(), Math.Abs(discountRate).ToString(StringTable.StringEntry248(), nfi));
            }
            else
            {
                itemMessage.Append(StringTable.StringEntry251());
            }
            // Ends with StringEntry252 in place of FiscalDriver's StringEntry254 and measure, so
            // no unit of measure is sent.
            itemMessage.Append(StringTable.StringEntry252());
            // The balance is updated with the rounded and clamped values before command 49 is
            // sent.
            IncrementBalance(quantity, price, discountRate);

            SendMessage(49, GetTextBytes(itemMessage.ToString()));
        }
    }
    #endregion
}
