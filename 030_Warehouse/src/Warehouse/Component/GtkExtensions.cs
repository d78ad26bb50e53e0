using Gtk;

namespace Warehouse.Component
{
	/// <summary>Small helpers over the GTK widgets.</summary>
	public static class GtkExtensions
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
	}
}
