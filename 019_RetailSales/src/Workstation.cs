using AccessRestrictions;
using App.ItemImages;
using Warehouse.Component;

namespace Retail.Sales
{
	/// <summary>
	/// The workstation's screen and retail profile as 019 reads them: the front office's shell state (013), under
	/// the name 019's dialogs and choosers call it.
	/// </summary>
	public static class Workstation
	{
		public static int ScreenWidth => ShellState.ScreenWidth;

		public static RetailProfile RetailProfile => ShellState.RetailProfile;

		/// <summary>The text as plain markup of that size (not bold), as the touch dialogs' button labels take it.</summary>
		public static string A (string text, PangoStyle.TextSize size)
		{
			return new PangoStyle { Text = text, Size = size };
		}
	}
}
