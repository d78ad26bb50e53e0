/*
 * Turns a LabelDefinition into printer command bytes and sends them through a device connector.
 * LabelPrinterDriverBase holds the shared flow: Connect reads an optional head resolution into
 * headDpi and opens the connector, then PrintLabel asks the subclass's renderer for bytes at that
 * resolution in the Codepage encoding and sends them. Each concrete driver pairs one connector
 * type (network, serial, USB or raw printer) with one renderer and one language name. The name
 * picks a device list in PrinterCatalog and fills in the attribute description. CommandLanguageOne
 * writes its commands as text, using LabelMath to turn millimetres into dots, snap rotations to
 * quarter turns and clean text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using App.Strings;
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Business.Labels;
using Warehouse.Data;
using Warehouse.Hardware;
using Warehouse.Hardware.Peldevio;

namespace App.Labels
{
	/// <summary>
	/// Base for every driver below. Subclasses supply the renderer and the language name; those
	/// that need connector settings apply them in their own Connect before calling this one.
	/// </summary>
	public abstract class LabelPrinterDriverBase<TConnector> : DriverBase<TConnector>, IBarcodePrinterController, IAddinDriver, IConnectableDevice, IDisposable where TConnector : DeviceConnector, new()
	{
		/// <summary>
		/// Head resolution used for every render. It starts at 203 and changes only when Connect
		/// finds the languageDpi parameter, so it keeps its value across later Connect calls that
		/// omit it.
		/// </summary>
		private int headDpi = 203;
		/// <summary>
		/// Renderer that PrintLabel calls; each override in this file builds a new instance on
		/// every access.
		/// </summary>
		protected abstract ILabelRenderer Language { get; }

		/// <summary>
		/// PrinterCatalog.SelectDevices compares this to pick the device list, and BuildAttributes
		/// inserts it into the attribute description.
		/// </summary>
		protected abstract string LanguageName { get; }

		protected int HeadDpi
		{
			get
			{
				return headDpi;
			}
		}

		/// <summary>
		/// Encoding the renderer uses to turn command text into bytes; subclasses may override it,
		/// and the default is UTF-8.
		/// </summary>
		protected virtual System.Text.Encoding Codepage
		{
			get
			{
				return System.Text.Encoding.UTF8;
			}
		}

		public override List<DeviceCommands> SupportedCommands
		{
			get
			{
				return new List<DeviceCommands>
				{
					DeviceCommands.cmdLabelPrint
				};
			}
		}

		/// <summary>
		/// The result depends only on LanguageName, so drivers that share a language name return
		/// the same static array instance.
		/// </summary>
		public override DeviceInfo[] GetSupportedDevices()
		{
			return PrinterCatalog.SelectDevices(LanguageName);
		}

		/// <summary>
		/// The resolution is read before the connection check, so it is updated even when the
		/// connector is already open. A present value that is not a string becomes null through the
		/// as cast and yields 203; an absent key leaves the earlier value.
		/// </summary>
		public override void Connect(ConnectParametersCollection p_device_properties)
		{
			object value;
			if (p_device_properties != null && p_device_properties.TryGetValue(ConnectParameters.languageDpi, out value))
			{
				headDpi = PrinterCatalog.ParseDpiFromName(value as string);
			}
			// The guard lets Connect be called repeatedly without reopening. Subclasses apply
			// their connector settings under the same not-connected check before calling this
			// method.
			if (!Connector.IsConnected)
			{
				Connector.Connect();
			}
		}

		/// <summary>
		/// Builds the driver's attribute dictionary: one entry holding a translated text formatted
		/// with LanguageName and the connection label, plus a true flag for each key in uses. Keys
		/// go in through the indexer, so a repeated key leaves one entry; an empty uses array gives
		/// only the description entry.
		/// </summary>
		protected SerializableDictionary<string, object> BuildAttributes(string connectionLabel, params string[] uses)
		{
			SerializableDictionary<string, object> serializableDictionary = new SerializableDictionary<string, object>();
			serializableDictionary.Add(StringTable.Text0(), string.Format(Translator.GetString(StringTable.Text1(), (string)null), LanguageName, connectionLabel));
			SerializableDictionary<string, object> serializableDictionary2 = serializableDictionary;
			foreach (string key in uses)
			{
				serializableDictionary2[key] = true;
			}
			return serializableDictionary2;
		}

		/// <summary>
		/// Renders and sends one label job and returns the renderer's warnings. An offset of zero
		/// or below is raised to 1 before rendering, so an offset of -3 is passed on as 1.
		/// </summary>
		[DeviceCommand(DeviceCommands.cmdLabelPrint)]
		public IEnumerable<LabelPrintWarning> PrintLabel(LabelDefinition label, int copies, int offset)
		{
			// The renderer gets the resolution from the last Connect (203 if none was given) and
			// the Codepage encoding.
			var (array, result) = Language.Render(label, copies, (offset > 0) ? offset : 1, HeadDpi, Codepage);
			// Nothing is sent when the renderer produced no bytes, but its warnings are still
			// returned to the caller.
			if (array != null && array.Length != 0)
			{
				Connector.SendMessage(array);
			}
			return result;
		}
	}

	/// <summary>
	/// Static lookup of supported device models by language name, plus parsing of a resolution out
	/// of a setting string.
	/// </summary>
	public static class PrinterCatalog
	{
		public const int DefaultDpi = 203;
		/// <summary>
		/// The pattern's first capture group holds the number that ParseDpiFromName reads; matching
		/// ignores case and culture.
		/// </summary>
		private static readonly Regex DpiInName = new Regex(StringTable.Text4(), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
		/// <summary>
		/// Device list returned for any language name that matches neither of the two names
		/// SelectDevices checks explicitly.
		/// </summary>
		private static readonly DeviceInfo[] Tspl = new DeviceInfo[22]
		{
			new DeviceInfo(StringTable.Text5(), StringTable.Text6()),
			new DeviceInfo(StringTable.Text5(), StringTable.Text7()),
			new DeviceInfo(StringTable.Text5(), StringTable.Text8()),
			new DeviceInfo(StringTable.Text9(), StringTable.Text10()),
			new DeviceInfo(StringTable.Text9(), StringTable.Text11()),
			new DeviceInfo(StringTable.Text9(), StringTable.Text12()),
			new DeviceInfo(StringTable.Text9(), StringTable.Text13()),
			new DeviceInfo(StringTable.Text9(), StringTable.Text14()),
			new DeviceInfo(StringTable.Text9(), StringTable.Text15()),
			new DeviceInfo(StringTable.Text9(), StringTable.Text16()),
			new DeviceInfo(StringTable.Text9(), StringTable.Text17()),
			new DeviceInfo(StringTable.Text9(), StringTable.Text18()),
			new DeviceInfo(StringTable.Text9(), StringTable.Text19()),
			new DeviceInfo(StringTable.Text9(), StringTable.Text20()),
			new DeviceInfo(StringTable.Text9(), StringTable.Text21()),
			new DeviceInfo(StringTable.Text9(), StringTable.Text22()),
			new DeviceInfo(StringTable.Text23(), StringTable.Text24()),
			new DeviceInfo(StringTable.Text23(), StringTable.Text25()),
			new DeviceInfo(StringTable.Text23(), StringTable.Text26()),
			new DeviceInfo(StringTable.Text23(), StringTable.Text27()),
			new DeviceInfo(StringTable.Text28(), StringTable.Text29()),
			new DeviceInfo(StringTable.Text28(), StringTable.Text30())
		};
		/// <summary>
		/// Returned when the language name equals the one that EthernetDriverThree and its sibling
		/// drivers report.
		/// </summary>
		private static readonly DeviceInfo[] Zpl = new DeviceInfo[18]
		{
			new DeviceInfo(StringTable.Text5(), StringTable.Text31()),
			new DeviceInfo(StringTable.Text5(), StringTable.Text32()),
			new DeviceInfo(StringTable.Text5(), StringTable.Text33()),
			new DeviceInfo(StringTable.Text34(), StringTable.Text35()),
			new DeviceInfo(StringTable.Text34(), StringTable.Text36()),
			new DeviceInfo(StringTable.Text34(), StringTable.Text37()),
			new DeviceInfo(StringTable.Text34(), StringTable.Text38()),
			new DeviceInfo(StringTable.Text34(), StringTable.Text39()),
			new DeviceInfo(StringTable.Text34(), StringTable.Text40()),
			new DeviceInfo(StringTable.Text34(), StringTable.Text41()),
			new DeviceInfo(StringTable.Text34(), StringTable.Text42()),
			new DeviceInfo(StringTable.Text34(), StringTable.Text43()),
			new DeviceInfo(StringTable.Text34(), StringTable.Text44()),
			new DeviceInfo(StringTable.Text34(), StringTable.Text45()),
			new DeviceInfo(StringTable.Text34(), StringTable.Text46()),
			new DeviceInfo(StringTable.Text34(), StringTable.Text47()),
			new DeviceInfo(StringTable.Text34(), StringTable.Text48()),
			new DeviceInfo(StringTable.Text34(), StringTable.Text49())
		};
		/// <summary>
		/// Returned when the language name equals the one reported by the drivers that use
		/// CommandLanguageOne.
		/// </summary>
		private static readonly DeviceInfo[] Cpcl = new DeviceInfo[10]
		{
			new DeviceInfo(StringTable.Text5(), StringTable.Text50()),
			new DeviceInfo(StringTable.Text5(), StringTable.Text51()),
			new DeviceInfo(StringTable.Text34(), StringTable.Text52()),
			new DeviceInfo(StringTable.Text34(), StringTable.Text53()),
			new DeviceInfo(StringTable.Text34(), StringTable.Text54()),
			new DeviceInfo(StringTable.Text34(), StringTable.Text55()),
			new DeviceInfo(StringTable.Text34(), StringTable.Text56()),
			new DeviceInfo(StringTable.Text34(), StringTable.Text57()),
			new DeviceInfo(StringTable.Text34(), StringTable.Text58()),
			new DeviceInfo(StringTable.Text34(), StringTable.Text59())
		};

		/// <summary>
		/// Plain string equality, so the match is case-sensitive and a null name falls through to
		/// the Tspl list.
		/// </summary>
		public static DeviceInfo[] SelectDevices(string languageName)
		{
			if (languageName == StringTable.Text2())
			{
				return Zpl;
			}
			if (languageName == StringTable.Text3())
			{
				return Cpcl;
			}
			return Tspl;
		}

		/// <summary>
		/// Returns the number captured by DpiInName. It returns 203 when the input is null or
		/// empty, does not match, does not parse as an invariant-culture integer, or is below 100.
		/// For example, a parsed 300 comes back unchanged, while a parsed 96 gives 203.
		/// </summary>
		public static int ParseDpiFromName(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return 203;
			}
			Match match = DpiInName.Match(name);
			if (!match.Success || !int.TryParse(match.Groups[1].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result) || result < 100)
			{
				return 203;
			}
			return result;
		}
	}

	/// <summary>
	/// Network driver for the CommandLanguageOne renderer. It is registered under the driver
	/// extension path, as is every driver class below.
	/// </summary>
	[Extension("/Warehouse/Business/Drivers")]
	[System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
	public class EthernetDriverOne : LabelPrinterDriverBase<EthernetDeviceConnector>
	{
		protected override ILabelRenderer Language
		{
			get
			{
				return new CommandLanguageOne();
			}
		}

		protected override string LanguageName
		{
			get
			{
				return StringTable.Text3();
			}
		}

		public override SerializableDictionary<string, object> GetAttributes()
		{
			SerializableDictionary<string, object> serializableDictionary = BuildAttributes(Translator.GetString(StringTable.Text60(), (string)null), StringTable.Text61(), StringTable.Text62());
			// Adds a fixed default of 9100 under an extra attribute key, next to the description
			// and the flags.
			serializableDictionary[StringTable.Text63()] = 9100;
			return serializableDictionary;
		}

		/// <summary>
		/// Port and address reach the connector only while it is disconnected; new values passed
		/// while it is connected are not applied. The base method then reads the resolution and
		/// opens the connection.
		/// </summary>
		public override void Connect(ConnectParametersCollection p_device_properties)
		{
			if (!Connector.IsConnected)
			{
				Connector.SetNetworkPort(p_device_properties);
				Connector.SetNetworkAddress(p_device_properties);
			}
			base.Connect(p_device_properties);
		}
	}

	/// <summary>
	/// Serial variant with the same renderer and language name; port name and baud rate are applied
	/// before the base Connect.
	/// </summary>
	[Extension("/Warehouse/Business/Drivers")]
	[System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
	public class SerialDriverOne : LabelPrinterDriverBase<SerialDeviceConnector>
	{
		protected override ILabelRenderer Language
		{
			get
			{
				return new CommandLanguageOne();
			}
		}

		protected override string LanguageName
		{
			get
			{
				return StringTable.Text3();
			}
		}

		public override SerializableDictionary<string, object> GetAttributes()
		{
			return BuildAttributes(Translator.GetString(StringTable.Text64(), (string)null), StringTable.Text65(), StringTable.Text66());
		}

		public override void Connect(ConnectParametersCollection p_device_properties)
		{
			if (!Connector.IsConnected)
			{
				Connector.SetPortName(p_device_properties);
				Connector.SetBaudRate(p_device_properties);
			}
			base.Connect(p_device_properties);
		}
	}

	/// <summary>
	/// USB variant with no Connect override, so only the base method runs and no connection
	/// parameters reach the connector. Its attributes carry no flag keys.
	/// </summary>
	[Extension("/Warehouse/Business/Drivers")]
	[System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
	public class UsbDriverOne : LabelPrinterDriverBase<USBDeviceConnector>
	{
		protected override ILabelRenderer Language
		{
			get
			{
				return new CommandLanguageOne();
			}
		}

		protected override string LanguageName
		{
			get
			{
				return StringTable.Text3();
			}
		}

		public override SerializableDictionary<string, object> GetAttributes()
		{
			return BuildAttributes(Translator.GetString(StringTable.Text67(), (string)null), Array.Empty<string>());
		}
	}

	/// <summary>
	/// Raw printer variant; the printer name is applied before the base Connect.
	/// </summary>
	[Extension("/Warehouse/Business/Drivers")]
	[System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
	public class RawPrinterDriverOne : LabelPrinterDriverBase<RawPrinterConnector>
	{
		protected override ILabelRenderer Language
		{
			get
			{
				return new CommandLanguageOne();
			}
		}

		protected override string LanguageName
		{
			get
			{
				return StringTable.Text3();
			}
		}

		public override SerializableDictionary<string, object> GetAttributes()
		{
			return BuildAttributes(Translator.GetString(StringTable.Text68(), (string)null), StringTable.Text69());
		}

		public override void Connect(ConnectParametersCollection p_device_properties)
		{
			if (!Connector.IsConnected)
			{
				Connector.setPrinterName(p_device_properties);
			}
			base.Connect(p_device_properties);
		}
	}

	/// <summary>
	/// The second family repeats the four connection variants of the first with TsplLabelBuilder as
	/// the renderer and a different language name string.
	/// </summary>
	[Extension("/Warehouse/Business/Drivers")]
	[System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
	public class EthernetDriverTwo : LabelPrinterDriverBase<EthernetDeviceConnector>
	{
		protected override ILabelRenderer Language
		{
			get
			{
				return new TsplLabelBuilder();
			}
		}

		protected override string LanguageName
		{
			get
			{
				return StringTable.Text70();
			}
		}

		public override SerializableDictionary<string, object> GetAttributes()
		{
			SerializableDictionary<string, object> serializableDictionary = BuildAttributes(Translator.GetString(StringTable.Text60(), (string)null), StringTable.Text61(), StringTable.Text62());
			serializableDictionary[StringTable.Text63()] = 9100;
			return serializableDictionary;
		}

		public override void Connect(ConnectParametersCollection p_device_properties)
		{
			if (!Connector.IsConnected)
			{
				Connector.SetNetworkPort(p_device_properties);
				Connector.SetNetworkAddress(p_device_properties);
			}
			base.Connect(p_device_properties);
		}
	}

	[Extension("/Warehouse/Business/Drivers")]
	[System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
	public class SerialDriverTwo : LabelPrinterDriverBase<SerialDeviceConnector>
	{
		protected override ILabelRenderer Language
		{
			get
			{
				return new TsplLabelBuilder();
			}
		}

		protected override string LanguageName
		{
			get
			{
				return StringTable.Text70();
			}
		}

		public override SerializableDictionary<string, object> GetAttributes()
		{
			return BuildAttributes(Translator.GetString(StringTable.Text64(), (string)null), StringTable.Text65(), StringTable.Text66());
		}

		public override void Connect(ConnectParametersCollection p_device_properties)
		{
			if (!Connector.IsConnected)
			{
				Connector.SetPortName(p_device_properties);
				Connector.SetBaudRate(p_device_properties);
			}
			base.Connect(p_device_properties);
		}
	}

	[Extension("/Warehouse/Business/Drivers")]
	[System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
	public class UsbDriverTwo : LabelPrinterDriverBase<USBDeviceConnector>
	{
		protected override ILabelRenderer Language
		{
			get
			{
				return new TsplLabelBuilder();
			}
		}

		protected override string LanguageName
		{
			get
			{
				return StringTable.Text70();
			}
		}

		public override SerializableDictionary<string, object> GetAttributes()
		{
			return BuildAttributes(Translator.GetString(StringTable.Text67(), (string)null), Array.Empty<string>());
		}
	}

	[Extension("/Warehouse/Business/Drivers")]
	[System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
	public class RawPrinterDriverTwo : LabelPrinterDriverBase<RawPrinterConnector>
	{
		protected override ILabelRenderer Language
		{
			get
			{
				return new TsplLabelBuilder();
			}
		}

		protected override string LanguageName
		{
			get
			{
				return StringTable.Text70();
			}
		}

		public override SerializableDictionary<string, object> GetAttributes()
		{
			return BuildAttributes(Translator.GetString(StringTable.Text68(), (string)null), StringTable.Text69());
		}

		public override void Connect(ConnectParametersCollection p_device_properties)
		{
			if (!Connector.IsConnected)
			{
				Connector.setPrinterName(p_device_properties);
			}
			base.Connect(p_device_properties);
		}
	}

	/// <summary>
	/// Third family: the same four connection variants with ZplLabelBuilder. Its language name is
	/// the one SelectDevices maps to the Zpl list.
	/// </summary>
	[Extension("/Warehouse/Business/Drivers")]
	[System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
	public class EthernetDriverThree : LabelPrinterDriverBase<EthernetDeviceConnector>
	{
		protected override ILabelRenderer Language
		{
			get
			{
				return new ZplLabelBuilder();
			}
		}

		protected override string LanguageName
		{
			get
			{
				return StringTable.Text2();
			}
		}

		public override SerializableDictionary<string, object> GetAttributes()
		{
			SerializableDictionary<string, object> serializableDictionary = BuildAttributes(Translator.GetString(StringTable.Text60(), (string)null), StringTable.Text61(), StringTable.Text62());
			serializableDictionary[StringTable.Text63()] = 9100;
			return serializableDictionary;
		}

		public override void Connect(ConnectParametersCollection p_device_properties)
		{
			if (!Connector.IsConnected)
			{
				Connector.SetNetworkPort(p_device_properties);
				Connector.SetNetworkAddress(p_device_properties);
			}
			base.Connect(p_device_properties);
		}
	}

	[Extension("/Warehouse/Business/Drivers")]
	[System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
	public class SerialDriverThree : LabelPrinterDriverBase<SerialDeviceConnector>
	{
		protected override ILabelRenderer Language
		{
			get
			{
				return new ZplLabelBuilder();
			}
		}

		protected override string LanguageName
		{
			get
			{
				return StringTable.Text2();
			}
		}

		public override SerializableDictionary<string, object> GetAttributes()
		{
			return BuildAttributes(Translator.GetString(StringTable.Text64(), (string)null), StringTable.Text65(), StringTable.Text66());
		}

		public override void Connect(ConnectParametersCollection p_device_properties)
		{
			if (!Connector.IsConnected)
			{
				Connector.SetPortName(p_device_properties);
				Connector.SetBaudRate(p_device_properties);
			}
			base.Connect(p_device_properties);
		}
	}

	[Extension("/Warehouse/Business/Drivers")]
	[System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
	public class UsbDriverThree : LabelPrinterDriverBase<USBDeviceConnector>
	{
		protected override ILabelRenderer Language
		{
			get
			{
				return new ZplLabelBuilder();
			}
		}

		protected override string LanguageName
		{
			get
			{
				return StringTable.Text2();
			}
		}

		public override SerializableDictionary<string, object> GetAttributes()
		{
			return BuildAttributes(Translator.GetString(StringTable.Text67(), (string)null), Array.Empty<string>());
		}
	}

	[Extension("/Warehouse/Business/Drivers")]
	[System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
	public class RawPrinterDriverThree : LabelPrinterDriverBase<RawPrinterConnector>
	{
		protected override ILabelRenderer Language
		{
			get
			{
				return new ZplLabelBuilder();
			}
		}

		protected override string LanguageName
		{
			get
			{
				return StringTable.Text2();
			}
		}

		public override SerializableDictionary<string, object> GetAttributes()
		{
			return BuildAttributes(Translator.GetString(StringTable.Text68(), (string)null), StringTable.Text69());
		}

		public override void Connect(ConnectParametersCollection p_device_properties)
		{
			if (!Connector.IsConnected)
			{
				Connector.setPrinterName(p_device_properties);
			}
			base.Connect(p_device_properties);
		}
	}

	/// <summary>
	/// Renderer that writes a text command stream: a header with resolution, label height and
	/// count, a width command, one command group per element, and two closing commands. The whole
	/// stream is encoded with the caller's encoding.
	/// </summary>
	public sealed class CommandLanguageOne : ILabelRenderer
	{
		private static readonly System.Globalization.CultureInfo Inv = CultureInfo.InvariantCulture;

		/// <summary>
		/// Sizes and positions arrive in millimetres and are converted with the given dpi. A null
		/// Elements list or null entries are skipped, and an element that produces nothing or a
		/// warning does not stop the rest.
		/// </summary>
		public (byte[] data, IList<LabelPrintWarning> warnings) Render(LabelDefinition definition, int copies, int offset, int dpi, System.Text.Encoding encoding)
		{
			List<LabelPrintWarning> list = new List<LabelPrintWarning>();
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			// At 203 dpi a 50 mm label is 50 / 25.4 * 203 = 399.6, rounded to 400 dots.
			int widthDots = LabelMath.ToDots(definition.Width, dpi);
			int heightDots = LabelMath.ToDots(definition.Height, dpi);
			// The header count comes from offset, with zero or below treated as 1 here as well,
			// since Render can be called directly.
			int labelCount = ((offset > 0) ? offset : 1);
			// The resolution is written twice, once per axis, followed by the height in dots and
			// the count.
			stringBuilder.Append(StringTable.Text75()).Append(dpi).Append(' ').Append(dpi)
				.Append(' ')
				.Append(heightDots)
				.Append(' ')
				.Append(labelCount)
				.Append(StringTable.Text76());
			stringBuilder.Append(StringTable.Text77()).Append(widthDots).Append(StringTable.Text76());
			if (definition.Elements != null)
			{
				foreach (LabelElement element in definition.Elements)
				{
					if (element != null)
					{
						AppendElement(stringBuilder, element, dpi, list);
					}
				}
			}
			stringBuilder.Append(StringTable.Text78());
			stringBuilder.Append(StringTable.Text79());
			return (data: encoding.GetBytes(stringBuilder.ToString()), warnings: list);
		}

		/// <summary>
		/// Dispatches on the lower-cased Type. A null type becomes empty and, like any other
		/// unmatched type, ends in the unknown-type warning.
		/// </summary>
		private static void AppendElement(System.Text.StringBuilder builder, LabelElement element, int dpi, IList<LabelPrintWarning> warnings)
		{
			int x = LabelMath.ToDots(element.X, dpi);
			int y = LabelMath.ToDots(element.Y, dpi);
			int width = LabelMath.ToDots(element.Width, dpi);
			int height = LabelMath.ToDots(element.Height, dpi);
			// Rotation is reduced to 0 to 3 quarter turns, and each element kind uses it in its
			// own way.
			int rotation = LabelMath.NormalizeRotation(element.Rotation);
			string type = (element.Type ?? string.Empty).ToLowerInvariant();
			if (type == StringTable.Text80() || type == StringTable.Text83() || type == StringTable.Text84())
			{
				// Null or empty text is skipped silently, without a warning.
				string text = LabelMath.SanitizeText(element.Text);
				if (text.Length == 0)
				{
					return;
				}
				// Scale is FontSize divided by 9, rounded, and never below 1. FontSize 20 gives
				// 2.22, so 2; FontSize 4 gives 1; FontSize 22.5 gives 2.5, which rounds half to
				// even, so 2.
				int scale = (int)Math.Max(1d, Math.Round(element.FontSize / 9d));
				string command;
				// Each quarter turn has its own text command; 0 falls to the default.
				switch (rotation)
				{
				case 1:
					command = StringTable.Text88();
					break;
				case 2:
					command = StringTable.Text87();
					break;
				case 3:
					command = StringTable.Text86();
					break;
				default:
					command = StringTable.Text85();
					break;
				}
				builder.Append(StringTable.Text89()).Append(scale).Append(' ')
					.Append(scale)
					.Append(StringTable.Text76());
				builder.Append(command).Append(StringTable.Text90()).Append(x)
					.Append(' ')
					.Append(y)
					.Append(' ')
					.Append(text)
					.Append(StringTable.Text76());
				builder.Append(StringTable.Text91());
				return;
			}
			if (type == StringTable.Text74())
			{
				AppendBarcode(builder, element, x, y, width, height, dpi, rotation, warnings);
				return;
			}
			// The end point is x plus the width (at least 1 dot) and y plus the height, so a
			// zero-width line still spans one dot across. The thickness is the stroke width in
			// dots, at least 1.
			if (type == StringTable.Text81())
			{
				builder.Append(StringTable.Text92()).Append(x).Append(' ')
					.Append(y)
					.Append(' ')
					.Append(x + Math.Max(width, 1))
					.Append(' ')
					.Append(y + height)
					.Append(' ')
					.Append(Math.Max(LabelMath.ToDots(element.StrokeWidth, dpi), 1))
					.Append(StringTable.Text76());
				return;
			}
			// A filled shape is drawn as one line along its vertical middle, as thick as its
			// height. For example, y 100 and height 40 give a line at y 120 that is 40 dots thick,
			// covering 100 to 140.
			if (type == StringTable.Text82())
			{
				if (!string.IsNullOrEmpty(element.Fill))
				{
					builder.Append(StringTable.Text93()).Append(x).Append(' ')
						.Append(y + height / 2)
						.Append(' ')
						.Append(x + width)
						.Append(' ')
						.Append(y + height / 2)
						.Append(' ')
						.Append(Math.Max(height, 1))
						.Append(StringTable.Text76());
					return;
				}
				// An unfilled shape gets an outline whose stroke defaults to 0.3 mm when
				// StrokeWidth is zero or negative. At 203 dpi that is 2.4, rounded to 2 dots, and
				// it never drops below 1.
				int stroke = Math.Max(LabelMath.ToDots((element.StrokeWidth > 0d) ? element.StrokeWidth : 0.3, dpi), 1);
				builder.Append(StringTable.Text94()).Append(x).Append(' ')
					.Append(y)
					.Append(' ')
					.Append(x + width)
					.Append(' ')
					.Append(y + height)
					.Append(' ')
					.Append(stroke)
					.Append(StringTable.Text76());
				return;
			}
			// These two type names are printed as bitmaps without the QR flag.
			if (type == StringTable.Text72() || type == StringTable.Text73())
			{
				AppendBitmap(builder, element, x, y, width, height, dpi, warnings, false);
				return;
			}
			// The warning carries the original Type, or a fallback text when Type is null.
			warnings.Add(new LabelPrintWarning(StringTable.Text95(), element.Type ?? StringTable.Text96()));
		}

		/// <summary>
		/// QR symbologies are rasterised through AppendBitmap. Other symbologies become a single
		/// barcode command with a height of at least 10 dots.
		/// </summary>
		private static void AppendBarcode(System.Text.StringBuilder builder, LabelElement element, int x, int y, int width, int height, int dpi, int rotation, IList<LabelPrintWarning> warnings)
		{
			if (element.Symbology == Symbology.QrM1 || element.Symbology == Symbology.QrM2)
			{
				AppendBitmap(builder, element, x, y, width, height, dpi, warnings, true);
				return;
			}
			// Empty data is skipped without a warning, unlike an unsupported symbology.
			string text = LabelMath.SanitizeText(element.Text);
			if (text.Length == 0)
			{
				return;
			}
			string symbologyName;
			switch (element.Symbology)
			{
			case Symbology.Code128:
				symbologyName = StringTable.Text97();
				break;
			case Symbology.EAN13:
				symbologyName = StringTable.Text98();
				break;
			case Symbology.EAN8:
				symbologyName = StringTable.Text99();
				break;
			case Symbology.UPCA:
				symbologyName = StringTable.Text100();
				break;
			case Symbology.UPCE:
				symbologyName = StringTable.Text101();
				break;
			case Symbology.Code39:
				symbologyName = StringTable.Text102();
				break;
			case Symbology.Code93:
				symbologyName = StringTable.Text103();
				break;
			default:
				warnings.Add(new LabelPrintWarning(StringTable.Text104(), element.Symbology.ToString()));
				return;
			}
			// ShowText picks one of two setup commands. The one used for hidden text is written
			// again after every barcode, so each barcode ends with the same command whatever
			// ShowText was.
			if (!element.ShowText)
			{
				builder.Append(StringTable.Text105());
			}
			else
			{
				builder.Append(StringTable.Text106());
			}
			string command;
			// Only quarter and three-quarter turns switch to the second command; a half turn
			// prints like rotation 0.
			switch (rotation)
			{
			case 1:
			case 3:
				command = StringTable.Text108();
				break;
			default:
				command = StringTable.Text107();
				break;
			}
			builder.Append(command).Append(' ').Append(symbologyName)
				.Append(StringTable.Text109())
				.Append(Math.Max(height, 10))
				.Append(' ')
				.Append(x)
				.Append(' ')
				.Append(y)
				.Append(' ')
				.Append(text)
				.Append(StringTable.Text76());
			builder.Append(StringTable.Text105());
		}

		/// <summary>
		/// MonoBitmap builds the image from the element. When it returns null, a warning is added
		/// and nothing is written.
		/// </summary>
		private static void AppendBitmap(System.Text.StringBuilder builder, LabelElement element, int x, int y, int width, int height, int dpi, IList<LabelPrintWarning> warnings, bool isQrCode = false)
		{
			MonoBitmap bitmap = MonoBitmap.FromElement(element, dpi, isQrCode);
			if (bitmap == null)
			{
				warnings.Add(new LabelPrintWarning(StringTable.Text95(), (element.Type ?? StringTable.Text96()) + StringTable.Text110()));
				return;
			}
			int left = x;
			int top = y;
			int rotation = LabelMath.NormalizeRotation(element.Rotation);
			// For quarter and three-quarter turns the bitmap is centred in the element box: a box
			// width of 100 and a bitmap width of 60 put left at x + 20, and a bitmap wider than
			// the box gives a negative shift. For other rotations it sits at the box's top-left
			// corner.
			if (rotation == 1 || rotation == 3)
			{
				left = x + (width - bitmap.Width) / 2;
				top = y + (height - bitmap.Height) / 2;
			}
			// The command carries the row stride, the row count, the position and the hex form of
			// the bitmap data.
			builder.Append(StringTable.Text111()).Append(bitmap.Stride).Append(' ')
				.Append(bitmap.Height)
				.Append(' ')
				.Append(left)
				.Append(' ')
				.Append(top)
				.Append(' ')
				.Append(bitmap.ToHex())
				.Append(StringTable.Text76());
		}
	}

	/// <summary>
	/// Shared conversions used by CommandLanguageOne.
	/// </summary>
	internal static class LabelMath
	{
		/// <summary>
		/// Converts millimetres to printer dots, rounding half to even: 10 mm at 203 dpi is 79.92,
		/// which gives 80.
		/// </summary>
		public static int ToDots(double millimeters, int dpi)
		{
			return (int)Math.Round(millimeters / 25.4 * (double)dpi);
		}

		/// <summary>
		/// Rounds to the nearest quarter turn and folds negative values into 0 to 3. For example,
		/// -90 gives -1, then (-1 + 4) % 4 = 3; 450 gives 5 % 4 = 1; 135 gives 1.5, which rounds to
		/// even 2, and 45 gives 0.5, which rounds to 0.
		/// </summary>
		public static int NormalizeRotation(double degrees)
		{
			return (int)(Math.Round((double)degrees / 90.0) % 4.0 + 4.0) % 4;
		}

		/// <summary>
		/// Null or empty input gives an empty string. Each double quote becomes a single quote and
		/// each control character below space becomes a space, so the length never changes; a quote
		/// followed by a newline becomes a single quote and a space.
		/// </summary>
		public static string SanitizeText(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return string.Empty;
			}
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(value.Length);
			string text = value;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				stringBuilder.Append((c == '"') ? '\'' : ((c < ' ') ? ' ' : c));
			}
			return stringBuilder.ToString();
		}
	}

	/// <summary>
	/// Collects bytes for a command stream. Text is encoded with the chosen encoding, or ASCII when
	/// that is null; raw bytes are appended unchanged, and each append returns the buffer for
	/// chaining.
	/// </summary>
	internal sealed class CommandBuffer
	{
		private readonly System.Text.Encoding encoding;

		private readonly List<byte> bytes = new List<byte>();

		public CommandBuffer(System.Text.Encoding encoding)
		{
			this.encoding = encoding ?? System.Text.Encoding.ASCII;
		}

		/// <summary>
		/// Null or empty text adds nothing, as does a null or empty array in AppendBytes.
		/// </summary>
		public CommandBuffer AppendText(string value)
		{
			if (!string.IsNullOrEmpty(value))
			{
				bytes.AddRange(encoding.GetBytes(value));
			}
			return this;
		}

		public CommandBuffer AppendBytes(byte[] value)
		{
			if (value != null && value.Length != 0)
			{
				bytes.AddRange(value);
			}
			return this;
		}

		/// <summary>
		/// Returns a new array on each call, so later appends do not change an earlier result.
		/// </summary>
		public byte[] ToBytes()
		{
			return bytes.ToArray();
		}
	}
}
