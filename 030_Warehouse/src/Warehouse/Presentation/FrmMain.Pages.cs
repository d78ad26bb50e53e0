namespace Warehouse.Presentation
{
	public partial class FrmMain
	{
		/// <summary>Closes the pages of the work book (asking on each when ask); false when one stays open.</summary>
		public bool CloseAllPages (bool ask)
		{
			return WorkBook.CloseAllPages (ask);
		}
	}
}
