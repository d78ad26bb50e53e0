namespace Warehouse.Business
{
	/// <summary>The settings' names as pages compare them with a changed property's name.</summary>
	public static class Configuration
	{
		/// <summary>The palette the pages are drawn in; light with the classic theme setting.</summary>
		public static bool Theme => BusinessDomain.AppConfiguration.UseClasicIntefaceTheme;
	}
}
