/*
 * Holds a device's reported errors as pairs of message and severity. The errors can be turned into
 * one text, which HardwareErrorException uses as its message.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Warehouse.Business.Devices
{
	public enum HardwareErrorSeverity
	{
		Information,
		Warning,
		Error,
		CriticalError,
		/// <summary>
		/// Critical is another name for CriticalError, so both compare equal.
		/// </summary>
		Critical = CriticalError
	}

	/// <summary>The errors a device reported last, each with its severity.</summary>
	public partial class ErrorState
	{
		public ErrorState ()
		{
		}

		public ErrorState (string error, HardwareErrorSeverity severity)
		{
			// A state made this way starts with exactly one entry.
			Errors.Add (new KeyValuePair<string, HardwareErrorSeverity> (error, severity));
		}

		public List<KeyValuePair<string, HardwareErrorSeverity>> Errors { get; } = new List<KeyValuePair<string, HardwareErrorSeverity>> ();

		public void SetError (string error)
		{
			// Every error added here gets the Error severity.
			Errors.Add (new KeyValuePair<string, HardwareErrorSeverity> (error, HardwareErrorSeverity.Error));
		}

		public void Clear ()
		{
			// Clear empties Errors and Notes together.
			Errors.Clear ();
			Notes.Clear ();
		}

		public override string ToString ()
		{
			// Only the messages are joined, one per line, without their severities; with no errors
			// the result is an empty string.
			return string.Join (Environment.NewLine, Errors.Select (e => e.Key));
		}
	}

	/// <summary>A device failed; the message is the device's errors, for the user.</summary>
	public partial class HardwareErrorException : Exception
	{
		/// <summary>
		/// error must not be null, because its ToString is called while the base exception is
		/// built.
		/// </summary>
		public HardwareErrorException (ErrorState error, Exception innerException)
			: base (error.ToString (), innerException)
		{
			Error = error;
		}

		public ErrorState Error { get; }
	}
}
