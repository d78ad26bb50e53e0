/*
 * Fiscal printer driver, registered as an extension under the drivers path, built on
 * FiscalPrinterDriver2. It overrides the attribute set, the device list and the command list, and
 * it fixes item names at 30 characters in both Initialize and Connect. OpenFiscal reads the status
 * and sends CloseFiscal or CloseNonFiscal when the matching warning is set, then opens a receipt
 * and resets balance. AddItem turns each line into a text record of code, padded name, price and
 * quantity, adds it to balance, and sends it. Every frame sent through SendFrame is followed by a
 * 50 ms pause.
 */
using System;
using System.Text;
using ValtaTro.Addins;
using Warehouse.Business.Devices;
using Warehouse.Business.Entities;
using Warehouse.Data;
using Warehouse.Hardware;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using App.Text;
using DeviceDrivers;

namespace DeviceDrivers2
{
    [Extension("/Warehouse/Business/Drivers")]
    public class ExtendedFiscalDriver : FiscalPrinterDriver2
	{
        /// <summary>
        /// A new dictionary is built on each call. Compared with StandardFiscalDriver, this one
        /// adds the entries keyed 154 and 107 and sets entry 110 to 30 instead of 34.
        /// </summary>
        public override SerializableDictionary<string, object> GetAttributes()
        {
            SerializableDictionary<string, object> attributes = new SerializableDictionary<string, object>();
            attributes.Add(StringTable.StringEntry146(), true);
            attributes.Add(StringTable.StringEntry2(), true);
            attributes.Add(StringTable.StringEntry3(), StringTable.StringEntry197());
            attributes.Add(StringTable.StringEntry148(), true);
            attributes.Add(StringTable.StringEntry147(), 115200);
            attributes.Add(StringTable.StringEntry154(), true);
            attributes.Add(StringTable.StringEntry107(), 30);
            attributes.Add(StringTable.StringEntry110(), 30);
            attributes.Add(StringTable.StringEntry11(), 1251);
            attributes.Add(StringTable.StringEntry155(), true);
            attributes.Add(StringTable.StringEntry108(), true);
            attributes.Add(StringTable.StringEntry114(), true);
            return attributes;
        }

        public override DeviceInfo[] GetSupportedDevices()
        {
            return new DeviceInfo[] 
			{
                new DeviceInfo(StringTable.StringEntry846(), StringTable.StringEntry896())
			};
		}

        /// <summary>
        /// Takes the base list and drops OpenFiscalWithCashReceiving. List.Remove does nothing if
        /// that command is absent.
        /// </summary>
        public override List<DeviceCommands> SupportedCommands
        {
            get
            {
                List<DeviceCommands> commands = base.SupportedCommands;
                commands.Remove(DeviceCommands.OpenFiscalWithCashReceiving);
                return commands;
            }
        }

        /// <summary>
        /// The width is set after the base call, so it replaces whatever the base set. AddItem
        /// trims and pads names to this width.
        /// </summary>
        public override void Initialize()
		{
			base.Initialize();
            itemNameCharsPerLine = 30;
		}

        /// <summary>
        /// Connect sets the same 30-character width again after the base connect runs.
        /// </summary>
        public override void Connect(ConnectParametersCollection parameters)
        {
            base.Connect(parameters);
            itemNameCharsPerLine = 30;
        }

		/// <summary>
		/// The base method parses the frame first, then one flag is cleared, so that state never
		/// remains set by this driver.
		/// </summary>
		protected override void UpdateErrorState(byte[] frameData)
		{
			base.UpdateErrorState(frameData);
			
			lastErrorState.Unset(StringTable.StringEntry174());
		}

