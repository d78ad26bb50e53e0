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

	/// <summary>A group of main menu items (by name) under a title, shown as a tab while a page of its type is open.</summary>
	public class RibbonContextGroup
	{
		public RibbonContextGroup (System.Func<string> title, params string [] items)
		{
			Title = title;
			Items = items;
		}

		public System.Func<string> Title { get; }

		public string [] Items { get; }
	}

	/// <summary>The groups of main menu items each page type brings along.</summary>
	public static class RibbonContextualTabs
	{
		public static Dictionary<System.Type, RibbonContextGroup []> Groups { get; } = new Dictionary<System.Type, RibbonContextGroup []> ();

		public static void Register (System.Type pageType, params RibbonContextGroup [] groups)
		{
			Groups [pageType] = groups;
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
