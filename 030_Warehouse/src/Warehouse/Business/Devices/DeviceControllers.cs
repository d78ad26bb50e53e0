using System;

namespace Warehouse.Business.Devices
{
	/// <summary>The customer display as the device manager drives it.</summary>
	public interface IDisplayController
	{
		int DisplayCharsPerLine { get; }

		void DisplayClear ();

		void DisplayUpperText (string text);

		void DisplayLowerText (string text);

		void DisplayNumber (string number);
	}

	/// <summary>The electronic scale as the device manager reads it.</summary>
	public interface IElectronicScaleController
	{
		void GetWeight (out double weight);
	}

	/// <summary>A device did not answer a command (or answered too little).</summary>
	public class CommandNotAcknowledgedException : Exception
	{
		public CommandNotAcknowledgedException (string message) : base (message)
		{
		}
	}
}
