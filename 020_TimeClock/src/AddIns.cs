/*
 * Hooks the employee time clock into the host application. It adds a work book startup page and a
 * menu launcher. The launcher puts a "TimeClock" restriction node and a main menu item after the
 * first known anchor it finds, falling back to "Help". Activating the item shows an open
 * TimeClockPage or opens a new one.
 */
using System;
using System.Linq;
using App.Resources;
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Hr;
using Warehouse.Component;
using Warehouse.Presentation;
using Warehouse.Presentation.OS;

namespace TimeClock;

[Extension("/Warehouse/Presentation/WorkBook")]
public class PunchStartupPage : StartupPage
{
	public PunchStartupPage() : base(Translator.GetString("Employee time clock"), typeof(TimeClockPage))
	{
	}
}

[Extension("/Warehouse/Presentation/Menu")]
public class PunchMenuLauncher : IMenuLauncher
{
	public void Initialize(FrmMain form)
	{
		if(form is null)
			return;

		RibbonLayout.SetHint("TimeClock", "b", isEnabled: true);

		// Anchors are tried in order. For example, with no "Staff" node but a "Tools" node, the
		// time clock goes after "Tools".
		static string insertAfter() =>
			new[] { "Staff", "Tools", LateralMenu.MenuKiosk, LateralMenu.MenuRetail, LateralMenu.MenuSalesTouch }
				.FirstOrDefault(id => BusinessDomain.RestrictionTree.FindNode(id) != null)
				?? "Help";

		static string insertAfterOnMenu(FrmMain form) =>
			new[] { "Staff", "Tools", LateralMenu.MenuKiosk, LateralMenu.MenuRetail }
				.FirstOrDefault(id => form.MainMenu.FindMenuItem(id, true) != null)
				?? "Help";

		// Both this check and the menu lookup below skip existing entries, so a repeated
		// Initialize adds no duplicates.
		if(BusinessDomain.RestrictionTree.FindNode("TimeClock") == null)
			BusinessDomain.RestrictionTree.InsertAfter(insertAfter(), new RestrictionNode("TimeClock",
				() => Translator.GetString("Employee time clock"), new RestrictionNode("Warehouse",
				() => Translator.GetString("System")).RestrictByDefaultFor(UserAccessLevel.Default)));

		if(form.MainMenu.FindMenuItem("TimeClock", true) != null)
			return;

		MenuItemBase item = PresentationDomain.OSIntegration.CreateMenuItem("TimeClock", () => Translator.GetString("Employee time clock"));
		item.SetImage(StringResources.GetString35());
		item.Activated += OpenStartPage;
		form.MainMenu.InsertAfter(insertAfterOnMenu(form), item, false);
	}

	public void OpenStartPage(object sender, EventArgs e)
	{
		for(int i = 0; i < PresentationDomain.MainForm.WorkBook.PagesCount; i++)
		{
			Warehouse.Component.WorkBook.WorkBookPage page = PresentationDomain.MainForm.WorkBook.GetPageAt(i);

			// The type must match exactly, and the first matching page wins.
			if(page.GetType() != typeof(TimeClockPage))
				continue;

			PresentationDomain.MainForm.WorkBook.CurrentPage = page;
			return;
		}

		PresentationDomain.MainForm.AddNewPage(new TimeClockPage());
	}
}
