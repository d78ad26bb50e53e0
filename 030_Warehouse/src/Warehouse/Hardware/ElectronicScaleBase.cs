using Warehouse.Business.Devices;

namespace Warehouse.Hardware.Drivers
{
	/// <summary>An electronic scale: connected, it gives the weight on it.</summary>
	public abstract class ElectronicScaleBase<T> : ConnectorDriverBase<T>, IElectronicScaleController where T : DeviceConnector, new ()
	{
		/// <summary>Opens the port and initializes the scale.</summary>
		public override void Connect (ConnectParametersCollection parameters)
		{
			if (!Connector.IsConnected)
				Connector.Connect ();
			Initialize ();
		}

		/// <summary>The weight on the scale, in kilograms.</summary>
		public abstract void GetWeight (out double weight);
	}
}
