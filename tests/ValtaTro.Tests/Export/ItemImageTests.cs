/*
 * Drives the item editor through its GUI on a saved item: it opens the colour chooser, accepts it,
 * rotates the picture, marks the item non-inventory and confirms. It then reads back the stored
 * images and the item's type. Steps that open a modal window are begun with Gui.Start, because
 * they return only when that window closes. Each such step is followed by Gui.WaitFor on
 * DialogBase.TopWindow, so the next control is looked up only once the expected window is on top.
 */
extern alias app026;
using System.Linq;
using Gtk;
using ValtaTro.Tests.Presentation;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Presentation.Dialogs;
using Xunit;

namespace ValtaTro.Tests.Export
{
	/// <summary>026's image page of the item editor.</summary>
	public class ItemImageTests : DatabaseTest
	{
		/// <summary>
		/// Searches every descendant of root for the first widget of type T whose Name matches.
		/// First throws when nothing matches, so a renamed widget fails the test here rather than
		/// at a later null.
		/// </summary>
		private static T Find<T> (Widget root, string name) where T : Widget
		{
			return Gui.Descendants (root).OfType<T> ().First (w => w.Name == name);
		}

		[Fact]
		public void AColourPictureRotatedOnTheImagePageIsSavedWithItsThumbnailAndTheItemsFlags ()
		{
			Item cake = new Item { Name = "Cake", PriceOut = 3 }.CommitChanges ();
			EditNewItem editor = Gui.Get (() => new EditNewItem (cake));
			ResponseType? result = null;
			// Run blocks until the editor closes, so it is started without waiting and its answer
			// lands in result, which stays null until then.
			Gui.Start (() => result = editor.Run ());
			Gui.WaitFor (() => DialogBase.TopWindow == editor.DialogControl);
			Window dialog = editor.DialogControl;
			Gui.Start (() => Find<Button> (dialog, "btnChooseColor").Click ());
			// The chooser is recognised as a top window that is neither the editor nor null.
			Gui.WaitFor (() => DialogBase.TopWindow != dialog && DialogBase.TopWindow != null);
			Gui.Run (() => ((Dialog) DialogBase.TopWindow).Respond (ResponseType.Ok));
			// Controls on the editor are touched only after the chooser has closed and the editor
			// is on top again.
			Gui.WaitFor (() => DialogBase.TopWindow == dialog);
			Gui.Run (() => {
				Find<Button> (dialog, "btnRotate").Click ();
				Find<CheckButton> (dialog, "chkNonInventory").Active = true;
				Find<Button> (dialog, "btnOK").Click ();
			});
			Gui.WaitFor (() => result != null);

			Assert.Equal (ResponseType.Ok, result);
			// Index 1 is read as the big picture and index 0 as its thumbnail, both from the
			// item's stored images.
			Gdk.Pixbuf big = new Gdk.Pixbuf (ItemImage.Get (cake.Id, 1, true).Data);
			Gdk.Pixbuf thumbnail = new Gdk.Pixbuf (ItemImage.Get (cake.Id, 0, true).Data);
			Assert.Equal ((50, 132), (big.Width, big.Height));
			// The thumbnail only has to fit within 131 by 100; its exact size is not fixed.
			Assert.True (thumbnail.Height <= 100 && thumbnail.Width <= 131);
			Assert.Equal (Warehouse.Data.ItemType.NonInventory, Item.GetById (cake.Id).Type);
		}
	}
}
