using Warehouse.Business;

namespace Warehouse.Component
{
	/// <summary>The look of the program: the palette its pages are drawn in.</summary>
	public static partial class AppStyle
	{
		private static readonly AppPalette light = new AppPalette (false);
		private static readonly AppPalette dark = new AppPalette (true);

		/// <summary>The light palette with the classic theme setting, else the dark one.</summary>
		public static AppPalette Palette {
			get { return BusinessDomain.AppConfiguration?.UseClasicIntefaceTheme == true ? light : dark; }
		}
	}

	public partial class AppPalette
	{
		public AppPalette (bool isDark)
		{
			IsDark = isDark;
		}

		public bool IsDark { get; }
	}
}
