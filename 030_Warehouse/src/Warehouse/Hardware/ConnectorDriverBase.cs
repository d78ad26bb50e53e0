using System;
using System.Text;
using Warehouse.Business.Devices;

namespace Warehouse.Hardware
{
	/// <summary>
	/// A driver that talks to its device over a <see cref="DeviceConnector"/> of type T, in the
	/// encoding its settings name.
	/// </summary>
	public abstract class ConnectorDriverBase<T> : DriverBase, IKitchenPrinterController, IDisposable where T : DeviceConnector, new ()
	{
		static ConnectorDriverBase ()
		{
			// Devices speak code pages (1251, 866, ...) that .NET has only through this provider.
			Encoding.RegisterProvider (CodePagesEncodingProvider.Instance);
		}

		protected Encoding defaultEnc = Encoding.UTF8;
		protected CustomEncoding customEnc;
		protected readonly object syncRoot = new object ();

		public T Connector { get; } = new T ();

		/// <summary>The encoding of the text sent to the device.</summary>
		public Encoding Encoding => defaultEnc;

		/// <summary>Takes the encoding of the settings: a code page number or an encoding name; none keeps the current one.</summary>
		public void SetEncoding (ConnectParametersCollection parameters)
		{
			string value = Convert.ToString (parameters [ConnectParameters.Encoding])?.Trim ();
			if (string.IsNullOrEmpty (value))
				return;
			defaultEnc = int.TryParse (value, out int codePage) ? Encoding.GetEncoding (codePage) : Encoding.GetEncoding (value);
		}

		public byte [] GetTextBytes (string text)
		{
			return defaultEnc.GetBytes (text ?? string.Empty);
		}

		/// <summary>Opens the connector when it is closed.</summary>
		public override void Initialize ()
		{
			if (!Connector.IsConnected)
				Connector.Connect ();
		}

		/// <summary>Sends the text, a line feed after it, in the device's encoding.</summary>
		public virtual void PrintFreeText (string text)
		{
			Connector.SendMessage (GetTextBytes (text + "\n"));
		}

		public override void Disconnect ()
		{
			Connector.Disconnect ();
		}

		public void Dispose ()
		{
			Disconnect ();
		}
	}

	/// <summary>The same driver base under its other name.</summary>
	public abstract class ConnectorDriver<T> : ConnectorDriverBase<T> where T : DeviceConnector, new ()
	{
	}
}
