using App.ItemImages;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Licensing;
using Warehouse.Component;
using Warehouse.Presentation;

namespace Retail.Sales
{
	/// <summary>
	/// The settings, profile and screen the retail sale page reads: the program's configuration and the front
	/// office's shell state (013), under the names 019's page calls them (also as <see cref="AppConfiguration"/>).
	/// </summary>
	public static class AppContext
	{
		public static ConfigurationHolder AppConfig => BusinessDomain.AppConfiguration;

		public static RetailProfile RetailProfile => ShellState.RetailProfile;

		public static int ScreenWidth => ShellState.ScreenWidth;

		public static bool CompactScreen => ShellState.CompactScreen;

		public static int ToolbarIconSize => ShellState.ToolbarIconSize;

		/// <summary>The licence of the front office (013), as the page checks its trial limits.</summary>
		public static RetailLicense LicenseConsumer { get; } = new RetailLicense ();

		public static Partner RetailDefaultPartner => ShellState.RetailDefaultPartner;

		public static ShiftSettingsProfileDB ShiftSettingProfile => ShellState.ShiftSettingProfile ?? ShiftSettingsProfileDB.CurrentProfile (false);

		/// <summary>The text as markup of that size, colour and style (the touch pages' label style).</summary>
		public static PangoStyle FormatMarkup (string text, PangoStyle.TextSize size = PangoStyle.TextSize.Medium, string foreColor = null, bool bold = true, bool strikethrough = false, bool italics = false, bool underline = false)
		{
			return ShellState.CreatePangoStyle (text, size, foreColor, bold, strikethrough, italics, underline);
		}

		public static Image GetIcon (string name, int width, int height)
		{
			return FormHelper.LoadImage (name, width, height);
		}

		/// <summary>The colour the touch pages' labels are written in.</summary>
		public static Cairo.Color GetDominantColor ()
		{
			return ShellState.GetLabelColor ();
		}
	}

	/// <summary>The state of the front office's licence (013): a demo without a key, so the trial's limits hold.</summary>
	public class RetailLicense
	{
		public Warehouse.Business.Licensing.LicenseConsumerStatus Status => ShellState.LicenseConsumer.Status;
	}

	/// <summary>The same settings and screen as <see cref="AppContext"/>, under the other name 019's layout calls.</summary>
	public static class AppConfiguration
	{
		public static int ScreenWidth => AppContext.ScreenWidth;

		public static bool CompactScreen => AppContext.CompactScreen;

		public static int ToolbarIconSize => AppContext.ToolbarIconSize;

		public static int GroupButtonHeight => ShellState.GroupButtonHeight;

		public static RetailProfile RetailProfile => AppContext.RetailProfile;

		public static Partner RetailDefaultPartner => AppContext.RetailDefaultPartner;

		public static Image LoadIcon (string name, int width, int height)
		{
			return FormHelper.LoadImage (name, width, height);
		}

		/// <summary>The colour the touch pages' labels are written in.</summary>
		public static Cairo.Color ToHexColor ()
		{
			return ShellState.GetLabelColor ();
		}

		/// <summary>The text as markup of that size in the labels' colour (or the colour given).</summary>
		public static string ToHexColor (string text, PangoStyle.TextSize size, string foreColor)
		{
			return AppContext.FormatMarkup (text, size, foreColor);
		}

		/// <summary>The button answers the shortcut kept for its name.</summary>
		public static void SetMenuAccelerator (Widget button, AccelGroup accelGroup, string name)
		{
			if (!string.IsNullOrEmpty (name))
				ShellState.SetShortcutTooltip (button, accelGroup, name);
		}
	}
}
