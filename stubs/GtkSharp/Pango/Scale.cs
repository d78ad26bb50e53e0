// Stand-in for the binding's Pango.Scale (see GtkSharp.csproj): PANGO_SCALE.
namespace Pango {

	public static class Scale {

		/// <summary>
		/// Pango units per device unit.
		/// </summary>
		public const int PangoScale = 1024;
	}
}
