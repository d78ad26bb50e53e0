using Gtk;

namespace Warehouse.Component
{
	/// <summary>Small helpers over the GTK widgets.</summary>
	public static partial class GtkExtensions
	{
		public static void SetText (Label label, string text)
		{
			label.SetText (text ?? string.Empty);
		}

		/// <summary>Puts the texts in the list of a combo box with an entry.</summary>
		public static void Load (this ComboBox combo, string [] values)
		{
			combo.RemoveAll ();
			foreach (string value in values)
				combo.AppendText (value);
		}

		/// <summary>Puts the texts in the list of a combo box with an entry (the key and value fields name an object's members, unused for texts; the flag is the gym desk's, unused).</summary>
		public static void Load (ComboBox combo, string [] values, string keyField, string valueField, bool selectFirst)
		{
			combo.Load (values);
		}

		/// <summary>Shows the image in the button, before its label (the name is the image's, unused here).</summary>
		public static void SetChildImage (Widget button, Image image, string name)
		{
			((Button) button).SetChildImage (image);
		}

		public static void SetChildLabelText (Widget button, string text, bool markup, float xalign)
		{
			((Button) button).SetChildLabelText (text);
		}
	}

	/// <summary>The keys of the program's shortcuts.</summary>
	public static partial class KeyShortcuts
	{
		/// <summary>Opens the help of the window.</summary>
		public static readonly Gdk.Key HelpKey = Gdk.Key.F1;

		/// <summary>Opens the chooser of the field.</summary>
		public static readonly Gdk.Key ChooseKey = Gdk.Key.F2;

		public static bool Equal (Gdk.EventKey key, Gdk.Key shortcut)
		{
			return key.Key == shortcut;
		}
	}

	/// <summary>The colours the lists highlight rows with.</summary>
	public static class Colors
	{
		public static readonly Cairo.Color Red = new Cairo.Color (0.8, 0, 0);

		public static readonly Cairo.Color Black = new Cairo.Color (0, 0, 0);

		public static readonly Cairo.Color Green = new Cairo.Color (0, 0.5, 0);

		public static readonly Cairo.Color Blue = new Cairo.Color (0, 0, 0.8);
	}
}
