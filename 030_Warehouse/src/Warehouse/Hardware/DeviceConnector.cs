using System;

namespace Warehouse.Business.Devices
{
	/// <summary>
	/// The line a driver talks to its device over (a serial port, a TCP connection, ...): bytes out
	/// with <see cref="SendMessage"/>, bytes in one by one with <see cref="ReceiveByte"/>. In this
	/// namespace because the drivers name it with only Warehouse.Business.Devices imported.
	/// </summary>
	public abstract class DeviceConnector : IDisposable
	{
		/// <summary>How long <see cref="ReceiveByte"/> waits for a byte, in milliseconds.</summary>
		public int ReadTimeout { get; set; } = 1000;

		/// <summary>The connection is closed after each message sent (write-only devices print on close).</summary>
		public bool AutoDisconnect { get; set; } = true;

		/// <summary>How many times a driver sends a message before it gives up.</summary>
		public int MaxSendRetries { get; set; } = 3;

		/// <summary>Milliseconds between two sends of a message, and between two waits for a byte.</summary>
		public int SendRetryWait { get; set; } = 100;

		public int ReceiveRetryWait { get; set; } = 10;

		/// <summary>How many waits for a byte in a row (<see cref="ReadTimeout"/> each) end the wait for an answer.</summary>
		public int MaxReceiveRetries { get; set; } = 5;

		public abstract bool IsConnected { get; }

		/// <summary>The bytes received and not read yet.</summary>
		public abstract int BytesToRead { get; }

		/// <summary>Opens the line; a line that can't be opened throws an <see cref="System.IO.IOException"/>.</summary>
		public abstract void Connect ();

		public abstract void Disconnect ();

		/// <summary>Sends the bytes, connecting first when the line is closed.</summary>
		public bool SendMessage (byte [] message)
		{
			if (!IsConnected)
				Connect ();
			Write (message);
			if (AutoDisconnect)
				Disconnect ();
			return true;
		}

		protected abstract void Write (byte [] message);

		/// <summary>The next byte received; throws a <see cref="TimeoutException"/> when none comes in <see cref="ReadTimeout"/>.</summary>
		public abstract byte ReceiveByte ();

		public void Dispose ()
		{
			Disconnect ();
		}
	}
}
