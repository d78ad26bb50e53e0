namespace Warehouse.Presentation
{
	public static partial class PresentationDomain
	{
		/// <summary>
		/// Whether purchase prices are hidden from the user, said to them; the core hides them from
		/// no one, so false.
		/// </summary>
		public static bool CheckPurchasePricesDisabled ()
		{
			return false;
		}
	}
}
