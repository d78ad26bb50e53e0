using App.ItemImages;
using Warehouse.Business;
using Warehouse.Business.Entities;

namespace Kiosk
{
	/// <summary>The shift settings and icons as the kiosk reaches them: 013's shell state under the name 016 calls.</summary>
	public static class ShiftContext
	{
		public static ShiftSettingsProfileDB ShiftSettingProfile {
			get => ShellState.ShiftSettingProfile;
			set => ShellState.ShiftSettingProfile = value;
		}

		public static ShiftSettingsGlobalDB ShiftSettingsGlobal {
			get => ShellState.ShiftSettingsGlobal;
			set => ShellState.ShiftSettingsGlobal = value;
		}

		/// <summary>The program's image of that name at that size.</summary>
		public static Gtk.Image CreateResizableIcon (string name, int width, int height)
		{
			return ShellState.LoadImage (name, width, height);
		}
	}
}
