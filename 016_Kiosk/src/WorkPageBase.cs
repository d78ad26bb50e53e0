using System;
using Gdk;
using Gtk;
using App.ItemImages;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Component;

namespace Warehouse.Presentation
{
	/// <summary>
	/// A touch work page built around a sale and an item grid, with the fields of the touch sales page
	/// (<see cref="SalesPage"/>): the page's box, the grid of items and its rail of groups (a rail in a scroller
	/// in a row of tabs), the sale, the partners group. The subclass builds its screen in <see cref="BuildPage"/>,
	/// which <see cref="CreateModels"/> runs once its sale and grid are set. Keys of quick items and help reach
	/// it through the main window, the backdrop through <see cref="DrawBackground"/>.
	/// </summary>
	public abstract class WorkPageBase : WbpBase
	{
		protected Box mainWidget;
		protected Box itemsGroupTabs;
		protected Box itemsGroupRail;
		protected ScrolledWindow itemsGroupScroll;
		protected long partnersGroupId;
		public ItemsGridView stItems;
		protected Sale saleOperation;
		protected static string openFiscalParameter = string.Empty;

		protected WorkPageBase ()
		{
			ShellState.AppConfig = BusinessDomain.AppConfiguration;
			OuterKeyPressed += (o, args) => {
				if (OnKeyPressed (args.Event))
					args.RetVal = true;
			};
		}

		public override bool UsesTouchStyle => true;

		public virtual string HelpFile => string.Empty;

		/// <summary>Makes the page's widgets (once the sale and the items grid are set) and builds the page.</summary>
		protected void CreateModels ()
		{
			if (mainWidget != null)
				return;
			mainWidget = new Box (Gtk.Orientation.Vertical, 0) { Hexpand = true, Vexpand = true };
			itemsGroupRail = new Box (Gtk.Orientation.Vertical, 2);
			itemsGroupScroll = new ScrolledWindow { Child = itemsGroupRail, HscrollbarPolicy = PolicyType.Never, VscrollbarPolicy = PolicyType.Automatic };
			itemsGroupTabs = new Box (Gtk.Orientation.Horizontal, 0);
			itemsGroupTabs.Append (itemsGroupScroll);
			BuildPage ();
		}

		/// <summary>Builds the page's screen; the subclass adds its own after this.</summary>
		protected virtual void BuildPage ()
		{
		}

		/// <summary>Puts a group's button on the rail of groups.</summary>
		protected void AddToItemsRail (Widget widget)
		{
			itemsGroupRail.PackStart (widget, false, false, 0);
		}

		/// <summary>Reads the items again (their stock and prices changed with a saved document).</summary>
		protected void RequestDataDownload ()
		{
			stItems?.Refresh ();
		}

		/// <summary>Called once the page's sale is saved.</summary>
		protected virtual void OnSaleCommitted ()
		{
		}

		/// <summary>A key pressed while the page is current: a quick item's key adds it, the help key shows the help.</summary>
		protected virtual bool OnKeyPressed (EventKey evnt)
		{
			string key = KeyShortcuts.KeyToString (evnt.Key, evnt.State, false);
			if (BusinessDomain.QuickItems.TryGetValue (key, out string itemName) && !string.IsNullOrEmpty (itemName)) {
				Item item = Item.Cache.GetByName (itemName);
				if (item != null) {
					OnQuickAddRequested (item, EventArgs.Empty);
					return true;
				}
			}
			if (KeyShortcuts.Equal (evnt, KeyShortcuts.HelpKey)) {
				OnHelpRequested (this, EventArgs.Empty);
				return true;
			}
			return false;
		}

		protected virtual void OnQuickAddRequested (object sender, EventArgs e)
		{
		}

		protected virtual void OnPayRequested (object sender, EventArgs e)
		{
		}

		protected virtual void OnHelpRequested (object sender, EventArgs e)
		{
			FormHelper.ShowWindowHelp (HelpFile);
		}

		protected virtual void OnLogoutRequested (object sender, EventArgs e)
		{
			RequestClose ();
		}

		protected override bool OnDrawn (Cairo.Context cr)
		{
			DrawBackground (cr);
			// The children draw over the backdrop.
			return false;
		}

		/// <summary>Paints the page's backdrop.</summary>
		protected virtual void DrawBackground (Cairo.Context canvas)
		{
		}
	}
}
