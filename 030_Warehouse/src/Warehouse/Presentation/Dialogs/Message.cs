using System;
using Gtk;
using Warehouse.Business;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>
	/// A message box: the message icon beside the text (in <see cref="vboContents"/>, where a
	/// subclass can add more) and a row of <see cref="Buttons"/>. GTK 4 windows show no icon of their
	/// own, so the dialog icon is not shown.
	/// </summary>
	public partial class Message : DialogBase
	{
		private readonly string title;
		private readonly string message;
		private readonly string messageIcon;
		private MessageButtons buttons;

		protected Dialog dlgMessage;
		/// <summary>The row of the message icon and the contents.</summary>
		protected Box algDialogMessage;
		protected Box vboContents;
		protected Label lblMessage;
		protected Box hboButtons;

		public Message (string title, string dialogIcon, string message, string messageIcon)
		{
			this.title = title;
			this.message = message;
			this.messageIcon = messageIcon;
			Initialize ();
			Buttons = MessageButtons.OK;
		}

		public override Dialog DialogControl => dlgMessage;

		protected override bool SaveDialogSettings => false;

		/// <summary>The buttons, in the order OK, Yes, No, Close, Cancel.</summary>
		public MessageButtons Buttons
		{
			get => buttons;
			set
			{
				buttons = value;
				foreach (Widget button in hboButtons.Children)
					hboButtons.Remove (button);
				AddButton (MessageButtons.OK, "OK", ResponseType.Ok);
				AddButton (MessageButtons.Yes, "Yes", ResponseType.Yes);
				AddButton (MessageButtons.No, "No", ResponseType.No);
				AddButton (MessageButtons.Close, "Close", ResponseType.Close);
				AddButton (MessageButtons.Cancel, "Cancel", ResponseType.Cancel);
			}
		}

		private void AddButton (MessageButtons button, string text, ResponseType response)
		{
			if ((buttons & button) == 0)
				return;
			Button btn = new Button { Label = ButtonText (button, Translator.GetString (text)) };
			SetButtonImage (button, btn);
			btn.Clicked += (o, e) => dlgMessage.Respond (response);
			hboButtons.Append (btn);
		}

		protected override void InitializeForm ()
		{
			dlgMessage = new Dialog { Title = title ?? string.Empty, Resizable = false, DefaultWidth = 420 };
			algDialogMessage = new Box (Orientation.Horizontal, 12) { MarginTop = 12, MarginBottom = 12, MarginStart = 12, MarginEnd = 12 };
			if (!string.IsNullOrEmpty (messageIcon))
				algDialogMessage.Append (FormHelper.LoadImage (messageIcon, 32, 32));
			vboContents = new Box (Orientation.Vertical, 6) { Hexpand = true };
			lblMessage = new Label (message) { Wrap = true, Xalign = 0 };
			vboContents.Append (lblMessage);
			algDialogMessage.Append (vboContents);
			hboButtons = new Box (Orientation.Horizontal, 6) { Halign = Align.End, MarginBottom = 12, MarginEnd = 12 };
			dlgMessage.ContentArea.Append (algDialogMessage);
			dlgMessage.ContentArea.Append (hboButtons);
			base.InitializeForm ();
		}

		public static ResponseType ShowDialog (string title, string dialogIcon, string message, string messageIcon, MessageButtons buttons = MessageButtons.OK)
		{
			using (Message dialog = new Message (title, dialogIcon, message, messageIcon) { Buttons = buttons })
				return dialog.Run ();
		}
	}
}
