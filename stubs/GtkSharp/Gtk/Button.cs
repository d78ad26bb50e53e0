// Stand-in for the binding's Gtk buttons (see GtkSharp.csproj): GtkButton, GtkToggleButton, GtkCheckButton, and
// GTK 3's RadioButton as a check button in a group.
namespace Gtk {

	using System;
	using System.Runtime.InteropServices;

	public class Button : Widget {

		public Button (IntPtr raw) : base (raw) {}

		public Button ()
		{
			if (GetType () == typeof (Button))
				Raw = gtk_button_new ();
			else
				CreateNativeObject ();
		}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_button_get_type ());
			}
		}

		/// <summary>
		/// The button's text; setting it replaces the child with a label.
		/// </summary>
		public string Label {
			get { return GetProperty<string> ("label"); }
			set { SetProperty ("label", value); }
		}

		public Widget Child {
			get { return GetProperty<Widget> ("child"); }
			set { SetProperty ("child", value); }
		}

		public bool HasFrame {
			get { return GetProperty<bool> ("has-frame"); }
			set { SetProperty ("has-frame", value); }
		}

		public event EventHandler Clicked {
			add { AddSignalHandler ("clicked", value); }
			remove { RemoveSignalHandler ("clicked", value); }
		}

		/// <summary>
		/// GTK 3's image of a button: the child becomes a box of the image and the button's text.
		/// </summary>
		public void SetImage (Widget image)
		{
			string text = Child is Label ? Label : null;
			Box box = new Box (Orientation.Horizontal, 6);
			box.Append (image);
			if (!string.IsNullOrEmpty (text))
				box.Append (new Label (text));
			Child = box;
		}

		/// <summary>
		/// Emits clicked now, as a click does.
		/// </summary>
		public void Click ()
		{
			GLib.Value[] instance = { new GLib.Value (GLib.GType.LookupGType (GetType ()).Val, this) };
			g_signal_emitv (instance, g_signal_lookup ("clicked", gtk_button_get_type ()), 0, IntPtr.Zero);
			instance [0].Unset ();
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_button_get_type ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_button_new ();
		[DllImport (Libs.GObject)] static extern uint g_signal_lookup ([MarshalAs (UnmanagedType.LPUTF8Str)] string name, IntPtr itype);
		[DllImport (Libs.GObject)] static extern void g_signal_emitv (GLib.Value[] instance_and_params, uint signal_id, uint detail, IntPtr return_value);
	}

	public class ToggleButton : Button {

		public ToggleButton (IntPtr raw) : base (raw) {}

		public ToggleButton () : base () {}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_toggle_button_get_type ());
			}
		}

		public bool Active {
			get { return GetProperty<bool> ("active"); }
			set { SetProperty ("active", value); }
		}

		public event EventHandler Toggled {
			add { AddSignalHandler ("toggled", value); }
			remove { RemoveSignalHandler ("toggled", value); }
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_toggle_button_get_type ();
	}

	public class CheckButton : Widget {

		public CheckButton (IntPtr raw) : base (raw) {}

		public CheckButton ()
		{
			if (GetType () == typeof (CheckButton))
				Raw = gtk_check_button_new ();
			else
				CreateNativeObject ();
		}

		public CheckButton (string label) : this ()
		{
			Label = label;
		}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_check_button_get_type ());
			}
		}

		public string Label {
			get { return GetProperty<string> ("label"); }
			set { SetProperty ("label", value); }
		}

		public Widget Child {
			get { return GetProperty<Widget> ("child"); }
			set { SetProperty ("child", value); }
		}

		public bool Active {
			get { return GetProperty<bool> ("active"); }
			set { SetProperty ("active", value); }
		}

		/// <summary>
		/// Joins the group of group: only one button of a group is active, and each is drawn as a radio button.
		/// </summary>
		public CheckButton Group {
			set { gtk_check_button_set_group (Handle, value == null ? IntPtr.Zero : value.Handle); }
		}

		public event EventHandler Toggled {
			add { AddSignalHandler ("toggled", value); }
			remove { RemoveSignalHandler ("toggled", value); }
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_check_button_get_type ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_check_button_new ();
		[DllImport (Libs.Gtk)] static extern void gtk_check_button_set_group (IntPtr self, IntPtr group);
	}

	/// <summary>
	/// GTK 3's radio button: a check button grouped with others.
	/// </summary>
	public class RadioButton : CheckButton {

		public RadioButton (IntPtr raw) : base (raw) {}

		public RadioButton (string label) : base (label) {}

		public RadioButton (RadioButton radio_group_member, string label) : base (label)
		{
			Group = radio_group_member;
		}
	}
}
