// Stand-in for the binding's Gtk.SizeGroup (see GtkSharp.csproj): widgets that ask for the same size.
namespace Gtk {

	using System;
	using System.Runtime.InteropServices;

	public enum SizeGroupMode { None, Horizontal, Vertical, Both }

	public class SizeGroup : GLib.Object {

		public SizeGroup (IntPtr raw) : base (raw) {}

		public SizeGroup (SizeGroupMode mode) : base (gtk_size_group_new (mode)) {}

		public void AddWidget (Widget widget)
		{
			gtk_size_group_add_widget (Handle, widget.Handle);
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_size_group_new (SizeGroupMode mode);
		[DllImport (Libs.Gtk)] static extern void gtk_size_group_add_widget (IntPtr size_group, IntPtr widget);
	}
}
