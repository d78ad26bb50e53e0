using Warehouse.Business.Devices;

namespace Warehouse.Hardware.Drivers
{
	/// <summary>A customer display of two lines of text (or a number only).</summary>
	public abstract class DisplayBase<T> : ConnectorDriverBase<T>, IDisplayController where T : DeviceConnector, new ()
	{
		/// <summary>Opens the port and initializes the display.</summary>
		public override void Connect (ConnectParametersCollection parameters)
		{
			if (!Connector.IsConnected)
				Connector.Connect ();
			Initialize ();
		}

		public virtual int DisplayCharsPerLine => 20;

		public abstract void DisplayClear ();

		public abstract void DisplayShowDateTime ();

		public abstract void DisplayUpperText (string text);

		public abstract void DisplayLowerText (string text);

		/// <summary>Shows a number; a display of two text lines shows it on the upper line.</summary>
		public virtual void DisplayNumber (string number)
		{
			DisplayUpperText (number);
		}
	}
}
