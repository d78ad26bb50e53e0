namespace Warehouse.Business
{
	/// <summary>What this terminal works with.</summary>
	public static class Configuration
	{
		/// <summary>
		/// The id of the location (warehouse) the terminal works at by default, as text (the gateways key
		/// their settings by it): the location the first start makes.
		/// </summary>
		public static string CurrentDefaultWarehouseId => "1";
	}
}
