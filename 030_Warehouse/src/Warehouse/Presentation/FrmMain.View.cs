using Warehouse.Component;

namespace Warehouse.Presentation
{
	public partial class FrmMain
	{
		/// <summary>Shows the parts of the window the current page's view profile asks for (all of them without one).</summary>
		internal void ApplyViewProfile (ViewProfile profile)
		{
			MainMenu.Box.Visible = profile?.ShowToolbar ?? true;
			hboStatus.Visible = profile?.ShowStatusBar ?? true;
			if (profile?.ShowFullScreen == true)
				Window.Fullscreen ();
			else if (Window.IsFullscreen)
				Window.Unfullscreen ();
		}
	}
}
