/*
 * Adds two entries to the host's main menu when the main form initializes, creating each only if
 * no menu item with its key exists yet, and registers matching nodes in the restriction tree. The
 * first entry runs the addon service item, then refreshes the form's title and status bar and
 * saves the configuration. The second entry opens the device list.
 */
using System;
using App.Text;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Presentation;
using Warehouse.Presentation.OS;
using ValtaTro.Addins;

namespace BiometricDevices.Views
{
	[Extension(Path = "/Warehouse/Presentation/Menu")]
	public class MainMenuLauncher : IMenuLauncher
	{
		public void Initialize(FrmMain mainForm)
		{
			if (mainForm == null)
				return;
			var serviceItem = mainForm.MainMenu.FindMenuItem(StringTable.CachedText264(), true);
			if (serviceItem == null)
			{
				serviceItem = PresentationDomain.OSIntegration.CreateMenuItem(StringTable.CachedText264(), GetMenuCaption, Array.Empty<MenuItemBase>());
				serviceItem.SetImage(StringTable.CachedText265());
				serviceItem.Activated += (s, e) => RunAndSave(mainForm);
				// Εισάγουμε το item στο κεντρικό μενού
				mainForm.MainMenu.InsertAfter(StringTable.CachedText266(), serviceItem);
				BusinessDomain.RestrictionTree.InsertAfter(StringTable.CachedText266(),
					new RestrictionNode(StringTable.CachedText264(), GetMenuCaption));
			}

			var queueItem = mainForm.MainMenu.FindMenuItem(StringTable.CachedText267(), true);
			if (queueItem == null)
			{
				queueItem = PresentationDomain.OSIntegration.CreateMenuItem(StringTable.CachedText267(), GetSecondaryMenuCaption, Array.Empty<MenuItemBase>());
				queueItem.SetImage(StringTable.CachedText265());
				queueItem.Activated += (s, e) => BiometricDialogs.ShowDeviceList();
				// The first entry is placed before this line in both cases, so this entry's
				// position is after it.
				mainForm.MainMenu.InsertAfter(StringTable.CachedText264(), queueItem);
				// This check skips adding a second node when the menu item was missing but its
				// restriction node already exists.
				if (BusinessDomain.RestrictionTree.FindNode(StringTable.CachedText267()) == null)
					BusinessDomain.RestrictionTree.InsertAfter(StringTable.CachedText264(),
						new RestrictionNode(StringTable.CachedText267(), GetSecondaryMenuCaption));
			}
		}
		public static void RunAndSave(FrmMain mainForm)
		{
			// The refresh and the save happen only after Run returns.
			new AddonServiceMenuItem().Run();
			mainForm.RefreshTitleAndStatusBar(true);
			BusinessDomain.AppConfiguration.Save();
		}

		/// <summary>
		/// These captions are passed as delegates, so translation happens whenever a caption is
		/// requested.
		/// </summary>
		internal static string GetMenuCaption()
		{
			return Translator.GetString(StringTable.CachedText268());
		}

		internal static string GetSecondaryMenuCaption()
		{
			return Translator.GetString(StringTable.CachedText269());
		}
	}
}
