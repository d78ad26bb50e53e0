/*
 * Checks that a cash book type added from its chooser closes the editor that added it, so the
 * chooser takes input again. The editor is found among the top-level windows by its title. Its
 * visibility is then read through a native GTK 4 call on the handle kept for it.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Gtk;
using Warehouse.Presentation.Dialogs;
using Xunit;

namespace ValtaTro.Tests.Presentation
{
	/// <summary>The core's choosers of ChooseOperation.cs, driven as a user does.</summary>
	public class ChooseOperationTests : DatabaseTest
	{
		/// <summary>
		/// Reads the visibility of a widget given by its raw handle, which the test keeps for the
		/// editor window.
		/// </summary>
		[DllImport ("libgtk-4.so.1")]
		private static extern bool gtk_widget_get_visible (IntPtr widget);

		[Fact]
		public void ACashBookTypeAddedWithOkClosesItsEditor ()
		{
			ChooseEditCashbookType chooser = Gui.Get (() => new ChooseEditCashbookType ());
			DialogResponse? response = null;
			Gui.Start (() => response = chooser.Run ());
			Gui.WaitFor (() => DialogBase.TopWindow == chooser.DialogControl);

			Gui.Start (() => Gui.Descendants (chooser.DialogControl).OfType<Button> ().First (b => b.Name == "btnNew").Click ());
			// The editor is looked up by title among all top-level windows rather than as the
			// window on top.
			Gui.WaitFor (() => Gui.Toplevels ().Any (w => w.Title == "Cash book type"));
			IntPtr window = IntPtr.Zero;
			Gui.Run (() => {
				Dialog editor = (Dialog) Gui.Toplevels ().First (w => w.Title == "Cash book type");
				window = editor.Handle;
				Gui.Descendants (editor).OfType<Entry> ().First (e => e.Name == "txtName").Text = "Petty cash";
				editor.Respond (ResponseType.Ok);
			});
			// The new type appears in the chooser's selection once the editor's OK has saved it.
			Gui.WaitFor (() => chooser.SelectedItems.Any (t => t.Name == "Petty cash"));

			// The editor is hidden, so the chooser takes the input again.
			Assert.False (Gui.Get (() => gtk_widget_get_visible (window)));
			Gui.Run (() => chooser.DialogControl.Respond (ResponseType.Cancel));
			Gui.WaitFor (() => response != null);
			Gui.Run (chooser.Dispose);
		}
	}
}
