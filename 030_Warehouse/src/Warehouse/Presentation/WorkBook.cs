using System;
using System.Collections.Generic;
using Gtk;

// The work book's classes are in the namespace its callers name.
namespace Warehouse.Component.WorkBook
{
	public class WorkBookPageCloseArgs : EventArgs
	{
		/// <summary>Set by the page to stay open.</summary>
		public bool Canceled { get; set; }
	}

	/// <summary>
	/// A page of the work book; the one widget added to it fills it.
	/// </summary>
	public abstract class WorkBookPage : Box
	{
		protected WorkBookPage () : base (Orientation.Vertical, 0)
		{
		}

		/// <summary>The title on the page's tab.</summary>
		public abstract string PageTitle { get; }

		/// <summary>The tooltip of the page's tab.</summary>
		protected virtual string PageDescription => string.Empty;

		public override void Add (Widget widget)
		{
			PackStart (widget, true, true, 0);
		}

		/// <summary>Called before the page joins the work book.</summary>
		public virtual void OnPageAdding ()
		{
		}

		/// <summary>Called when the page becomes the current one.</summary>
		public virtual void OnPageShown ()
		{
		}

		/// <summary>The user or the program asks to close the page; it may refuse.</summary>
		protected virtual void OnPageCloseRequested (object sender, WorkBookPageCloseArgs args)
		{
		}

		/// <summary>Called as the page leaves the work book.</summary>
		protected virtual void OnPageClose ()
		{
		}

		internal string Description => PageDescription;

		/// <summary>Closes the page unless, asked first, it refuses.</summary>
		internal bool Close (bool ask)
		{
			WorkBookPageCloseArgs args = new WorkBookPageCloseArgs ();
			if (ask)
				OnPageCloseRequested (this, args);
			if (args.Canceled)
				return false;
			OnPageClose ();
			return true;
		}
	}

	/// <summary>
	/// The pages open in the main window, as the tabs of a notebook (<see cref="Child"/>), each
	/// with a close button.
	/// </summary>
	public class WorkBook : Frame
	{
		private readonly Notebook notebook = new Notebook { Scrollable = true };
		private readonly List<WorkBookPage> pages = new List<WorkBookPage> ();
		private readonly Dictionary<WorkBookPage, ScrolledWindow> areas = new Dictionary<WorkBookPage, ScrolledWindow> ();

		public WorkBook ()
		{
			Child = notebook;
			// While a page is taken out the notebook still counts it and has no current page of the list.
			notebook.AddNotification ("page", (o, args) => {
				if (notebook.NPages != pages.Count)
					return;
				notebook.ShowTabs = (CurrentPage as Warehouse.Presentation.WbpBase)?.ViewProfile?.ShowTabs ?? true;
				Warehouse.Presentation.PresentationDomain.MainForm?.ApplyViewProfile ((CurrentPage as Warehouse.Presentation.WbpBase)?.ViewProfile);
				CurrentPage?.OnPageShown ();
			});
		}

		public int PagesCount => pages.Count;

		public WorkBookPage CurrentPage
		{
			get => notebook.CurrentPage < 0 ? null : pages [notebook.CurrentPage];
			set => notebook.CurrentPage = pages.IndexOf (value);
		}

		public WorkBookPage GetPageAt (int index)
		{
			return pages [index];
		}

		public void AddPage (WorkBookPage page, bool select)
		{
			page.OnPageAdding ();
			Box tab = new Box (Orientation.Horizontal, 4) { TooltipText = page.Description };
			tab.Append (new Label (page.PageTitle));
			Button close = new Button { Label = "×", HasFrame = false };
			close.Clicked += (o, e) => ClosePage (page, true);
			tab.Append (close);
			pages.Add (page);
			page.Show ();
			areas [page] = PageArea (page);
			notebook.AppendPage (areas [page], tab);
			if (select)
				CurrentPage = page;
		}

		/// <summary>
		/// The page's place in the notebook: the page scrolls in it, and it asks for the page's least size only
		/// up to the screen's, less what the window shows around it (menus, tabs, status bar), so a page larger
		/// than the screen scrolls instead of making the window larger than the screen.
		/// </summary>
		private ScrolledWindow PageArea (WorkBookPage page)
		{
			ScrolledWindow area = new ScrolledWindow { Child = page, Hexpand = true, Vexpand = true };
			// Looked at again while the page is open, as the page's parts and the window's change.
			GLib.Timeout.Add (250, () => {
				if (area.Root is Widget window && area.Width > 0) {
					page.Measure (Orientation.Horizontal, -1, out int width, out _);
					page.Measure (Orientation.Vertical, -1, out int height, out _);
					if (ScreenInfo.Width > 0) {
						width = Math.Min (width, ScreenInfo.Width - (window.Width - area.Width));
						height = Math.Min (height, ScreenInfo.Height - (window.Height - area.Height));
					}
					if (area.MinContentWidth != width)
						area.MinContentWidth = width;
					if (area.MinContentHeight != height)
						area.MinContentHeight = height;
				}
				return pages.Contains (page);
			});
			return area;
		}

		/// <summary>Closes the page unless, asked first, it refuses.</summary>
		public bool ClosePage (WorkBookPage page, bool ask)
		{
			if (!page.Close (ask))
				return false;
			pages.Remove (page);
			notebook.Remove (areas [page]);
			areas.Remove (page);
			// The notebook tells no change of page when its last goes: the window shows all of itself again.
			if (pages.Count == 0)
				Warehouse.Presentation.PresentationDomain.MainForm?.ApplyViewProfile (null);
			return true;
		}

		/// <summary>Closes every page; false, with the rest left open, when one refuses.</summary>
		public bool CloseAllPages (bool ask)
		{
			while (pages.Count > 0)
				if (!ClosePage (pages [pages.Count - 1], ask))
					return false;
			return true;
		}
	}
}
