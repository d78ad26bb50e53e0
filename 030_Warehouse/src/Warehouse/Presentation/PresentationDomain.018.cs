namespace Warehouse.Presentation
{
	public static partial class PresentationDomain
	{
		/// <summary>The login again (the restaurant's logout); false while nobody logged in.</summary>
		public static bool FastLogin ()
		{
			return MainForm?.Login () ?? false;
		}

		/// <summary>The main window's menus and pages follow the restrictions of the user now logged in.</summary>
		public static void RefreshMainFormRestrictions ()
		{
			MainForm?.RefreshRestrictions ();
		}

		public static void RefreshMainFormStatusBar ()
		{
			MainForm?.RefreshTitleAndStatusBar (true);
		}
	}
}
