/*
 * Adds status-driven recovery to FiscalPrinterBase and binds it to a serial connection for a
 * family of devices. PasswordFiscalDriver checks status before opening a receipt: it finishes a
 * receipt left waiting for payment, or sends command 0x27 when the other status flag is present,
 * and it suppresses one information flag. SerialFiscalDriver2 supplies fixed attributes, device
 * list, paper and logo sizes, and serial settings. It also hides the DisplayBarcode command and
 * one more status error.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using App.Text;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Business.Entities;
using Warehouse.Data;
using Warehouse.Hardware;
using Addins = ValtaTro.Addins;

namespace DeviceDrivers
{
	[SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
	public class PasswordFiscalDriver<T>: FiscalPrinterBase<T>, IAddinDriver where T: DeviceConnector, new()
	{
		/// <summary>
		/// Calls GetStatus first, so any leftover receipt state is resolved before command 0x30 is
		/// sent. The last field differs from FiscalPrinterBase.OpenFiscal. Balance is zeroed
		/// afterwards.
		/// </summary>
		public override void OpenFiscal()
		{
			GetStatus();

			StringBuilder sb = new StringBuilder();

			sb.Append(StringTable.StringEntry120());
			sb.Append(StringTable.StringEntry247());
			sb.Append(operatorPassword);
			sb.Append(StringTable.StringEntry247());
			sb.Append(StringTable.StringEntry120());
			sb.Append(StringTable.StringEntry247());
			sb.Append(StringTable.StringEntry17());
			sb.Append(StringTable.StringEntry247());

			SendMessage(0x30, GetTextBytes(sb.ToString()));

			balance = 0;
		}

		/// <summary>
		/// Removes the flag that the base raises when bit 0x02 of status byte 2 is clear.
		/// </summary>
		protected override void ParseStatus(byte[] status)
		{
			base.ParseStatus(status);

			lastErrorState.Unset(StringTable.StringEntry175());
		}

		/// <summary>
		/// After the 0x4A status query, the flag from bit 0x08 of status byte 2 triggers the
		/// parameterless base Payment followed by CloseFiscal. Otherwise, the flag from bit 0x20
		/// sends command 0x27 with an empty argument.
		/// </summary>
		public override void GetStatus()
		{
			base.GetStatus();

			if (lastErrorState.CheckInformation(StringTable.StringEntry177())) {
				base.Payment();
				CloseFiscal();
			} else if (lastErrorState.CheckInformation(StringTable.StringEntry179())) {
				SendMessage(0x27, new byte[0]);
			}
		}
	}

	[Addins.Extension("/Warehouse/Business/Drivers")]
	public class SerialFiscalDriver2 : PasswordFiscalDriver<SerialDeviceConnector>
	{
		/// <summary>
		/// A new dictionary is built on each call. The values 115200 and 1251 are stored as plain
		/// numbers under StringTable keys.
		/// </summary>
		public override SerializableDictionary<string, object> GetAttributes()
		{
			SerializableDictionary<string, object> result = new SerializableDictionary<string, object>();

			result.Add(StringTable.StringEntry146(), true);
			result.Add(StringTable.StringEntry2(), true);
			result.Add(StringTable.StringEntry3(), StringTable.StringEntry15());
			result.Add(StringTable.StringEntry148(), true);
			result.Add(StringTable.StringEntry147(), 115200);
			result.Add(StringTable.StringEntry10(), true);
			result.Add(StringTable.StringEntry11(), 1251);
			result.Add(StringTable.StringEntry155(), true);
			result.Add(StringTable.StringEntry108(), true);
			result.Add(StringTable.StringEntry114(), true);
			result.Add(StringTable.StringEntry274(), true);

			return result;
		}

		/// <summary>
		/// Removes DisplayBarcode from the base's cached list itself, not from a copy, so the
		/// removal persists. Repeating it on later reads finds nothing to remove.
		/// </summary>
		public override List<DeviceCommands> SupportedCommands {
			get {
				List<DeviceCommands> result = base.SupportedCommands;
				result.Remove(DeviceCommands.DisplayBarcode);
				return result;
			}
		}

		public override DeviceInfo[] GetSupportedDevices()
		{
			return new DeviceInfo[] {
				new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry275()),
				new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry276()),
				new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry277()),
				new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry278()),
				new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry279()),
				new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry280()),
				new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry281()),
				new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry282()),
				new DeviceInfo(StringTable.StringEntry227(), StringTable.StringEntry283()),
			};
		}

		/// <summary>
		/// The widths and logo size are assigned before base.Initialize runs. DisplayBarcode is
		/// then removed through the same shared list.
		/// </summary>
		public override void Initialize()
		{
			FiscalTextCharsPerLine = 42;
			NonFiscalTextCharsPerLine = 46;
			itemNameCharsPerLine = 72;
			graphicalLogoWidth = 432;
			graphicalLogoHeight = 96;
			base.Initialize();

			SupportedCommands.Remove(DeviceCommands.DisplayBarcode);
		}

		/// <summary>
		/// Port, baud rate, handshake, password and encoding are applied only while the connector
		/// is disconnected. base.Connect always runs afterwards.
		/// </summary>
		public override void Connect(ConnectParametersCollection connectParameters)
		{
			if (!Connector.IsConnected) {
				Connector.SetPortName(connectParameters);
				Connector.SetBaudRate(connectParameters);
				Connector.SetHandShake(connectParameters);

				SetPassword(connectParameters);
				SetEncoding(connectParameters);
			}

			base.Connect(connectParameters);
		}

		/// <summary>
		/// Runs the inherited ParseStatus, which already drops flag 175, then also drops the error
		/// raised when bit 0x40 of status byte 0 is clear.
		/// </summary>
		protected override void ParseStatus(byte[] status)
		{
			base.ParseStatus(status);

			lastErrorState.Unset(StringTable.StringEntry194());
			lastErrorState.Unset(StringTable.StringEntry175());
		}
	}
}
