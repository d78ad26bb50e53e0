namespace Warehouse.Presentation
{
	public static class SplashScreen
	{
		/// <summary>Hides the splash screen; the program shows none, so there is nothing to hide.</summary>
		public static void HideSplash ()
		{
		}
	}
}
