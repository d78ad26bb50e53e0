using Gtk;
using Warehouse.AxisWidgets;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>The hotel's small dialogs: a caption beside its field, and a content in a dialog window with OK and Cancel.</summary>
	public static class DialogFactory
	{
		public static Box LabeledRow (string text, Widget field)
		{
			Box row = new Box (Orientation.Horizontal, 8);
			row.Append (new Label (text) { Xalign = 0, WidthChars = 18 });
			field.Hexpand = true;
			row.Append (field);
			return row;
		}

		/// <summary>The content in a dialog window (not shown yet: Run shows it) whose heading is the format filled with the title as {2}.</summary>
		public static AxisWindow ShowCustomDialog (Widget content, string headingFormat, string title)
		{
			return new AxisWindow (content, "customDialog", WindowType.Toplevel, false, 560) {
				Heading = string.Format (headingFormat, string.Empty, string.Empty, title)
			};
		}
	}
}
