using System.Collections.Generic;

namespace Warehouse.Presentation
{
	/// <summary>The key tips of the main menu's items, by item name, and whether each is shown.</summary>
	public static class RibbonLayout
	{
		public static Dictionary<string, (string hint, bool isEnabled)> Hints { get; } = new Dictionary<string, (string, bool)> ();

		public static void SetHint (string item, string hint, bool isEnabled)
		{
			Hints [item] = (hint, isEnabled);
		}
	}

	/// <summary>The names of the main menu's items that the parts place their items beside.</summary>
	public static class LateralMenu
	{
		public const string MenuKiosk = "mnuKiosk";
		public const string MenuRetail = "mnuRetail";
		public const string MenuSalesTouch = "mnuSalesTouch";
	}
}
