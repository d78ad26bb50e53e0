using System;
using System.Collections.Generic;

namespace Warehouse.Business.Devices
{
	/// <summary>
	/// The settings a driver connects with. A driver's attributes (<see cref="DriverBase.GetAttributes"/>)
	/// name the ones it asks for: "Use" + the name (true) and "Default" + the name (its first value).
	/// </summary>
	public enum ConnectParameters
	{
		NetworkAddress,
		NetworkPort,
		SerialPort,
		BaudRate,
		Encoding,
		Password,
		AdminPassword,
		OperatorID,
		TextCharsPerLine,
		LinesBeforePaperCut,
		Header,
		Footer,
		Logo,
		Beep,
		Details,
		DetailsText,
		LogicalAddress,
		NonFiscalTextCharsPerLine,
		OperatorPassword,
		Printer_LineWidth,
		/// <summary>The model name a label printer reads its head's resolution from ("... 300 dpi").</summary>
		languageDpi,
		Handshake,
		/// <summary>The print queue of the operating system a raw printer driver sends to.</summary>
		DocumentPrinter
	}

	/// <summary>The values of a device's settings, by name (a <see cref="ConnectParameters"/> name or a driver's own key).</summary>
	public class ConnectParametersCollection : Dictionary<string, object>
	{
		public const string UsePrefix = "Use";
		public const string DefaultPrefix = "Default";

		public ConnectParametersCollection () : base (StringComparer.Ordinal)
		{
		}

		/// <summary>The value set, or null when the device has none.</summary>
		public object this [ConnectParameters parameter]
		{
			get { return TryGetValue (parameter.ToString (), out object value) ? value : null; }
			set { base [parameter.ToString ()] = value; }
		}

		public bool TryGetValue (ConnectParameters parameter, out object value)
		{
			return TryGetValue (parameter.ToString (), out value);
		}
	}
}
