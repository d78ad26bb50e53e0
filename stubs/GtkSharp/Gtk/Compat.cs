// Stand-in for the binding's GTK 3 era members (see GtkSharp.csproj) that GTK 4 lacks, built on GTK 4:
// Grid.AttachLegacy with AttachOptions, SpinButton.ValueAsInt, Box.DestroyChild, Window.Resize.
namespace Gtk {

	using System;
	using System.Linq;

	[Flags]
	public enum AttachOptions {
		Expand = 1,
		Shrink = 2,
		Fill = 4
	}

	public static class CompatExtensions {

		extension (SpinButton spin) {
			public int ValueAsInt => (int) Math.Round (spin.Value);
		}

		/// <summary>
		/// GTK 3's gtk_table_attach: the child spans the columns left to right and the rows top to bottom;
		/// Expand makes it take the spare room, Fill (without Expand) its cell's width; padding becomes margins.
		/// </summary>
		public static void AttachLegacy (this Grid grid, Widget child, int left, int right, int top, int bottom,
			AttachOptions xoptions, AttachOptions yoptions, int xpadding = 0, int ypadding = 0)
		{
			child.Hexpand = (xoptions & AttachOptions.Expand) != 0;
			child.Vexpand = (yoptions & AttachOptions.Expand) != 0;
			child.MarginStart = child.MarginEnd = xpadding;
			child.MarginTop = child.MarginBottom = ypadding;
			grid.Attach (child, left, top, right - left, bottom - top);
		}


		/// <summary>Removes and drops the box's children.</summary>
		public static void DestroyChild (this Box box)
		{
			foreach (Widget child in box.Children.ToArray ())
				box.Remove (child);
		}

		/// <summary>Asks the window for that size; GTK 4 shrinks it to its content when smaller.</summary>
		public static void Resize (this Window window, int width, int height)
		{
			window.SetDefaultSize (width, height);
		}
	}
}
