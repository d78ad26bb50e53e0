/*
 * Hooks a kitchen display entry into the main menu and the restriction tree, and opens the display
 * page when the entry is activated. Initialize builds the menu item and two restriction nodes only
 * when the item is not already found. Activation focuses an existing KitchenDisplayPage tab if
 * there is one. Otherwise it creates a page and shows it either as a workbook tab or fullscreen in
 * an OrderAssistantWindow on the monitor that the page's settings name.
 */
using System;
using ValtaTro.Addins;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Component;
using Warehouse.Presentation;
using Warehouse.Presentation.OS;
using Localization;

namespace App.KitchenDisplay
{
	[Extension("/Warehouse/Presentation/Menu")]
	public class OrderAssistantMenuLauncher : IMenuLauncher
	{
		public void Initialize(FrmMain form)
		{
			if (form != null)
			{
				MenuItemBase mb = form.MainMenu.FindMenuItem(StringDecoder.GetString194(), true);
				// Searching recursively first means a repeated Initialize adds no second menu item
				// and no duplicate restriction nodes.
				if (mb == null)
				{
					string icon = StringDecoder.GetString195();

					mb = PresentationDomain.OSIntegration.CreateMenuItem(StringDecoder.GetString194(), GetMenuTitle, new MenuItemBase[] {});
					mb.SetImage(icon);
					mb.Activated += new EventHandler(OnMenuItemActivated);
					form.MainMenu.InsertAfter(StringDecoder.GetString196(), mb, false);

					// Both nodes reuse the menu item's key: the first is placed after the key the
					// item was inserted after, and the second is placed after the first.
					BusinessDomain.RestrictionTree.InsertAfter(StringDecoder.GetString196(), new RestrictionNode(StringDecoder.GetString194(), GetMenuTitle));
					BusinessDomain.RestrictionTree.InsertAfter(StringDecoder.GetString194(), new RestrictionNode(StringDecoder.GetString197(), GetRestrictionLabel));
				}
			}
		}

		protected void OnMenuItemActivated(object sender, EventArgs args)
		{
			var notebook = (Notebook)PresentationDomain.MainForm.WorkBook.Child;

			for (int i = 0; i < notebook.NPages; i++)
			{
				var view = notebook.GetNthPage(i) as KitchenDisplayPage;
				if (view != null)
				{
					PresentationDomain.MainForm.WorkBook.CurrentPage = view;
					return;
				}
			}

			var page = new KitchenDisplayPage();

			int setMon = page.Settings.Monitor;
			// A negative Monitor skips the lookup. Either that or a null result from ScreenInfo
			// sends the page to a workbook tab, so Monitor = -1 always opens a tab.
			Gdk.Monitor monitor = setMon >= 0 ? ScreenInfo.GetMonitor(setMon) : null;

			if (monitor == null)
				PresentationDomain.MainForm.AddNewPage(page);
			else
			{
				var v = new OrderAssistantWindow();

				v.Add(page);

				v.FullscreenOnMonitor(monitor);

				v.Present();
			}
		}

		internal static string GetMenuTitle()
		{
			return Translator.GetString(StringDecoder.GetString193());
		}

		internal static string GetRestrictionLabel()
		{
			return Translator.GetString(StringDecoder.GetString198());
		}
	}
}
