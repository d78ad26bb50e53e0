namespace Warehouse.Business
{
	/// <summary>The settings' names as pages compare them with a changed property's name; what this terminal works with.</summary>
	public static class Configuration
	{
		/// <summary>The palette the pages are drawn in; light with the classic theme setting.</summary>
		public static bool Theme => BusinessDomain.AppConfiguration.UseClasicIntefaceTheme;

		/// <summary>
		/// The id of the location (warehouse) the terminal works at by default, as text (the gateways key
		/// their settings by it): the location the first start makes.
		/// </summary>
		public static string CurrentDefaultWarehouseId => "1";
	}
}
