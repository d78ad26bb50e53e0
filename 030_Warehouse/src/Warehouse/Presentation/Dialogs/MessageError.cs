using System;
using Gtk;
using Warehouse.Business;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>
	/// A message of an error, a warning or information, titled and shown with the icon of its
	/// severity. The exception, when given, goes to the error log.
	/// </summary>
	public class MessageError : Message
	{
		public MessageError (string message, ErrorSeverity severity = ErrorSeverity.Error, Exception ex = null)
			: base (Translator.GetString (GetTitle (severity)), null, message, GetTitle (severity) + ".png")
		{
			if (ex != null)
				ErrorHandling.LogException (ex, severity);
		}

		private static string GetTitle (ErrorSeverity severity)
		{
			return severity switch {
				ErrorSeverity.Information => "Information",
				ErrorSeverity.Warning => "Warning",
				_ => "Error"
			};
		}

		public static ResponseType ShowDialog (string message, ErrorSeverity severity = ErrorSeverity.Error, Exception ex = null, MessageButtons messageButtons = MessageButtons.OK)
		{
			using (MessageError dialog = new MessageError (message, severity, ex) { Buttons = messageButtons })
				return dialog.Run ();
		}
	}
}
