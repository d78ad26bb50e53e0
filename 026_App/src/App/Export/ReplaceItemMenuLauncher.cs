/*
 * Registers a menu command for deleting and replacing an item, plus a matching restriction node,
 * in the same pattern as the history launcher. Initialize stops on a null form or when an item
 * with the same name already exists, and activating the item calls StartForm with the main form.
 */
using System;
using App.Text;
using Warehouse.Presentation.OS;
using Warehouse.Presentation;
using Warehouse.Business;
using Warehouse.Business.Entities;
using ValtaTro.Addins;

namespace App.Export
{
	[Extension("/Warehouse/Presentation/Menu")]
	public partial class ReplaceItemMenuLauncher: IMenuLauncher
	{
		public void Initialize(FrmMain mainForm)
		{
			string frmImageFile = StringTable.GetString5();
			MenuItemBase mi1;

			if (mainForm == null)
				return;

			mi1 = mainForm.MainMenu.FindMenuItem(StringTable.GetString445(), true);

			if (mi1 != null)
				return;

			mi1 = PresentationDomain.OSIntegration.CreateMenuItem(StringTable.GetString445(), GetMenuTitle);
			mi1.SetImage(frmImageFile);
			mi1.Activated += delegate(Object sender, EventArgs e) { StartForm(mainForm);};
			// The menu item and its restriction node are placed after the entry named by
			// StringTable.GetString429(), which is the name DeleteHistoryMenuLauncher gives its
			// own item and node.
			mainForm.MainMenu.InsertAfter(StringTable.GetString429(), mi1, false);

			// restrictions
			//
			RestrictionNode cmd1 = new RestrictionNode(StringTable.GetString445(), GetMenuTitle);
			cmd1.RestrictByDefaultFor(UserAccessLevel.Warrior);
			cmd1.SetRestriction(UserAccessLevel.Warrior, StringTable.GetString445(), UserRestrictionState.Allow);
			BusinessDomain.RestrictionTree.InsertAfter(StringTable.GetString429(), cmd1);
		}

		internal static string GetMenuTitle()
		{
			return Translator.GetString("Delete and replace item...");
		}
	}
}
