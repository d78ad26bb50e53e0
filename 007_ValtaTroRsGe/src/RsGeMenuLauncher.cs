/*
 * Adds a menu entry for RS.GE waybills to the main form and registers a restriction node under the
 * same name, both placed after the transfers item. Activating the entry opens the waybills dialog.
 */
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Presentation;

namespace ValtaTro.RsGe
{
	[Extension("/Warehouse/Presentation/Menu")]
	public class RsGeMenuLauncher : IMenuLauncher
	{
		public const string RestrictionName = "mnuEditDocsRsGe";

		public void Initialize(FrmMain mainForm)
		{
			// Skips a missing form and skips when the item already exists, so calling this again
			// adds no second entry or node.
			if (mainForm == null || mainForm.MainMenu.FindMenuItem(RestrictionName, true) != null)
				return;

			string TranslatorFunc() => Translator.GetString("RS.GE waybills...");
			var mnu = PresentationDomain.OSIntegration.CreateMenuItem(RestrictionName, TranslatorFunc);
			mnu.SetImage("Export.png");
			mnu.Activated += delegate {
				using (RsGeWaybillsDialog dlg = new RsGeWaybillsDialog())
					dlg.Run();
			};

			mainForm.MainMenu.InsertAfter("mnuEditDocsTransfer", mnu);
			BusinessDomain.RestrictionTree.InsertAfter("mnuEditDocsTransfer",
			                                           new RestrictionNode(RestrictionName, TranslatorFunc));
		}
	}
}
