using Gtk;
using Warehouse.Business;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>A message that asks for a line of text (<see cref="Text"/>), with OK and Cancel; Enter is OK.</summary>
	public class MessageEntry : Message
	{
		private readonly Entry txtEntry = new Entry { Name = "txtMessageEntry" };

		public MessageEntry (string title, string dialogIcon, string message, string messageIcon)
			: base (title, dialogIcon, message, messageIcon)
		{
			Buttons = MessageButtons.OK | MessageButtons.Cancel;
			txtEntry.Activated += (o, e) => dlgMessage.Respond (ResponseType.Ok);
			vboContents.Append (txtEntry);
		}

		public string Text
		{
			get => txtEntry.Text;
			set => txtEntry.Text = value;
		}
	}
}