		public override void OpenFiscal()
		{
			// The status is refreshed first so that the two warning checks below read current
			// flags.
			GetStatus();
			
			if (lastErrorState.CheckWarning(StringTable.StringEntry177()))
			{
				SendCommand(FiscalPrinterDriver<SerialDeviceConnector>.PrinterCommand.CloseFiscal, Array.Empty<byte>());
			}

			if (lastErrorState.CheckWarning(StringTable.StringEntry179()))
			{
				SendCommand(FiscalPrinterDriver<SerialDeviceConnector>.PrinterCommand.CloseNonFiscal, Array.Empty<byte>());
			}
			// The payload is two string-table fields, a separator, and then the operator password.
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(StringTable.StringEntry120());
			sb.Append(StringTable.StringEntry820());
			sb.Append(operatorPassword);
			SendCommand(FiscalPrinterDriver<SerialDeviceConnector>.PrinterCommand.OpenFiscal, GetTextBytes(sb.ToString()));
            // Balance is reset here so that UpdateBalance in AddItem accumulates only this
            // receipt's lines.
            balance = 0;
		}
		
		public override void AddItem(string inpCode, string inpName, double inpQtty, string inpMeasure, 
			                         double inpPrice, double inpTotal, double inpDiscPercent, FiscalPrinterTaxGroup inpTaxGroup)
		{
			// The discount is folded into a single-unit price. For example, price 10, quantity 3
			// and percent -12.5 give price 30 plus the rounded -3.75, then quantity 1 and percent
			// 0.
			if (Warehouse.Data.Number.GetNumberOfSignificantDigits(inpDiscPercent) > 2) //no more then 2 digits allowed 
			{
				inpPrice*= inpQtty;
				inpPrice+= Currency.Round(inpPrice*inpDiscPercent/100, PriceType.Selling);
				inpDiscPercent = 0;
				inpQtty = 1;
			}

            // убираем CR/LF
            inpName = Str.FilterControlCharacters(inpName);
            // обрезаем имя до максимальной длины
            inpName = Warehouse.Data.Str.Trim(inpName, itemNameCharsPerLine, false);
            // The name has already been stripped of control characters and trimmed, so PadRight
            // gives a field of exactly itemNameCharsPerLine characters.
            StringBuilder sb = new StringBuilder(inpCode + StringTable.StringEntry820() + inpName.PadRight(itemNameCharsPerLine));
            sb.Append(StringTable.StringEntry820());
            sb.Append(StringTable.StringEntry897());
            sb.Append(StringTable.StringEntry820());

			// An empty group separator keeps thousands separators out of the numbers. The decimal
			// separator comes from the driver's price setting.
			NumberFormatInfo n = new NumberFormatInfo();
			n.NumberDecimalSeparator = priceDecimalSeparator;
			n.NumberGroupSeparator = String.Empty;
			
            // Округлить цену и проверить ограничения
			inpPrice = Math.Round(inpPrice, 2, MidpointRounding.AwayFromZero);
			inpPrice = Math.Min(inpPrice, maxItemPrice);
	
            sb.Append(StringTable.StringEntry820());
            sb.Append(inpPrice.ToString(StringTable.StringEntry248(), n));

            // Округлить количество и проверить ограничения
			inpQtty = Math.Round(inpQtty, 3, MidpointRounding.AwayFromZero);
			inpQtty = Math.Min(inpQtty, maxItemQuantity);
			inpQtty = Math.Max(inpQtty, 0);
			
			// The same format object is reused, with only the decimal separator switched to the
			// quantity setting.
			n.NumberDecimalSeparator = quantityDecimalSeparator;
            sb.Append(StringTable.StringEntry28());
            sb.Append(inpQtty.ToString(StringTable.StringEntry249(), n));

			// Balance is given the rounded and clamped values, so it matches what is sent to the
			// printer.
			UpdateBalance(inpQtty, inpPrice, inpDiscPercent);
			SendCommand(FiscalPrinterDriver<SerialDeviceConnector>.PrinterCommand.AddItem, GetTextBytes(sb.ToString()));
        }
		
		/// <summary>
		/// The same string is returned for every tax group, and the argument is ignored.
		/// </summary>
		protected override string TaxGroupText(FiscalPrinterTaxGroup taxGroup)
        {
            return StringTable.StringEntry17();
        }

		public override void SendFrame(byte command, params byte[] commandArgs)
		{
			base.SendFrame(command,commandArgs);
			// This blocks the calling thread for 50 ms after every frame, including frames sent by
			// base-class methods through this override.
			System.Threading.Thread.Sleep(50);
		}
	}
}
