using System.Collections.Generic;

namespace DeviceDrivers
{
	/// <summary>
	/// The queue of ItemSerialFiscalDriver (its other part, missing): a receipt's opening, items and texts wait in
	/// delayedCommand, in order, and go out before the next command sent at once (the payment, the close).
	/// </summary>
	public partial class ItemSerialFiscalDriver
	{
		protected void QueueCommand (byte command, byte [] args)
		{
			delayedCommand.Add (new KeyValuePair<byte, byte []> (command, args));
		}

		protected override void SendMessage (byte command, params byte [] args)
		{
			while (delayedCommand.Count > 0) {
				KeyValuePair<byte, byte []> queued = delayedCommand [0];
				delayedCommand.RemoveAt (0);
				base.SendMessage (queued.Key, queued.Value);
			}
			base.SendMessage (command, args);
		}
	}
}
