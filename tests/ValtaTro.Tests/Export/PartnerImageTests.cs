/*
 * Stores a picture for a saved partner and opens the partner editor on it. It checks that the
 * image page shows that picture, then presses Delete and OK. Finally it counts the partner's rows
 * in the database to see that the picture is gone. The editor's Run is started without waiting,
 * and the controls are used only once the editor is the top window.
 */
using System.Linq;
using Gtk;
using ValtaTro.Tests.Presentation;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data;
using Warehouse.Presentation.Dialogs;
using Xunit;

namespace ValtaTro.Tests.Export
{
	/// <summary>026's image page of the partner editor.</summary>
	public class PartnerImageTests : DatabaseTest
	{
		[Fact]
		public void ThePartnersPictureShownOnTheImagePageAndDeletedThereIsGoneOnceSaved ()
		{
			Partner baker = new Partner { Name = "Baker" }.CommitChanges ();
			// A 32 by 24 RGB pixbuf with no alpha and 8 bits per sample: each row takes 32 * 3 =
			// 96 bytes, and the zero-filled buffer holds 96 * 24 = 2304 bytes.
			Gdk.Pixbuf picture = new Gdk.Pixbuf (new byte [32 * 24 * 3], Gdk.Colorspace.Rgb, false, 8, 32, 24, 32 * 3);
			// The picture is saved as PNG bytes, so it is committed before the editor opens and
			// can be loaded by it.
			new PartnerImage { PartnerId = baker.Id, Data = picture.SaveToBuffer ("png") }.CommitChanges ();
			EditNewPartner editor = Gui.Get (() => new EditNewPartner (baker));
			ResponseType? result = null;
			Gui.Start (() => result = editor.Run ());
			Gui.WaitFor (() => DialogBase.TopWindow == editor.DialogControl);
			Window dialog = editor.DialogControl;
			// The picture counts as shown when some Image widget sits inside the button named
			// btnImage.
			Assert.True (Gui.Get (() => Gui.Descendants (Gui.Descendants (dialog).OfType<Button> ().First (b => b.Name == "btnImage")).OfType<Image> ().Any ()));

			Gui.Run (() => {
				Gui.Descendants (dialog).OfType<Button> ().First (b => b.Name == "btnDelete").Click ();
				Gui.Descendants (dialog).OfType<Button> ().First (b => b.Name == "btnOK").Click ();
			});
			Gui.WaitFor (() => result != null);

			Assert.Equal (ResponseType.Ok, result);
			// Counting partnerimages rows for the partner's id checks the stored data itself, not
			// just what the dialog shows.
			Assert.Equal (0, BusinessDomain.DataAccessProvider.ExecuteScalar<long> ("SELECT COUNT(*) FROM partnerimages WHERE PartnerID = @id", new DbParam ("id", baker.Id)));
		}
	}
}
