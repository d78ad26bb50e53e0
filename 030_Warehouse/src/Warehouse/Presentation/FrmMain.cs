using Gtk;

namespace Warehouse.Presentation
{
	/// <summary>
	/// The main window.
	/// </summary>
	public class FrmMain
	{
		public Window Window { get; private set; }
	}
}
