namespace Warehouse.Component
{
	/// <summary>Fonts named the way Pango names them, e.g. "Sans Bold 12" or "bold 20".</summary>
	public static class ExtraFonts
	{
		public static Pango.FontDescription FromString (string description)
		{
			return Pango.FontDescription.FromString (description);
		}
	}
}
