namespace Warehouse.Presentation
{
	public partial class FrmMain
	{
		/// <summary>Shows the message in the status bar (a price rule applied, a report sent...).</summary>
		public void ShowNotification (string message)
		{
			lblStatus.SetText (message ?? string.Empty);
		}
	}
}
