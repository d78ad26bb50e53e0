// Stand-in for the binding's Gtk.FlowBox, Gtk.FlowBoxChild and Gtk.SpinButton (see GtkSharp.csproj).
namespace Gtk {

	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Lays its children out in rows, wrapping each appended widget in a FlowBoxChild.
	/// </summary>
	public class FlowBox : Widget {

		public FlowBox (IntPtr raw) : base (raw) {}

		public FlowBox ()
		{
			if (GetType () == typeof (FlowBox))
				Raw = gtk_flow_box_new ();
			else
				CreateNativeObject ();
		}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_flow_box_get_type ());
			}
		}

		public SelectionMode SelectionMode {
			get { return (SelectionMode) gtk_flow_box_get_selection_mode (Handle); }
			set { gtk_flow_box_set_selection_mode (Handle, (int) value); }
		}

		public bool Homogeneous {
			get { return GetProperty<bool> ("homogeneous"); }
			set { SetProperty ("homogeneous", value); }
		}

		public uint MinChildrenPerLine {
			get { return GetProperty<uint> ("min-children-per-line"); }
			set { SetProperty ("min-children-per-line", value); }
		}

		public uint MaxChildrenPerLine {
			get { return GetProperty<uint> ("max-children-per-line"); }
			set { SetProperty ("max-children-per-line", value); }
		}

		public uint ColumnSpacing {
			get { return GetProperty<uint> ("column-spacing"); }
			set { SetProperty ("column-spacing", value); }
		}

		public uint RowSpacing {
			get { return GetProperty<uint> ("row-spacing"); }
			set { SetProperty ("row-spacing", value); }
		}

		public void Append (Widget child)
		{
			gtk_flow_box_insert (Handle, child.Handle, -1);
		}

		/// <summary>
		/// Takes out a FlowBoxChild or the widget it wraps.
		/// </summary>
		public override void Remove (Widget widget)
		{
			gtk_flow_box_remove (Handle, widget.Handle);
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_flow_box_get_type ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_flow_box_new ();
		[DllImport (Libs.Gtk)] static extern void gtk_flow_box_insert (IntPtr box, IntPtr widget, int position);
		[DllImport (Libs.Gtk)] static extern void gtk_flow_box_remove (IntPtr box, IntPtr widget);
		[DllImport (Libs.Gtk)] static extern int gtk_flow_box_get_selection_mode (IntPtr box);
		[DllImport (Libs.Gtk)] static extern void gtk_flow_box_set_selection_mode (IntPtr box, int mode);
	}

	public class FlowBoxChild : Widget {

		public FlowBoxChild (IntPtr raw) : base (raw) {}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_flow_box_child_get_type ());
			}
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_flow_box_child_get_type ();
	}

	public class SpinButton : Widget {

		public SpinButton (IntPtr raw) : base (raw) {}

		/// <summary>
		/// Unlike the other constructors in these stubs and the binding's own, this does not check
		/// GetType. It always creates a plain GtkSpinButton with gtk_spin_button_new_with_range,
		/// even when a subclass calls it.
		/// </summary>
		public SpinButton (double min, double max, double step)
		{
			Raw = gtk_spin_button_new_with_range (min, max, step);
		}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_spin_button_get_type ());
			}
		}

		public uint Digits {
			get { return GetProperty<uint> ("digits"); }
			set { SetProperty ("digits", value); }
		}

		/// <summary>Whether only numbers may be typed.</summary>
		public bool Numeric {
			get { return GetProperty<bool> ("numeric"); }
			set { SetProperty ("numeric", value); }
		}

		public double Value {
			get { return gtk_spin_button_get_value (Handle); }
			set { gtk_spin_button_set_value (Handle, value); }
		}

		public int ValueAsInt {
			get { return gtk_spin_button_get_value_as_int (Handle); }
		}

		public event EventHandler ValueChanged {
			add { AddSignalHandler ("value-changed", value); }
			remove { RemoveSignalHandler ("value-changed", value); }
		}

		[DllImport (Libs.Gtk)] static extern int gtk_spin_button_get_value_as_int (IntPtr spin);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_spin_button_get_type ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_spin_button_new_with_range (double min, double max, double step);
		[DllImport (Libs.Gtk)] static extern double gtk_spin_button_get_value (IntPtr spin);
		[DllImport (Libs.Gtk)] static extern void gtk_spin_button_set_value (IntPtr spin, double value);
	}
}
