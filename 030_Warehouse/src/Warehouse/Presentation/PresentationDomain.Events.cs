namespace Warehouse.Presentation
{
	public static partial class PresentationDomain
	{
		/// <summary>Handles the events waiting, so a task on the GUI thread shows its progress.</summary>
		public static void ProcessUIEvents ()
		{
			GLib.MainContext.IterateAll ();
		}
	}
}
