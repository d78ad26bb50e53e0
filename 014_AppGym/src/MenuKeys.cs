using Warehouse.Presentation;

namespace App.Gym
{
	/// <summary>The sales menus the gym's menu item and restriction node go after: the core's lateral menu keys.</summary>
	internal static class MenuKeys
	{
		public const string MenuKiosk = LateralMenu.MenuKiosk;
		public const string MenuRetail = LateralMenu.MenuRetail;
		public const string MenuSalesTouch = LateralMenu.MenuSalesTouch;
	}
}
