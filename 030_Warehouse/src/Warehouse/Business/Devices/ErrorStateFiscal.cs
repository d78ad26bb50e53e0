using System;
using System.Collections.Generic;
using System.Linq;

namespace Warehouse.Business.Devices
{
	/// <summary>What the fiscal printers read and set on the state of their device besides its errors.</summary>
	public partial class ErrorState
	{
		/// <summary>The command the state was set by (the last one the device answered).</summary>
		public string Command { get; set; }

		/// <summary>The device's warnings and notes (a receipt open, ...): kept apart, they fail no command.</summary>
		public List<KeyValuePair<string, HardwareErrorSeverity>> Notes { get; } = new List<KeyValuePair<string, HardwareErrorSeverity>> ();

		public void SetWarning (string warning)
		{
			Notes.Add (new KeyValuePair<string, HardwareErrorSeverity> (warning, HardwareErrorSeverity.Warning));
		}

		public void SetInformation (string information)
		{
			Notes.Add (new KeyValuePair<string, HardwareErrorSeverity> (information, HardwareErrorSeverity.Information));
		}

		/// <summary>Drops the text, of whatever severity.</summary>
		public void Unset (string text)
		{
			Errors.RemoveAll (e => e.Key == text);
			Notes.RemoveAll (e => e.Key == text);
		}

		/// <summary>Whether the text is set, as an error or a note.</summary>
		public bool Check (string text)
		{
			return Errors.Concat (Notes).Any (e => e.Key == text);
		}

		public bool CheckWarning (string text)
		{
			return Notes.Any (e => e.Key == text && e.Value == HardwareErrorSeverity.Warning);
		}

		public bool CheckInformation (string text)
		{
			return Notes.Any (e => e.Key == text && e.Value == HardwareErrorSeverity.Information);
		}
	}

	public partial class HardwareErrorException
	{
		public HardwareErrorException (Exception innerException)
			: this (new ErrorState (innerException.Message, HardwareErrorSeverity.Error), innerException)
		{
		}

		/// <summary>The device answered the command (its code) with the errors of the state.</summary>
		public HardwareErrorException (ErrorState error, byte command)
			: this (error, (Exception) null)
		{
			error.Command ??= command.ToString ();
		}
	}
}
