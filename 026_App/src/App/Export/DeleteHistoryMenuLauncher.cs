/*
 * Adds a menu command to the main form, together with a matching restriction node; activating the
 * item calls StartForm with the main form. Initialize does nothing when there is no form or an
 * item with the same name already exists, so repeated calls add the item only once. Both the menu
 * item and the node are placed after "menuExit".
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
	public partial class DeleteHistoryMenuLauncher: IMenuLauncher
	{
		public void Initialize(FrmMain mainForm)
		{
			string frmImageFile = StringTable.GetString5();
			MenuItemBase mi1;

			if (mainForm == null)
				return;

			mi1 = mainForm.MainMenu.FindMenuItem(StringTable.GetString429(), true);

			if (mi1 != null)
				return;

			mi1 = PresentationDomain.OSIntegration.CreateMenuItem(StringTable.GetString429(), GetMenuTitle);
			mi1.SetImage(frmImageFile);
			mi1.Activated += delegate(Object sender, EventArgs e) { StartForm(mainForm);};
			mainForm.MainMenu.InsertAfter("menuExit", mi1, false);

			// restrictions
			//
			RestrictionNode cmd1 = new RestrictionNode(StringTable.GetString429(), GetMenuTitle);
			// The node is first restricted by default for UserAccessLevel.Warrior and then
			// explicitly set to Allow for that same level.
			cmd1.RestrictByDefaultFor(UserAccessLevel.Warrior);
			cmd1.SetRestriction(UserAccessLevel.Warrior, StringTable.GetString429(), UserRestrictionState.Allow);
			BusinessDomain.RestrictionTree.InsertAfter("menuExit", cmd1);
		}

		internal static string GetMenuTitle()
		{
			return Translator.GetString("Delete history");
		}
	}
}
