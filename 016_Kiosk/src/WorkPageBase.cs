using System;
using Gdk;
using Gtk;
using App.ItemImages;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Component;

namespace Warehouse.Presentation
{
	/// <summary>
	/// The kiosk's page base: 013's touch sales page (its fields: the page's box, the item grid and its rail of
	/// groups in a scroller in a row of tabs, the sale, the partners group; its session settings and keys)
	/// without the retail sale's layout. The subclass sets its sale and grid, then <see cref="CreateModels"/>
	/// makes the rail and runs <see cref="BuildPage"/>. Keys of quick items and help reach it through
	/// <see cref="OnKeyPressed"/>, the backdrop through <see cref="DrawBackground"/>.
	/// </summary>
	public abstract class WorkPageBase : SalesPage
	{
		protected WorkPageBase () : base (SaleChannel.Kiosk)
		{
		}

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

		/// <summary>Reads the items again (their stock and prices changed with a saved document).</summary>
		protected void RequestDataDownload ()
		{
			stItems?.Refresh ();
		}

		/// <summary>Called once the page's sale is saved.</summary>
		protected virtual void OnSaleCommitted ()
		{
		}

		/// <summary>The page is in the work book: the grid shows its items (the page keeps no sales list of its own).</summary>
		protected override void OnPageAddingFinish ()
		{
			ShellState.ResetCaches ();
			stItems?.Refresh ();
		}

		protected override bool HandleKeyPress (EventKey evnt)
		{
			return OnKeyPressed (evnt);
		}

		/// <summary>A key pressed on the page: a quick item's key adds it, the help key shows the help.</summary>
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
			OnHelpClick (sender, e);
		}

		protected virtual void OnLogoutRequested (object sender, EventArgs e)
		{
			RequestClose ();
		}

		protected override void PaintBackground (Cairo.Context gr)
		{
			DrawBackground (gr);
		}

		/// <summary>Paints the page's backdrop.</summary>
		protected virtual void DrawBackground (Cairo.Context canvas)
		{
			base.PaintBackground (canvas);
		}
	}
}
