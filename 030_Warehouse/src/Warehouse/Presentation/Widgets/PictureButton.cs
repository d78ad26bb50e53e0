/*
 * A Button whose only child is a vertical box holding a label; SetImage puts a picture above the
 * label, removing any previous one, and null just removes it.
 */
using Gtk;

namespace Warehouse.Presentation.Widgets
{
	/// <summary>A button with a picture over its text.</summary>
	public class PictureButton : Button
	{
		private readonly Box box = new Box (Orientation.Vertical, 2);
		private readonly Label label = new Label ();
		private Widget image;

		public PictureButton ()
		{
			box.Append (label);
			Child = box;
		}

		public void SetImage (Widget picture)
		{
			if (image != null)
				box.Remove (image);
			image = picture;
			if (picture != null)
				box.Prepend (picture);
		}

		public void SetText (string text)
		{
			label.SetText (text);
		}
	}
}
