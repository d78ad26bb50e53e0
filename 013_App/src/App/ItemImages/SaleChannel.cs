/*
 * Lists three sale channels, whose declaration order gives underlying values 0, 1 and 2.
 */
namespace App.ItemImages
{
	public enum SaleChannel
	{
		Retail,
		Restaurant,
		Kiosk
	}
}
