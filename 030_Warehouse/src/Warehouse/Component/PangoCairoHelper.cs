namespace Warehouse.Component
{
	/// <summary>Pango text on a Cairo context.</summary>
	public static class PangoCairoHelper
	{
		/// <summary>A layout for drawing text on <paramref name="cr"/>; the caller disposes it.</summary>
		public static Pango.Layout CreateLayout (Cairo.Context cr)
		{
			return Pango.CairoHelper.CreateLayout (cr);
		}
	}
}
