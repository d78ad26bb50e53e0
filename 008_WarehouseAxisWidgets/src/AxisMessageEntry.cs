using System;
using Gtk;
using Warehouse.Component;
using Warehouse.Presentation.Dialogs;

namespace Warehouse.AxisWidgets
{
	/// <summary>
	/// Single text-entry dialog.
	/// </summary>
	public class AxisMessageEntry : Message
	{
		Entry txtEntry;

		public string Text { get => txtEntry.Text; set => txtEntry.Text = value; }

		/// <summary>
		/// The same dialog, its arguments named as the settings pages name them; the entry starts with the
		/// default value, focused (its text selected) unless asked not to.
		/// </summary>
		public AxisMessageEntry(string message, string defaultValue, string title, string icon, bool isPassword, bool focusDefault = true)
			: this(title, icon, message, icon, isPassword)
		{
			txtEntry.Text = defaultValue ?? string.Empty;
			if (focusDefault)
				txtEntry.GrabFocus();
		}

		public AxisMessageEntry(string title, string dialogIcon, string message, string messageIcon,
			bool password = false)
			: base(title, dialogIcon, message, messageIcon)
		{
			txtEntry = new Entry();
			// The on-screen keyboard is attached before the entry is packed and shown.
			AxisKeyboard.Attach(txtEntry, 1d, false, true);
			txtEntry.Show();
			Gtk.BoxPacking.PackStartClassic(vboContents, txtEntry, false, true, 5);
			algDialogMessage.MarginBottom = 0;
			Buttons = Business.MessageButtons.OkCancel;

			// Pressing Enter in the entry accepts the dialog just like the OK button.
			txtEntry.Activated += delegate {
				DialogControl.Respond(ResponseType.Ok);
			};

			if (password) {
				txtEntry.InvisibleChar = '●';
			}
			// Visibility is set in both cases, so a non-password dialog always shows plain text.
			txtEntry.Visibility = !password;
		}
	}
}
