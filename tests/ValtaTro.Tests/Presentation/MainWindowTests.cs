/*
 * Exercises the workbook and the menu collection on the GUI thread. Two small pages serve the
 * workbook tests: one refuses to close and records whether its close ran, the other has no
 * behaviour of its own. The tests check that a forced close overrides a refusal and that showing a
 * page keeps its hidden widgets hidden. They also check that a window stops growing at the screen
 * size for an oversized page, and where menu items land relative to an anchor.
 */
using System.Linq;
using Warehouse.Component;
using Warehouse.Component.WorkBook;
using Warehouse.Presentation;
using Warehouse.Presentation.OS;
using Xunit;

namespace ValtaTro.Tests.Presentation
{
	/// <summary>A page with unsaved work, whose user answers Cancel when asked to close it.</summary>
	public class UnsavedPage : WbpBase
	{
		/// <summary>
		/// Set only by OnPageClose, so it shows whether the workbook really closed the page.
		/// </summary>
		public bool Closed;

		public override string PageTitle => "Unsaved";

		protected override void OnPageCloseRequested (object sender, WorkBookPageCloseArgs args)
		{
			// Refuses every close request the workbook raises for this page.
			args.Canceled = true;
		}

		protected override void OnPageClose ()
		{
			Closed = true;
		}
	}

	public class SavedPage : WbpBase
	{
		public override string PageTitle => "Saved";
	}

	public class MainWindowTests
	{
		[Fact]
		public void APageThatRefusesStaysOpenUnlessTheCloseIsForced ()
		{
			Gui.Run (() => {
				WorkBook book = new WorkBook ();
				UnsavedPage unsaved = new UnsavedPage ();
				book.AddPage (unsaved, true);
				book.AddPage (new SavedPage (), true);

				// Asked to close all pages, the workbook closes the saved page while the unsaved
				// one refuses and stays current, so the call returns false.
				Assert.False (book.CloseAllPages (true));
				Assert.Equal (1, book.PagesCount);
				Assert.Same (unsaved, book.CurrentPage);
				Assert.False (unsaved.Closed);

				// With false the refusal no longer keeps the page: the last page closes,
				// OnPageClose runs and the call returns true.
				Assert.True (book.CloseAllPages (false));
				Assert.Equal (0, book.PagesCount);
				Assert.True (unsaved.Closed);
			});
		}

		[Fact]
		public void AWidgetAPageHidesStaysHiddenWhenTheWorkBookShowsThePage ()
		{
			Gui.Run (() => {
				SavedPage page = new SavedPage ();
				// The label starts hidden; adding the page to a workbook shows the page but must
				// leave the label hidden.
				Gtk.Label panel = new Gtk.Label { Visible = false };
				page.Add (panel);
				new WorkBook ().AddPage (page, true);

				Assert.True (page.Visible);
				Assert.False (panel.Visible);
			});
		}

		[Fact]
		public void APageLargerThanTheScreenScrollsInAWindowThatStaysOnTheScreen ()
		{
			Gtk.Window window = null;
			Gui.Run (() => {
				SavedPage page = new SavedPage ();
				Gtk.Label panel = new Gtk.Label ();
				// The page asks for 300 pixels more than the screen in each direction, so it wants
				// more room than the screen has.
				panel.SetSizeRequest (ScreenInfo.Width + 300, ScreenInfo.Height + 300);
				page.Add (panel);
				WorkBook book = new WorkBook ();
				window = new Gtk.Window { Child = book, DefaultWidth = 400, DefaultHeight = 300 };
				window.Present ();
				book.AddPage (page, true);
			});
			try {
				// The page area grows as far as the screen and no further.
				Gui.WaitFor (() => window.Width >= ScreenInfo.Width - 10);
				// After the window first nears the screen width, a pause lets any further growth
				// happen before its size is checked.
				System.Threading.Thread.Sleep (600);
				Gui.Run (() => {
					// The window ends at exactly the screen's size, and the rest of the page is
					// reached by scrolling.
					Assert.Equal (ScreenInfo.Width, window.Width);
					Assert.Equal (ScreenInfo.Height, window.Height);
				});
			} finally {
				Gui.Run (window.Destroy);
			}
		}

		[Fact]
		public void MenuItemsGoBesideAnchorsInSubMenusOrAtTheEnd ()
		{
			Gui.Run (() => {
				OSIntegration os = PresentationDomain.OSIntegration;
				MenuItemCollection menu = new MenuItemCollection (new Gtk.Box (Gtk.Orientation.Horizontal, 0));
				menu.Add (os.CreateMenuItem ("mnuHelp", null, os.CreateMenuItem ("mnuHelpDocumentation", null)));

				// An anchor inside a submenu puts the new item in that submenu, after or before
				// the anchor.
				menu.InsertAfter ("mnuHelpDocumentation", os.CreateMenuItem ("mnuFeedback", null), false);
				menu.InsertBefore ("mnuHelpDocumentation", os.CreateMenuItem ("mnuHelpIndex", null));
				// An anchor that is not found puts the item at the end of the top level.
				menu.InsertAfter ("mnuMissing", os.CreateMenuItem ("License", null));

				Assert.Equal (new [] { "mnuHelp", "License" }, menu.Select (i => i.Name));
				Assert.Equal (new [] { "mnuHelpIndex", "mnuHelpDocumentation", "mnuFeedback" }, menu.FindMenuItem ("mnuHelp").SubItems.Select (i => i.Name));
				// With false the search stays on the top level, so the item in the Help submenu is
				// not found.
				Assert.Null (menu.FindMenuItem ("mnuFeedback", false));
				// The box holds the top-level items in the same order as the collection.
				Assert.Equal (new [] { "mnuHelp", "License" }, menu.Box.Children.Select (w => w.Name));
			});
		}
	}
}
