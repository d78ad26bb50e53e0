namespace Gtk
{
	/// <summary>GTK 3's stock ids as 019's dialogs name their icons (kept to this part: other parts have a Stock of their own).</summary>
	internal static class Stock
	{
		public const string Yes = "gtk-yes";
	}
}
