// Stand-in for the binding's Gtk.Popover, and GTK 3's Gtk.Menu and Gtk.MenuItem built on it (see GtkSharp.csproj).
namespace Gtk {

	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// A GtkPopover: shown next to its Parent by Popup. ShowAll shows its contents, not the popover itself.
	/// </summary>
	public class Popover : Widget {

		public Popover (IntPtr raw) : base (raw) {}

		public Popover ()
		{
			if (GetType () == typeof (Popover))
				Raw = gtk_popover_new ();
			else
				CreateNativeObject ();
		}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_popover_get_type ());
			}
		}

		public Widget Child {
			get { return GetProperty<Widget> ("child"); }
			set { SetProperty ("child", value); }
		}

		public bool HasArrow {
			get { return GetProperty<bool> ("has-arrow"); }
			set { SetProperty ("has-arrow", value); }
		}

		/// <summary>
		/// Whether a click outside or Escape closes the popover.
		/// </summary>
		public bool Autohide {
			get { return GetProperty<bool> ("autohide"); }
			set { SetProperty ("autohide", value); }
		}

		/// <summary>
		/// The side of the parent it prefers to appear on.
		/// </summary>
		public PositionType Position {
			get { return GetProperty<PositionType> ("position"); }
			set { SetProperty ("position", value); }
		}

		public void Popup ()
		{
			gtk_popover_popup (Handle);
		}

		public void Popdown ()
		{
			gtk_popover_popdown (Handle);
		}

		public override void ShowAll ()
		{
			ShowDescendants (Handle);
		}

		public event EventHandler Closed {
			add { AddSignalHandler ("closed", value); }
			remove { RemoveSignalHandler ("closed", value); }
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_popover_get_type ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_popover_new ();
		[DllImport (Libs.Gtk)] static extern void gtk_popover_popup (IntPtr popover);
		[DllImport (Libs.Gtk)] static extern void gtk_popover_popdown (IntPtr popover);
	}

	/// <summary>
	/// GTK 3's menu: a popover holding a column of MenuItems. PopupAtWidget shows it by a widget.
	/// </summary>
	public class Menu : Popover {

		public Menu (IntPtr raw) : base (raw) {}

		public Menu ()
		{
			HasArrow = false;
			AddCssClass ("menu");
			Child = new Box (Orientation.Vertical, 0);
		}

		Box Items {
			get { return (Box) Child; }
		}

		public void Append (Widget child)
		{
			Items.Append (child);
		}

		public override void Add (Widget widget)
		{
			Append (widget);
		}

		public override void Remove (Widget widget)
		{
			Items.Remove (widget);
		}

		public override Widget[] Children {
			get { return Items.Children; }
		}

		/// <summary>
		/// Pops the menu up by widget, which holds it from then on until widget is destroyed.
		/// </summary>
		public void PopupAtWidget (Widget widget)
		{
			if (Parent != widget) {
				if (Parent != null)
					Unparent ();
				Parent = widget;
				widget.Unrealized += (o, args) => { if (Parent == widget) Unparent (); };
			}
			Popup ();
		}
	}

	/// <summary>
	/// GTK 3's menu item: a flat button; activating it closes the popover it is in.
	/// </summary>
	public class MenuItem : Button {

		public MenuItem (IntPtr raw) : base (raw) {}

		public MenuItem ()
		{
			HasFrame = false;
			Clicked += CloseMenu;
		}

		public event EventHandler Activated {
			add { Clicked += value; }
			remove { Clicked -= value; }
		}

		static void CloseMenu (object o, EventArgs args)
		{
			(GetObject (gtk_widget_get_ancestor (((Widget) o).Handle, Popover.GType.Val)) as Popover)?.Popdown ();
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_widget_get_ancestor (IntPtr widget, IntPtr widget_type);
	}
}
