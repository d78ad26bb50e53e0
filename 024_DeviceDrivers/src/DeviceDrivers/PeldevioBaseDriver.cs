/*
 * Implements four fiscal receipt-printer drivers, all registered as add-in extensions under the
 * same drivers path and all built on ReceiptPrinterDriver2. Three of them talk through a
 * SerialDeviceConnector. They share a 28-column fiscal width, remove the cash-drawer command after
 * base initialization, configure port, baud rate, password and encoding only while disconnected,
 * and decode the same six-byte status block into lastErrorState. The fourth uses an
 * EthernetDeviceConnector, uses wider text and a graphical logo, and is the only one that actually
 * transmits command sequences. The item-oriented serial driver also overrides the receipt flow:
 * OpenFiscal resets balance, each AddItem sends, queues and adds to it, and PrintTextFiscal and
 * CloseFiscal follow.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using App.Text;
using ValtaTro.Addins;
using Warehouse.Business.Devices;
using Warehouse.Data;
using Warehouse.Hardware;

namespace DeviceDrivers
{
	/// <summary>
	/// Serial driver that covers ten device entries under one shared first name; it adds no receipt
	/// logic of its own beyond status decoding.
	/// </summary>
	[Extension("/Warehouse/Business/Drivers")]
	public class BasicSerialFiscalDriver : ReceiptPrinterDriver2<SerialDeviceConnector>
	{
		/// <summary>
		/// Builds a new dictionary on every call with twelve entries keyed by string-table entries;
		/// the 28 here matches the FiscalTextCharsPerLine value that Initialize assigns.
		/// </summary>
		public override SerializableDictionary<string, object> GetAttributes()
		{
			SerializableDictionary<string, object> serializableDictionary = new SerializableDictionary<string, object>();

			serializableDictionary.Add(StringTable.StringEntry146(), true);

			serializableDictionary.Add(StringTable.StringEntry2(), true);

			serializableDictionary.Add(StringTable.StringEntry3(), StringTable.StringEntry120());

			serializableDictionary.Add(StringTable.StringEntry148(), true);

			serializableDictionary.Add(StringTable.StringEntry147(), 9600);

			serializableDictionary.Add(StringTable.StringEntry110(), 28);

			serializableDictionary.Add(StringTable.StringEntry154(), true);

			serializableDictionary.Add(StringTable.StringEntry10(), true);

			serializableDictionary.Add(StringTable.StringEntry11(), 1251);

			serializableDictionary.Add(StringTable.StringEntry155(), true);

			serializableDictionary.Add(StringTable.StringEntry108(), true);

			serializableDictionary.Add(StringTable.StringEntry114(), true);

			return serializableDictionary;
		}

		/// <summary>
		/// Every entry shares StringEntry156 as its first argument and differs only in the second,
		/// giving ten supported models.
		/// </summary>
		public override DeviceInfo[] GetSupportedDevices()
		{
			return new DeviceInfo[]
			{
				new DeviceInfo(StringTable.StringEntry156(), StringTable.StringEntry157()),

				new DeviceInfo(StringTable.StringEntry156(), StringTable.StringEntry158()),

				new DeviceInfo(StringTable.StringEntry156(), StringTable.StringEntry159()),

				new DeviceInfo(StringTable.StringEntry156(), StringTable.StringEntry160()),

				new DeviceInfo(StringTable.StringEntry156(), StringTable.StringEntry161()),

				new DeviceInfo(StringTable.StringEntry156(), StringTable.StringEntry162()),

				new DeviceInfo(StringTable.StringEntry156(), StringTable.StringEntry163()),

				new DeviceInfo(StringTable.StringEntry156(), StringTable.StringEntry164()),

				new DeviceInfo(StringTable.StringEntry156(), StringTable.StringEntry165()),

				new DeviceInfo(StringTable.StringEntry156(), StringTable.StringEntry166())
			};
		}

		/// <summary>
		/// The width is assigned before base.Initialize so it is already in place while the base
		/// runs; the removal comes after, so it wins even if the base added OpenCashdrawer.
		/// </summary>
		public override void Initialize()
		{
			FiscalTextCharsPerLine = 28;

			base.Initialize();

			SupportedCommands.Remove(DeviceCommands.OpenCashdrawer);
		}

		/// <summary>
		/// Port, baud rate, password and encoding are applied only when the connector is not yet
		/// connected, but base.Connect runs on every call.
		/// </summary>
		public override void Connect(ConnectParametersCollection debug)
		{
			if (!Connector.IsConnected)
			{
				Connector.SetPortName(debug);

				Connector.SetBaudRate(debug);

				SetPassword(debug);

				SetEncoding(debug);
			}

			base.Connect(debug);
		}

		/// <summary>
		/// Empty override, so any command sequence handed to this driver is dropped without being
		/// sent.
		/// </summary>
		protected override void SendCommandSequence(string commands)
		{
		}

		/// <summary>
		/// Expects exactly six status bytes and maps individual bits of each byte to an error,
		/// warning or information entry; bits that are not tested leave the state untouched.
		/// </summary>
		protected override void ParseStatus(byte[] status)
		{
			// Clearing first means the state reflects only this status block, with nothing carried
			// over from the previous call.
			this.lastErrorState.Clear();

			// A null or wrong-length block yields a single warning and no bit decoding, for
			// example a five-byte reply.
			if (status == null || status.Length != 6)
			{
				this.lastErrorState.SetWarning(StringTable.StringEntry18());

				return;
			}

			// Example: status[0] = 5 (bits 1 and 4) sets error StringEntry167 and warning
			// StringEntry169; bit 8 of this byte is not checked.
			byte num = status[0];

			if ((num & 1) == 1)
			{
				this.lastErrorState.SetError(StringTable.StringEntry167());
			}

			if ((num & 2) == 2)
			{
				this.lastErrorState.SetError(StringTable.StringEntry168());
			}

			if ((num & 4) == 4)
			{
				this.lastErrorState.SetWarning(StringTable.StringEntry169());
			}

			if ((num & 16) == 16)
			{
				this.lastErrorState.SetError(StringTable.StringEntry170());
			}

			if ((num & 32) == 32)
			{
				this.lastErrorState.SetError(StringTable.StringEntry171());
			}

			byte num2 = status[1];

			if ((num2 & 1) == 1)
			{
				this.lastErrorState.SetError(StringTable.StringEntry20());
			}

			if ((num2 & 2) == 2)
			{
				this.lastErrorState.SetError(StringTable.StringEntry172());
			}

			if ((num2 & 4) == 4)
			{
				this.lastErrorState.SetError(StringTable.StringEntry173());
			}

			if ((num2 & 32) == 32)
			{
				this.lastErrorState.SetError(StringTable.StringEntry174());
			}

			if ((num2 & 64) == 64)
			{
				this.lastErrorState.SetError(StringTable.StringEntry19());
			}

			byte num3 = status[2];

			if ((num3 & 1) == 1)
			{
				this.lastErrorState.SetError(StringTable.StringEntry16());
			}

			if ((num3 & 2) == 2)
			{
				this.lastErrorState.SetWarning(StringTable.StringEntry175());
			}

			if ((num3 & 4) == 4)
			{
				this.lastErrorState.SetError(StringTable.StringEntry176());
			}

			if ((num3 & 8) == 8)
			{
				this.lastErrorState.SetInformation(StringTable.StringEntry177());
			}

			if ((num3 & 16) == 16)
			{
				this.lastErrorState.SetWarning(StringTable.StringEntry178());
			}

			if ((num3 & 32) == 32)
			{
				this.lastErrorState.SetInformation(StringTable.StringEntry179());
			}

			byte num4 = status[3];

			if ((num4 & 1) == 1)
			{
				this.lastErrorState.SetInformation(StringTable.StringEntry180());
			}

			if ((num4 & 2) == 2)
			{
				this.lastErrorState.SetInformation(StringTable.StringEntry181());
			}

			if ((num4 & 4) == 4)
			{
				this.lastErrorState.SetInformation(StringTable.StringEntry182());
			}

			if ((num4 & 8) == 8)
			{
				this.lastErrorState.SetInformation(StringTable.StringEntry183());
			}

			byte num5 = status[4];

			// Bits 1 and 4 of byte 4 both set the same StringEntry184 error, so either one alone
			// produces it.
			if ((num5 & 1) == 1)
			{
				this.lastErrorState.SetError(StringTable.StringEntry184());
			}

			if ((num5 & 4) == 4)
			{
				this.lastErrorState.SetError(StringTable.StringEntry184());
			}

			if ((num5 & 8) == 8)
			{
				this.lastErrorState.SetInformation(StringTable.StringEntry185());
			}

			if ((num5 & 16) == 16)
			{
				this.lastErrorState.SetError(StringTable.StringEntry186());
			}

			if ((num5 & 32) == 32)
			{
				this.lastErrorState.SetError(StringTable.StringEntry187());
			}

			byte num6 = status[5];

			if ((num6 & 1) == 1)
			{
				this.lastErrorState.SetError(StringTable.StringEntry188());
			}

			if ((num6 & 2) == 2)
			{
				this.lastErrorState.SetInformation(StringTable.StringEntry189());
			}

			if ((num6 & 8) == 8)
			{
				this.lastErrorState.SetInformation(StringTable.StringEntry190());
			}

			if ((num6 & 16) == 16)
			{
				this.lastErrorState.SetInformation(StringTable.StringEntry191());
			}

			if ((num6 & 32) == 32)
			{
				this.lastErrorState.SetInformation(StringTable.StringEntry192());
			}
		}

		/// <summary>
		/// Empty override: barcode requests produce no output on this device.
		/// </summary>
		public override void PrintBarcode(GeneratedBarcodeType type, string barcode, bool labelOnBottom)
		{
		}
	}





	/// <summary>
	/// Serial driver for a single model that adds its own payment and tax-group text mapping and a
	/// fixed custom encoding.
	/// </summary>
	[Extension("/Warehouse/Business/Drivers")]
	public class TaxGroupSerialFiscalDriver : ReceiptPrinterDriver2<SerialDeviceConnector>
	{
		/// <summary>
		/// Has eleven entries: StringEntry10 carries 1251 here and there is no StringEntry11 key,
		/// unlike the other two serial drivers.
		/// </summary>
		public override SerializableDictionary<string, object> GetAttributes()
		{
			SerializableDictionary<string, object> serializableDictionary = new SerializableDictionary<string, object>();

			serializableDictionary.Add(StringTable.StringEntry146(), true);

			serializableDictionary.Add(StringTable.StringEntry2(), true);

			serializableDictionary.Add(StringTable.StringEntry3(), StringTable.StringEntry120());

			serializableDictionary.Add(StringTable.StringEntry148(), true);

			serializableDictionary.Add(StringTable.StringEntry147(), 9600);

			serializableDictionary.Add(StringTable.StringEntry110(), 28);

			serializableDictionary.Add(StringTable.StringEntry154(), true);

			serializableDictionary.Add(StringTable.StringEntry10(), 1251);

			serializableDictionary.Add(StringTable.StringEntry155(), true);

			serializableDictionary.Add(StringTable.StringEntry108(), true);

			serializableDictionary.Add(StringTable.StringEntry114(), true);

			return serializableDictionary;
		}

		public override DeviceInfo[] GetSupportedDevices()
		{
			return new DeviceInfo[]
			{
				new DeviceInfo(StringTable.StringEntry156(), StringTable.StringEntry193())
			};
		}

		public override void Initialize()
		{
			FiscalTextCharsPerLine = 28;

			base.Initialize();

			SupportedCommands.Remove(DeviceCommands.OpenCashdrawer);
		}

		/// <summary>
		/// customEnc is assigned after SetEncoding, so any customEnc value that call set is
		/// replaced by CP1255, but only on a connect made while disconnected.
		/// </summary>
		public override void Connect(ConnectParametersCollection debug)
		{
			if (!Connector.IsConnected)
			{
				Connector.SetPortName(debug);

				Connector.SetBaudRate(debug);

				SetPassword(debug);

				SetEncoding(debug);

				customEnc = CustomEncoding.CP1255;
			}

			base.Connect(debug);
		}

		/// <summary>
		/// Check and Bon share StringEntry139, and every other type, including cash, falls to
		/// StringEntry140.
		/// </summary>
		protected override string PaymentTypeToString(BasePaymentType type)
		{
			switch (type)
			{
				case BasePaymentType.Card:
					return StringTable.StringEntry138();

				case BasePaymentType.Voucher:
					return StringTable.StringEntry137();

				case BasePaymentType.Check:
				case BasePaymentType.Bon:
					return StringTable.StringEntry139();

				default:
					return StringTable.StringEntry140();
			}
		}

		protected override void SendCommandSequence(string commands)
		{
		}

		/// <summary>
		/// Decodes the status block the same way as the other serial drivers, then removes two
		/// entries before returning.
		/// </summary>
		protected override void ParseStatus(byte[] status)
		{
			this.lastErrorState.Clear();

			if (status == null || status.Length != 6)
			{
				this.lastErrorState.SetWarning(StringTable.StringEntry18());

				return;
			}

			byte num = status[0];

			if ((num & 1) == 1)
			{
				this.lastErrorState.SetError(StringTable.StringEntry167());
			}

			if ((num & 2) == 2)
			{
				this.lastErrorState.SetError(StringTable.StringEntry168());
			}

			if ((num & 4) == 4)
			{
				this.lastErrorState.SetWarning(StringTable.StringEntry169());
			}

			if ((num & 16) == 16)
			{
				this.lastErrorState.SetError(StringTable.StringEntry170());
			}

			if ((num & 32) == 32)
			{
				this.lastErrorState.SetError(StringTable.StringEntry171());
			}

			byte num2 = status[1];

			if ((num2 & 1) == 1)
			{
				this.lastErrorState.SetError(StringTable.StringEntry20());
			}

			if ((num2 & 2) == 2)
			{
				this.lastErrorState.SetError(StringTable.StringEntry172());
			}

			if ((num2 & 4) == 4)
			{
				this.lastErrorState.SetError(StringTable.StringEntry173());
			}

			if ((num2 & 32) == 32)
			{
				this.lastErrorState.SetError(StringTable.StringEntry174());
			}

			if ((num2 & 64) == 64)
			{
				this.lastErrorState.SetError(StringTable.StringEntry19());
			}

			byte num3 = status[2];

			if ((num3 & 1) == 1)
			{
				this.lastErrorState.SetError(StringTable.StringEntry16());
			}

			if ((num3 & 2) == 2)
			{
				this.lastErrorState.SetWarning(StringTable.StringEntry175());
			}

			if ((num3 & 4) == 4)
			{
				this.lastErrorState.SetError(StringTable.StringEntry176());
			}

			if ((num3 & 8) == 8)
			{
				this.lastErrorState.SetInformation(StringTable.StringEntry177());
			}

			if ((num3 & 16) == 16)
			{
				this.lastErrorState.SetWarning(StringTable.StringEntry178());
			}

			if ((num3 & 32) == 32)
			{
				this.lastErrorState.SetInformation(StringTable.StringEntry179());
			}

			byte num4 = status[3];

			if ((num4 & 1) == 1)
			{
				this.lastErrorState.SetInformation(StringTable.StringEntry180());
			}

			if ((num4 & 2) == 2)
			{
				this.lastErrorState.SetInformation(StringTable.StringEntry181());
			}

			if ((num4 & 4) == 4)
			{
				this.lastErrorState.SetInformation(StringTable.StringEntry182());
			}

			if ((num4 & 8) == 8)
			{
				this.lastErrorState.SetInformation(StringTable.StringEntry183());
			}

			byte num5 = status[4];

			if ((num5 & 1) == 1)
			{
				this.lastErrorState.SetError(StringTable.StringEntry184());
			}

			if ((num5 & 4) == 4)
			{
				this.lastErrorState.SetError(StringTable.StringEntry184());
			}

			if ((num5 & 8) == 8)
			{
				this.lastErrorState.SetInformation(StringTable.StringEntry185());
			}

			if ((num5 & 16) == 16)
			{
				this.lastErrorState.SetError(StringTable.StringEntry186());
			}

			if ((num5 & 32) == 32)
			{
				this.lastErrorState.SetError(StringTable.StringEntry187());
			}

			byte num6 = status[5];

			if ((num6 & 1) == 1)
			{
				this.lastErrorState.SetError(StringTable.StringEntry188());
			}

			if ((num6 & 2) == 2)
			{
				this.lastErrorState.SetInformation(StringTable.StringEntry189());
			}

			if ((num6 & 8) == 8)
			{
				this.lastErrorState.SetInformation(StringTable.StringEntry190());
			}

			if ((num6 & 16) == 16)
			{
				this.lastErrorState.SetInformation(StringTable.StringEntry191());
			}

			if ((num6 & 32) == 32)
			{
				this.lastErrorState.SetInformation(StringTable.StringEntry192());
			}

			// The unsets must come after decoding; StringEntry175 is the warning that byte 2 bit 2
			// sets, so that warning never survives in this driver's state.
			lastErrorState.Unset(StringTable.StringEntry194());

			lastErrorState.Unset(StringTable.StringEntry175());
		}

		/// <summary>
		/// A and any unlisted group both map to StringEntry195; C and D return the same entries
		/// that PaymentTypeToString uses for Check/Bon and Card.
		/// </summary>
		protected override string TaxGroupToString(FiscalPrinterTaxGroup taxGroup)
		{
			switch (taxGroup)
			{
				case FiscalPrinterTaxGroup.A:
					return StringTable.StringEntry195();

				case FiscalPrinterTaxGroup.B:
					return StringTable.StringEntry196();

				case FiscalPrinterTaxGroup.C:
					return StringTable.StringEntry139();

				case FiscalPrinterTaxGroup.D:
					return StringTable.StringEntry138();

				case FiscalPrinterTaxGroup.NonTax:
					return StringTable.StringEntry197();

				default:
					return StringTable.StringEntry195();
			}
		}

		public override void PrintBarcode(GeneratedBarcodeType type, string barcode, bool labelOnBottom)
		{
		}
	}





	[Extension("/Warehouse/Business/Drivers")]
	public partial class ItemSerialFiscalDriver : ReceiptPrinterDriver2<SerialDeviceConnector>
	{
		/// <summary>
		/// Same twelve-entry layout as the first serial driver, but it belongs to the item-oriented
		/// driver that overrides the receipt flow.
		/// </summary>
		public override SerializableDictionary<string, object> GetAttributes()
		{
			SerializableDictionary<string, object> serializableDictionary = new SerializableDictionary<string, object>();

			serializableDictionary.Add(StringTable.StringEntry146(), true);

			serializableDictionary.Add(StringTable.StringEntry2(), true);

			serializableDictionary.Add(StringTable.StringEntry3(), StringTable.StringEntry120());

			serializableDictionary.Add(StringTable.StringEntry148(), true);

			serializableDictionary.Add(StringTable.StringEntry147(), 9600);

			serializableDictionary.Add(StringTable.StringEntry110(), 28);

			serializableDictionary.Add(StringTable.StringEntry154(), true);

			serializableDictionary.Add(StringTable.StringEntry10(), true);

			serializableDictionary.Add(StringTable.StringEntry11(), 1251);

			serializableDictionary.Add(StringTable.StringEntry155(), true);

			serializableDictionary.Add(StringTable.StringEntry108(), true);

			serializableDictionary.Add(StringTable.StringEntry114(), true);

			return serializableDictionary;
		}

		public override DeviceInfo[] GetSupportedDevices()
		{
			return new DeviceInfo[]
			{
				new DeviceInfo(StringTable.StringEntry156(), StringTable.StringEntry198())
			};
		}

		public override void Initialize()
		{
			FiscalTextCharsPerLine = 28;

			base.Initialize();

			SupportedCommands.Remove(DeviceCommands.OpenCashdrawer);
		}

		public override void Connect(ConnectParametersCollection debug)
		{
			if (!Connector.IsConnected)
			{
				Connector.SetPortName(debug);

				Connector.SetBaudRate(debug);

				SetPassword(debug);

				SetEncoding(debug);
			}

			base.Connect(debug);
		}

		protected override void SendCommandSequence(string commands)
		{
		}

		/// <summary>
		/// Sends four setup messages with command 196, then sixteen command-131 messages, one per
		/// combination of the four tax-group strings with the four suffix strings.
		/// </summary>
		protected void LoadCharacterTable()
		{
			SendMessage(196, GetTextBytes(StringTable.StringEntry199()));

			SendMessage(196, GetTextBytes(StringTable.StringEntry200()));

			SendMessage(196, GetTextBytes(StringTable.StringEntry201()));

			SendMessage(196, GetTextBytes(StringTable.StringEntry202()));

			string[] array = new string[]
			{
				StringTable.StringEntry195(),

				StringTable.StringEntry196(),

				StringTable.StringEntry139(),

				StringTable.StringEntry138()
			};

			string[] array2 = new string[]
			{
				StringTable.StringEntry120(),

				StringTable.StringEntry203(),

				StringTable.StringEntry204(),

				StringTable.StringEntry4()
			};

			int num = 0;

			// Both loop bounds are hard-coded to 4, so the two arrays must stay four long or
			// indexing fails or entries are skipped.
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 4; j++)
				{
					// Numbers the combinations 1 to 16 with the outer index as the row: i = 2, j =
					// 1 gives 2*4 + 1 + 1 = 10, pairing array[1] with array2[2].
					num = i * array.Length + j + 1;

					SendMessage(131, GetTextBytes(StringTable.StringEntry140() + num + StringTable.StringEntry205() + num + StringTable.StringEntry206() + array[j] + StringTable.StringEntry207() + array2[i]));
				}
			}
		}

		/// <summary>
		/// Identical six-byte decoding to the other serial drivers, with no entries removed
		/// afterwards.
		/// </summary>
		protected override void ParseStatus(byte[] status)
		{
			this.lastErrorState.Clear();

			if (status == null || status.Length != 6)
			{
				this.lastErrorState.SetWarning(StringTable.StringEntry18());

				return;
			}

			byte num = status[0];

			if ((num & 1) == 1)
			{
				this.lastErrorState.SetError(StringTable.StringEntry167());
			}

			if ((num & 2) == 2)
			{
				this.lastErrorState.SetError(StringTable.StringEntry168());
			}

			if ((num & 4) == 4)
			{
				this.lastErrorState.SetWarning(StringTable.StringEntry169());
			}

			if ((num & 16) == 16)
			{
				this.lastErrorState.SetError(StringTable.StringEntry170());
			}

			if ((num & 32) == 32)
			{
				this.lastErrorState.SetError(StringTable.StringEntry171());
			}

			byte num2 = status[1];

			if ((num2 & 1) == 1)
			{
				this.lastErrorState.SetError(StringTable.StringEntry20());
			}

			if ((num2 & 2) == 2)
			{
				this.lastErrorState.SetError(StringTable.StringEntry172());
			}

			if ((num2 & 4) == 4)
			{
				this.lastErrorState.SetError(StringTable.StringEntry173());
			}

			if ((num2 & 32) == 32)
			{
				this.lastErrorState.SetError(StringTable.StringEntry174());
			}

			if ((num2 & 64) == 64)
			{
				this.lastErrorState.SetError(StringTable.StringEntry19());
			}

			byte num3 = status[2];

			if ((num3 & 1) == 1)
			{
				this.lastErrorState.SetError(StringTable.StringEntry16());
			}

			if ((num3 & 2) == 2)
			{
				this.lastErrorState.SetWarning(StringTable.StringEntry175());
			}

			if ((num3 & 4) == 4)
			{
				this.lastErrorState.SetError(StringTable.StringEntry176());
			}

			if ((num3 & 8) == 8)
			{
				this.lastErrorState.SetInformation(StringTable.StringEntry177());
			}

			if ((num3 & 16) == 16)
			{
				this.lastErrorState.SetWarning(StringTable.StringEntry178());
			}

			if ((num3 & 32) == 32)
			{
				this.lastErrorState.SetInformation(StringTable.StringEntry179());
			}

			byte num4 = status[3];

			if ((num4 & 1) == 1)
			{
				this.lastErrorState.SetInformation(StringTable.StringEntry180());
			}

			if ((num4 & 2) == 2)
			{
				this.lastErrorState.SetInformation(StringTable.StringEntry181());
			}

			if ((num4 & 4) == 4)
			{
				this.lastErrorState.SetInformation(StringTable.StringEntry182());
			}

			if ((num4 & 8) == 8)
			{
				this.lastErrorState.SetInformation(StringTable.StringEntry183());
			}

			byte num5 = status[4];

			if ((num5 & 1) == 1)
			{
				this.lastErrorState.SetError(StringTable.StringEntry184());
			}

			if ((num5 & 4) == 4)
			{
				this.lastErrorState.SetError(StringTable.StringEntry184());
			}

			if ((num5 & 8) == 8)
			{
				this.lastErrorState.SetInformation(StringTable.StringEntry185());
			}

			if ((num5 & 16) == 16)
			{
				this.lastErrorState.SetError(StringTable.StringEntry186());
			}

			if ((num5 & 32) == 32)
			{
				this.lastErrorState.SetError(StringTable.StringEntry187());
			}

			byte num6 = status[5];

			if ((num6 & 1) == 1)
			{
				this.lastErrorState.SetError(StringTable.StringEntry188());
			}

			if ((num6 & 2) == 2)
			{
				this.lastErrorState.SetInformation(StringTable.StringEntry189());
			}

			if ((num6 & 8) == 8)
			{
				this.lastErrorState.SetInformation(StringTable.StringEntry190());
			}

			if ((num6 & 16) == 16)
			{
				this.lastErrorState.SetInformation(StringTable.StringEntry191());
			}

			if ((num6 & 32) == 32)
			{
				this.lastErrorState.SetInformation(StringTable.StringEntry192());
			}
		}

		/// <summary>
		/// Starts a receipt: it clears delayedCommand, clamps the operator and receipt numbers,
		/// optionally sends the header parameters, queues command 48 and resets the running
		/// balance.
		/// </summary>
		protected override void OpenFiscal(int op, int ps, bool anull)
		{
			delayedCommand.Clear();

			// The operator number must be between 1 and 8, and ps between 1 and 99999; anything
			// else becomes 1, so op = 9 or ps = 100000 both turn into 1.
			if (op < 1 || op > 8)
			{
				op = 1;
			}

			if (ps < 1 || ps >= 100000)
			{
				ps = 1;
			}

			// Whitespace-only parameters are skipped. Otherwise the value is padded or trimmed on
			// the left to 8 characters and used twice: once sent with command 152 through a format
			// string, and once queued with command 57.
			if (!string.IsNullOrWhiteSpace(openFiscalParameters))
			{
				SendMessage(152, GetTextBytes(string.Format(StringTable.StringEntry208(), Str.PadOrTrimLeft(openFiscalParameters, 8, ' '))));
				QueueCommand(57, GetTextBytes(Str.PadOrTrimLeft(openFiscalParameters, 8, ' ')));
			}

			if (op < 1 || op > 8)
			{
				op = 1;
			}

			if (ps < 1 || ps >= 100000)
			{
				ps = 1;
			}

			// The payload is op, separator, operatorPassword, separator, ps; op = 3 and ps = 42
			// give "3", separator, password, separator, "42".
			StringBuilder stringBuilder = new StringBuilder();

			stringBuilder.Append(op.ToString(CultureInfo.InvariantCulture));

			stringBuilder.Append(StringTable.StringEntry125());

			stringBuilder.Append(operatorPassword);

			stringBuilder.Append(StringTable.StringEntry125());

			stringBuilder.Append(ps.ToString(CultureInfo.InvariantCulture));

			QueueCommand(48, GetTextBytes(stringBuilder.ToString()));

			// The balance starts at zero here, so OpenFiscal has to run before AddItem, which adds
			// to it.
			balance = 0.0;
		}

		/// <summary>
		/// Sends two command-107 messages describing the item, queues a command-58 sale line and
		/// adds the clamped quantity to the balance. A null name or taxcd throws before anything is
		/// queued.
		/// </summary>
		public override void AddItem(string name, string desc, double qty, string taxcd, double unitPrice, double unitTrimAmount, double unitTrimPercentage, FiscalPrinterTaxGroup taxGr)
		{
			// filteredName replaces the raw name in every message below.
			string filteredName = Regex.Replace(name, StringTable.StringEntry209(), StringTable.StringEntry17());

			SendMessage(107, GetTextBytes(StringTable.StringEntry138() + filteredName));

			string text = StringTable.StringEntry140();

			int num = 0;

			// A, NonTax and any other group fall to the default with num = 1; B, C and D give 2, 3
			// and 4.
			switch (taxGr)
			{
				case FiscalPrinterTaxGroup.B:

					text = StringTable.StringEntry210();

					num = 2;

					break;

				case FiscalPrinterTaxGroup.C:

					text = StringTable.StringEntry211();

					num = 3;

					break;

				case FiscalPrinterTaxGroup.D:

					text = StringTable.StringEntry212();

					num = 4;

					break;

				default:

					text = StringTable.StringEntry213();

					num = 1;

					break;
			}

			// The three offsets add up independently: group C (3) with taxcd containing both
			// StringEntry214 and StringEntry215 gives 3 + 4 + 8 = 15.
			num = ((taxcd.Contains(StringTable.StringEntry214()) ? (num + 4) : num));

			num = ((taxcd.Contains(StringTable.StringEntry215()) ? (num + 8) : num));

			num = ((taxcd.Contains(StringTable.StringEntry216()) ? (num + 12) : num));

			text = text + filteredName + StringTable.StringEntry125();

			// Control characters are stripped before wrapping, so they never count toward the
			// itemNameCharsPerLine width.
			desc = Str.FilterControlCharacters(desc);

			desc = Str.Wrap(desc, itemNameCharsPerLine);

			// The sale line starts from the filtered name, not from the description.
			StringBuilder stringBuilder = new StringBuilder(filteredName);

			// An empty group separator and a configurable decimal separator make a unitPrice of
			// 12.5 with separator "," print as "12,5".
			NumberFormatInfo numberFormat = new NumberFormatInfo
			{
				NumberDecimalSeparator = priceDecimalSeparator,

				NumberGroupSeparator = String.Empty
			};

			// PadRight only lengthens the text: a wrapped description longer than
			// itemNameCharsPerLine goes through unshortened.
			text = text + unitPrice.ToString(numberFormat) + StringTable.StringEntry125() + desc.PadRight(itemNameCharsPerLine) + StringTable.StringEntry217() + num + StringTable.StringEntry218();

			SendMessage(107, GetTextBytes(text));

			// The quantity is rounded to three decimals, away from zero, and then held between 0
			// and maxItemQuantity; 1.23456 becomes 1.235, and -2 becomes 0.
			qty = Math.Round(qty, 3, MidpointRounding.AwayFromZero);

			qty = Math.Min(qty, maxItemQuantity);

			qty = Math.Max(qty, 0.0);

			// The quantity separator is only printed when qty exceeds 1; a quantity between 0 and
			// 1, such as 0.5, is left out of the line even though the separator is switched.
			if (!Number.IsEqualTo(qty, 1.0))
			{
				numberFormat.NumberDecimalSeparator = quantityDecimalSeparator;
			}

			if (qty > 1.0)
			{
				stringBuilder.Append(StringTable.StringEntry28());

				stringBuilder.Append(qty.ToString(numberFormat));
			}

			stringBuilder.Append(StringTable.StringEntry85());

			// The price separator is put back before unitPrice is formatted, whichever separator
			// the quantity used.
			numberFormat.NumberDecimalSeparator = priceDecimalSeparator;

			stringBuilder.Append(unitPrice.ToString(numberFormat));

			QueueCommand(58, GetTextBytes(stringBuilder.ToString()));

			// The clamped and rounded qty is used, so the balance matches what was queued, not the
			// caller's raw value.
			base.IncrementBalance(qty, unitPrice, unitTrimPercentage);
		}

		/// <summary>
		/// Left-aligns to FiscalTextCharsPerLine, and swaps an empty result for StringEntry127 so
		/// command 54 never carries empty text.
		/// </summary>
		public override void PrintTextFiscal(string txt)
		{
			txt = DriverBase.GetAlignedString(txt, FiscalTextCharsPerLine, DriverBase.TextAlign.Left);

			if (string.IsNullOrEmpty(txt))
			{
				txt = StringTable.StringEntry127();
			}

			QueueCommand(54, GetTextBytes(txt));
		}

		public override void PrintTextFiscal(string txt, DriverBase.TextAlign align)
		{
			txt = DriverBase.GetAlignedString(txt, FiscalTextCharsPerLine, align);

			if (string.IsNullOrEmpty(txt))
			{
				txt = StringTable.StringEntry127();
			}

			// Only this aligned overload appends MARKER_DATA_SEPARATOR; the single-argument
			// overload queues the text without it.
			txt += MARKER_DATA_SEPARATOR;

			QueueCommand(54, GetTextBytes(txt));
		}

		public override void CloseFiscal()
		{
			base.CloseFiscal();
		}

		public override void PrintBarcode(GeneratedBarcodeType type, string barcode, bool labelOnBottom)
		{
		}

		/// <summary>
		/// Holds pairs of command byte and payload; OpenFiscal empties it at the start of each
		/// receipt.
		/// </summary>
		private List<KeyValuePair<byte, byte[]>> delayedCommand = new List<KeyValuePair<byte, byte[]>>();
	}





	/// <summary>
	/// Network driver covering eight device entries that share StringEntry227 as their first
	/// argument.
	/// </summary>
	[Extension("/Warehouse/Business/Drivers")]
	public class EthernetFiscalDriver : ReceiptPrinterDriver2<EthernetDeviceConnector>
	{
		/// <summary>
		/// Twelve entries, with 3999 and 42 in place of the serial drivers' 9600 and 28.
		/// </summary>
		public override SerializableDictionary<string, object> GetAttributes()
		{
			SerializableDictionary<string, object> serializableDictionary = new SerializableDictionary<string, object>();

			serializableDictionary.Add(StringTable.StringEntry0(), true);

			serializableDictionary.Add(StringTable.StringEntry1(), true);

			serializableDictionary.Add(StringTable.StringEntry2(), true);

			serializableDictionary.Add(StringTable.StringEntry3(), StringTable.StringEntry120());

			serializableDictionary.Add(StringTable.StringEntry10(), true);

			serializableDictionary.Add(StringTable.StringEntry154(), true);

			serializableDictionary.Add(StringTable.StringEntry223(), 3999);

			serializableDictionary.Add(StringTable.StringEntry224(), StringTable.StringEntry225());

			serializableDictionary.Add(StringTable.StringEntry110(), 42);

			serializableDictionary.Add(StringTable.StringEntry11(), 1251);

			serializableDictionary.Add(StringTable.StringEntry155(), true);

			serializableDictionary.Add(StringTable.StringEntry226(), true);

			return serializableDictionary;
		}

		public override DeviceInfo[] GetSupportedDevices()
		{
			return new DeviceInfo[]
			{
				new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry228()),

				new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry229()),

				new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry230()),

				new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry231()),

				new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry232()),

				new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry233()),

				new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry234()),

				new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry235())
			};
		}

		/// <summary>
		/// Widths and logo size are set before base.Initialize; unlike the serial drivers, nothing
		/// is removed from SupportedCommands afterwards.
		/// </summary>
		public override void Initialize()
		{
			FiscalTextCharsPerLine = 30;

			itemNameCharsPerLine = 32;

			graphicalLogoWidth = 432;

			graphicalLogoHeight = 96;

			base.Initialize();
		}

		/// <summary>
		/// The address and port are only set while disconnected, but encoding and password are
		/// reapplied on every call, before base.Connect.
		/// </summary>
		public override void Connect(ConnectParametersCollection debug)
		{
			if (!Connector.IsConnected)
			{
				Connector.SetNetworkAddress(debug);

				Connector.SetNetworkPort(debug);
			}

			SetEncoding(debug);

			SetPassword(debug);

			base.Connect(debug);
		}

		/// <summary>
		/// Turns the sequence into separate commands and sends each non-empty one with command 80,
		/// with the formatted StringEntry236 suffix and a pause after each send.
		/// </summary>
		protected override void SendCommandSequence(string commands)
		{
			// The global debug flag is saved and cleared so these sends run with it off, then
			// restored after the loop.
			bool debugDevices = DriverHelper.DEBUG_DEVICES;

			DriverHelper.DEBUG_DEVICES = false;

			string[] array = this.TranslateCommandSequence(commands);

			for (int i = 0; i < array.Length; i++)
			{
				string text = array[i];

				if (!string.IsNullOrEmpty(text))
				{
					StringBuilder stringBuilder = new StringBuilder();

					stringBuilder.Append(text);

					// The suffix is StringEntry236 formatted with 200 and goes after each
					// command's own text.
					stringBuilder.AppendFormat(StringTable.StringEntry236(), 200);

					SendMessage(80, GetTextBytes(stringBuilder.ToString()));

					// Each send is followed by a 100 ms pause, so a sequence of n non-empty
					// commands takes at least n × 100 ms.
					Thread.Sleep(100);
				}
			}

			DriverHelper.DEBUG_DEVICES = debugDevices;
		}
	}
}
