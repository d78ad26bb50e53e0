/*
 * Add-in extension point: implementations check an origin and a destination restaurant order,
 * given a split flag, and return a boolean.
 */
namespace App.ItemImages
{
	[ValtaTro.Addins.TypeExtensionPoint ("/Warehouse/SplitOrder/Validator")]
	public interface ISplitOrderValidator
	{
		bool ValidateSplit (Warehouse.Business.Operations.RestaurantOrder origin, Warehouse.Business.Operations.RestaurantOrder destination, bool split);
	}
}
