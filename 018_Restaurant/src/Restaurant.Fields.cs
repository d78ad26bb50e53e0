namespace Restaurant
{
	public partial class LocationPicker
	{
		/// <summary>The columns of a table as the location reads them, from the tables' list aliased L.</summary>
		private static string GetLocationFields ()
		{
			return "L.ID, L.Code, L.Name, L.Name2, L.GroupID, L.PriceGroup, L.Type, L.CurrencyID";
		}
	}
}
