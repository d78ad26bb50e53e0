namespace Warehouse.Component
{
	/// <summary>Fonts named the way Pango names them, e.g. "Sans Bold 12" or "bold 20".</summary>
	public static class ExtraFonts
	{
		/// <summary>The font families of the program's text, for a CSS font-family value.</summary>
		public const string CssFallback = "Cantarell, \"DejaVu Sans\", sans-serif";

		public static Pango.FontDescription FromString (string description)
		{
			return Pango.FontDescription.FromString (description);
		}
	}
}
