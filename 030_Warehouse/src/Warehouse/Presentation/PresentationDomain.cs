namespace Warehouse.Presentation
{
	/// <summary>
	/// The program's user interface: it starts GTK, logs the user in and runs the main window.
	/// </summary>
	public static class PresentationDomain
	{
		/// <summary>
		/// The factor of the program's sizes in pixels. GTK 4 sizes are logical pixels that it scales
		/// by the monitor's scale factor itself, so the factor stays 1.
		/// </summary>
		public static double ScreenRetinaScale => 1;

		public static FrmMain MainForm { get; private set; }
	}
}
