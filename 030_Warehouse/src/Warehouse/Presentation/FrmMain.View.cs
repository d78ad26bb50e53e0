using Warehouse.Component;

namespace Warehouse.Presentation
{
	public partial class FrmMain
	{
		/// <summary>
		/// Shows the parts of the window the current page's view profile asks for (all of them without one); the window
		/// has no toolbar, and the menu bar goes only for a page that runs full screen (the kiosk).
		/// </summary>
		internal void ApplyViewProfile (ViewProfile profile)
		{
			MainMenu.Box.Visible = profile?.ShowFullScreen != true;
			hboStatus.Visible = profile?.ShowStatusBar ?? true;
			if (profile?.ShowFullScreen == true)
				Window.Fullscreen ();
			else if (Window.IsFullscreen)
				Window.Unfullscreen ();
		}
	}
}
