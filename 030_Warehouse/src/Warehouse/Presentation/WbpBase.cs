using Warehouse.Component;
using Warehouse.Component.WorkBook;

namespace Warehouse.Presentation
{
	/// <summary>
	/// A page of the program's work book (<see cref="FrmMain.AddNewPage"/>).
	/// </summary>
	public abstract class WbpBase : WorkBookPage
	{
		/// <summary>Whether the page's grids keep their column widths and order between runs.</summary>
		protected virtual bool PersistGridsState => true;

		/// <summary>Which parts of the main window show while this page is current; null for all.</summary>
		public virtual ViewProfile ViewProfile => null;

		/// <summary>Whether the page is made for touch screens (big buttons, no menus of its own).</summary>
		public virtual bool UsesTouchStyle => false;

		/// <summary>Keys pressed in the main window while this page is current.</summary>
		public event Gtk.KeyPressEventHandler OuterKeyPressed;

		internal void OnOuterKeyPressed (Gtk.KeyPressEventArgs args)
		{
			OuterKeyPressed?.Invoke (this, args);
		}

		/// <summary>Asks the work book to close the page.</summary>
		protected void RequestClose ()
		{
			Close ();
		}

		/// <summary>Closes the page in the main window's work book; the page may refuse.</summary>
		public void Close ()
		{
			PresentationDomain.MainForm?.WorkBook.ClosePage (this, true);
		}
	}
}
