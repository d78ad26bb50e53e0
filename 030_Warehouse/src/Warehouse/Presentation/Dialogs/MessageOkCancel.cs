/*
 * A Message that sets its buttons to OK and Cancel when built, passing the title, icons and text
 * through unchanged.
 */
using Warehouse.Business;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>A message asking OK or Cancel.</summary>
	public class MessageOkCancel : Message
	{
		public MessageOkCancel (string title, string dialogIcon, string message, string messageIcon)
			: base (title, dialogIcon, message, messageIcon)
		{
			Buttons = MessageButtons.OkCancel;
		}
	}
}
