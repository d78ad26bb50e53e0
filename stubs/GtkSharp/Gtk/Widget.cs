// Stand-in for the binding's Gtk.Widget (see GtkSharp.csproj): GtkWidget, with the GTK 3 era members the parts
// still call built on GTK 4.
namespace Gtk {

	using System;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	internal static class Libs {
		public const string Gtk = "libgtk-4.so.1";
		public const string GObject = "libgobject-2.0.so.0";
	}

	/// <summary>
	/// A GtkWidget. Besides GTK 4's own members it keeps GTK 3's: ShowAll, NoShowAll, Add/Remove, Destroy, the
	/// key, button and focus events (served by event controllers added on first use), and OnDrawn, which the
	/// snapshot of a subclass that overrides it calls with a Cairo context over the widget before its children
	/// are drawn on top.
	/// </summary>
	public class Widget : GLib.Object {

		public Widget (IntPtr raw) : base (raw) {}

		protected Widget () {}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_widget_get_type ());
			}
		}

		public string Name {
			get { return GetProperty<string> ("name"); }
			set { SetProperty ("name", value); }
		}

		public bool Visible {
			get { return gtk_widget_get_visible (Handle); }
			set { gtk_widget_set_visible (Handle, value); }
		}

		public bool Sensitive {
			get { return GetProperty<bool> ("sensitive"); }
			set { SetProperty ("sensitive", value); }
		}

		public bool Focusable {
			get { return GetProperty<bool> ("focusable"); }
			set { SetProperty ("focusable", value); }
		}

		/// <summary>Whether the widget (and its children) can take pointer input.</summary>
		public bool CanTarget {
			get { return GetProperty<bool> ("can-target"); }
			set { SetProperty ("can-target", value); }
		}

		public bool CanFocus {
			get { return GetProperty<bool> ("can-focus"); }
			set { SetProperty ("can-focus", value); }
		}

		public bool FocusOnClick {
			get { return GetProperty<bool> ("focus-on-click"); }
			set { SetProperty ("focus-on-click", value); }
		}

		public bool Hexpand {
			get { return GetProperty<bool> ("hexpand"); }
			set { SetProperty ("hexpand", value); }
		}

		public bool Vexpand {
			get { return GetProperty<bool> ("vexpand"); }
			set { SetProperty ("vexpand", value); }
		}

		public Align Halign {
			get { return GetProperty<Align> ("halign"); }
			set { SetProperty ("halign", value); }
		}

		public Align Valign {
			get { return GetProperty<Align> ("valign"); }
			set { SetProperty ("valign", value); }
		}

		public int MarginTop {
			get { return GetProperty<int> ("margin-top"); }
			set { SetProperty ("margin-top", value); }
		}

		public int MarginBottom {
			get { return GetProperty<int> ("margin-bottom"); }
			set { SetProperty ("margin-bottom", value); }
		}

		public int MarginStart {
			get { return GetProperty<int> ("margin-start"); }
			set { SetProperty ("margin-start", value); }
		}

		public int MarginEnd {
			get { return GetProperty<int> ("margin-end"); }
			set { SetProperty ("margin-end", value); }
		}

		public int WidthRequest {
			get { return GetProperty<int> ("width-request"); }
			set { SetProperty ("width-request", value); }
		}

		public int HeightRequest {
			get { return GetProperty<int> ("height-request"); }
			set { SetProperty ("height-request", value); }
		}

		public string TooltipMarkup {
			get { return GetProperty<string> ("tooltip-markup"); }
			set { SetProperty ("tooltip-markup", value); }
		}

		/// <summary>
		/// GTK 3's event mask: GTK 4 delivers every event to the widget's controllers, so there is nothing to add.
		/// </summary>
		public void AddEvents (int events)
		{
		}

		public string TooltipText {
			get { return GetProperty<string> ("tooltip-text"); }
			set { SetProperty ("tooltip-text", value); }
		}

		public bool HasFocus {
			get { return gtk_widget_has_focus (Handle); }
		}

		/// <summary>
		/// How opaque the widget is drawn, 0 to 1.
		/// </summary>
		public double Opacity {
			get { return GetProperty<double> ("opacity"); }
			set { SetProperty ("opacity", value); }
		}

		/// <summary>
		/// GTK 3's container border: the same space on the four sides, as margins.
		/// </summary>
		public int BorderWidth {
			get { return MarginTop; }
			set { MarginTop = MarginBottom = MarginStart = MarginEnd = value; }
		}

		/// <summary>
		/// The display the widget is on.
		/// </summary>
		public Gdk.Display Display {
			get { return GetObject (gtk_widget_get_display (Handle)) as Gdk.Display; }
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_widget_get_display (IntPtr widget);

		/// <summary>
		/// The widget's current states (hovered, pressed, checked, ...), as its CSS sees them.
		/// </summary>
		public StateFlags StateFlags {
			get { return gtk_widget_get_state_flags (Handle); }
		}

		public int Width {
			get { return gtk_widget_get_width (Handle); }
		}

		public int Height {
			get { return gtk_widget_get_height (Handle); }
		}

		/// <summary>
		/// The area given to the widget, in its parent's coordinates.
		/// </summary>
		public Gdk.Rectangle Allocation {
			get {
				int[] a = new int [4];
				gtk_widget_get_allocation (Handle, a);
				return new Gdk.Rectangle { X = a [0], Y = a [1], Width = a [2], Height = a [3] };
			}
		}

		/// <summary>
		/// The parent; setting it makes this a child of that widget outside any container (as a popover is).
		/// </summary>
		public Widget Parent {
			get { return GetObject (gtk_widget_get_parent (Handle)) as Widget; }
			set {
				if (value == null)
					Unparent ();
				else
					gtk_widget_set_parent (Handle, value.Handle);
			}
		}

		public IRoot Root {
			get { return GetObject (gtk_widget_get_root (Handle)) as IRoot; }
		}

		/// <summary>GTK 3's name of the window the widget is in.</summary>
		public Widget Toplevel => Root as Widget;

		public Widget FirstChild {
			get { return GetObject (gtk_widget_get_first_child (Handle)) as Widget; }
		}

		public Widget LastChild {
			get { return GetObject (gtk_widget_get_last_child (Handle)) as Widget; }
		}

		public bool IsMapped {
			get { return gtk_widget_get_mapped (Handle); }
		}

		public Widget NextSibling {
			get { return GetObject (gtk_widget_get_next_sibling (Handle)) as Widget; }
		}

		/// <summary>
		/// The children, as GTK 3 containers listed them.
		/// </summary>
		public virtual Widget[] Children {
			get {
				List<Widget> children = new List<Widget> ();
				for (Widget child = FirstChild; child != null; child = child.NextSibling)
					children.Add (child);
				return children.ToArray ();
			}
		}

		public StyleContext StyleContext {
			get { return GetObject (gtk_widget_get_style_context (Handle)) as StyleContext; }
		}

		public Gdk.Clipboard Clipboard {
			get { return GetObject (gtk_widget_get_clipboard (Handle)) as Gdk.Clipboard; }
		}

		/// <summary>
		/// Keeps ShowAll on an ancestor from showing this widget and its children.
		/// </summary>
		public bool NoShowAll { get; set; }

		public void Show ()
		{
			gtk_widget_show (Handle);
		}

		public void Hide ()
		{
			gtk_widget_hide (Handle);
		}

		/// <summary>
		/// Shows the widget and every descendant the program has a wrapper for (GTK's internal children keep
		/// the visibility GTK gives them), skipping those marked NoShowAll.
		/// </summary>
		public virtual void ShowAll ()
		{
			ShowDescendants (Handle);
			Show ();
		}

		internal static void ShowDescendants (IntPtr widget)
		{
			for (IntPtr child = gtk_widget_get_first_child (widget); child != IntPtr.Zero; child = gtk_widget_get_next_sibling (child)) {
				Widget w = TryGetObject (child) as Widget;
				if (w == null)
					ShowDescendants (child);
				else if (!w.NoShowAll)
					w.ShowAll ();
			}
		}

		/// <summary>
		/// Takes the widget out of its parent, as GTK 3's destroy did; a window is destroyed.
		/// </summary>
		public virtual void Destroy ()
		{
			Parent?.Remove (this);
		}

		/// <summary>
		/// Puts widget in as the only child, for the widgets that hold one ("child").
		/// </summary>
		public virtual void Add (Widget widget)
		{
			SetProperty ("child", widget);
		}

		/// <summary>
		/// Takes widget out: the only child of a one-child widget, otherwise a widget parented to this one.
		/// </summary>
		public virtual void Remove (Widget widget)
		{
			if (g_object_class_find_property (Marshal.ReadIntPtr (Handle), "child") != IntPtr.Zero && GetProperty<Widget> ("child") == widget)
				SetProperty ("child", null);
			else
				widget.Unparent ();
		}

		public void Unparent ()
		{
			gtk_widget_unparent (Handle);
		}

		public void GrabFocus ()
		{
			gtk_widget_grab_focus (Handle);
		}

		public bool Activate ()
		{
			return gtk_widget_activate (Handle);
		}

		public void QueueDraw ()
		{
			gtk_widget_queue_draw (Handle);
		}

		public void SetSizeRequest (int width, int height)
		{
			gtk_widget_set_size_request (Handle, width, height);
		}

		/// <summary>The least and the natural size the widget asks for along orientation (for_size across it, -1 for any).</summary>
		public void Measure (Orientation orientation, int for_size, out int minimum, out int natural)
		{
			gtk_widget_measure (Handle, orientation, for_size, out minimum, out natural, IntPtr.Zero, IntPtr.Zero);
		}

		/// <summary>The point (x, y) of this widget in the other's coordinates; false when they share no ancestor.</summary>
		public bool TranslateCoordinates (Widget dest_widget, double src_x, double src_y, out double dest_x, out double dest_y)
		{
			return gtk_widget_translate_coordinates (Handle, dest_widget.Handle, src_x, src_y, out dest_x, out dest_y);
		}

		public void AddCssClass (string css_class)
		{
			gtk_widget_add_css_class (Handle, css_class);
		}

		public void RemoveCssClass (string css_class)
		{
			gtk_widget_remove_css_class (Handle, css_class);
		}

		public void AddController (EventController controller)
		{
			gtk_widget_add_controller (Handle, controller.OwnedHandle);
		}

		public void RemoveController (EventController controller)
		{
			gtk_widget_remove_controller (Handle, controller.Handle);
		}

		/// <summary>
		/// The descendant at (x, y) of this widget's coordinates, or null.
		/// </summary>
		public Widget Pick (double x, double y, PickFlags flags)
		{
			return GetObject (gtk_widget_pick (Handle, x, y, flags)) as Widget;
		}

		public bool IsAncestor (Widget ancestor)
		{
			return gtk_widget_is_ancestor (Handle, ancestor.Handle);
		}

		public event EventHandler Shown {
			add { AddSignalHandler ("show", value); }
			remove { RemoveSignalHandler ("show", value); }
		}

		public event EventHandler Hidden {
			add { AddSignalHandler ("hide", value); }
			remove { RemoveSignalHandler ("hide", value); }
		}

		public event EventHandler Realized {
			add { AddSignalHandler ("realize", value); }
			remove { RemoveSignalHandler ("realize", value); }
		}

		public event EventHandler Unrealized {
			add { AddSignalHandler ("unrealize", value); }
			remove { RemoveSignalHandler ("unrealize", value); }
		}

		public event EventHandler StateFlagsChanged {
			add { AddSignalHandler ("state-flags-changed", value); }
			remove { RemoveSignalHandler ("state-flags-changed", value); }
		}

		public event EventHandler Destroyed {
			add { AddSignalHandler ("destroy", value); }
			remove { RemoveSignalHandler ("destroy", value); }
		}

		// The GTK 3 events. Their controllers' handlers are static and find the widget through the controller,
		// so the controller (which the widget holds) does not hold the widget's wrapper in turn.
		EventControllerKey legacy_keys;
		GestureClick legacy_clicks;
		EventControllerFocus legacy_focus;
		KeyPressEventHandler key_press;
		KeyReleaseEventHandler key_release;
		ButtonPressEventHandler button_press;
		FocusInEventHandler focus_in;
		FocusOutEventHandler focus_out;

		/// <summary>
		/// A key pressed while the focus is in this widget, seen before the focused widget handles it; set
		/// RetVal to true to stop it there.
		/// </summary>
		public event KeyPressEventHandler KeyPressEvent {
			add { LegacyKeys (); key_press += value; }
			remove { key_press -= value; }
		}

		public event KeyReleaseEventHandler KeyReleaseEvent {
			add { LegacyKeys (); key_release += value; }
			remove { key_release -= value; }
		}

		/// <summary>
		/// A mouse button or touch pressed on this widget, seen before its children; RetVal true claims it.
		/// </summary>
		public event ButtonPressEventHandler ButtonPressEvent {
			add { LegacyClicks (); button_press += value; }
			remove { button_press -= value; }
		}

		public event FocusInEventHandler FocusInEvent {
			add { LegacyFocus (); focus_in += value; }
			remove { focus_in -= value; }
		}

		public event FocusOutEventHandler FocusOutEvent {
			add { LegacyFocus (); focus_out += value; }
			remove { focus_out -= value; }
		}

		void LegacyKeys ()
		{
			if (legacy_keys != null)
				return;
			legacy_keys = new EventControllerKey { PropagationPhase = PropagationPhase.Capture };
			legacy_keys.KeyPressed += OnLegacyKeyPressed;
			legacy_keys.KeyReleased += OnLegacyKeyReleased;
			AddController (legacy_keys);
		}

		static void OnLegacyKeyPressed (object o, KeyPressedArgs args)
		{
			Widget w = ((EventController) o).Widget;
			if (w?.key_press == null)
				return;
			KeyPressEventArgs a = new KeyPressEventArgs { Args = new object[] { new Gdk.EventKey (args.Keyval, args.Keycode, args.State) } };
			w.key_press (w, a);
			if (a.RetVal is bool handled && handled)
				args.RetVal = true;
		}

		static void OnLegacyKeyReleased (object o, KeyReleasedArgs args)
		{
			Widget w = ((EventController) o).Widget;
			w?.key_release?.Invoke (w, new KeyReleaseEventArgs { Args = new object[] { new Gdk.EventKey (args.Keyval, args.Keycode, args.State) } });
		}

		void LegacyClicks ()
		{
			if (legacy_clicks != null)
				return;
			legacy_clicks = new GestureClick { Button = 0, PropagationPhase = PropagationPhase.Capture };
			legacy_clicks.Pressed += OnLegacyPressed;
			AddController (legacy_clicks);
		}

		static void OnLegacyPressed (object o, PressedArgs args)
		{
			GestureClick gesture = (GestureClick) o;
			Widget w = gesture.Widget;
			if (w?.button_press == null)
				return;
			ButtonPressEventArgs a = new ButtonPressEventArgs { Args = new object[] { new Gdk.EventButton (gesture.CurrentButton, args.NPress, args.X, args.Y) } };
			w.button_press (w, a);
			if (a.RetVal is bool handled && handled)
				gesture.Claim ();
		}

		void LegacyFocus ()
		{
			if (legacy_focus != null)
				return;
			legacy_focus = new EventControllerFocus ();
			legacy_focus.Enter += OnLegacyFocusEnter;
			legacy_focus.Leave += OnLegacyFocusLeave;
			AddController (legacy_focus);
		}

		static void OnLegacyFocusEnter (object o, EventArgs args)
		{
			Widget w = ((EventController) o).Widget;
			w?.focus_in?.Invoke (w, new FocusInEventArgs ());
		}

		static void OnLegacyFocusLeave (object o, EventArgs args)
		{
			Widget w = ((EventController) o).Widget;
			w?.focus_out?.Invoke (w, new FocusOutEventArgs ());
		}

		// Overridable vfuncs of GtkWidgetClass, which follows GInitiallyUnownedClass: map is its third
		// member and snapshot its twenty-fourth.
		static readonly uint map_offset;
		static readonly uint snapshot_offset;
		static readonly Dictionary<Type, bool> draws = new Dictionary<Type, bool> ();

		static unsafe Widget ()
		{
			uint vfuncs = GLib.GType.ClassSize (g_initially_unowned_get_type ());
			map_offset = vfuncs + 2 * (uint) IntPtr.Size;
			snapshot_offset = vfuncs + 23 * (uint) IntPtr.Size;
			GLib.GType.AddVirtual (typeof (Widget), map_offset, (IntPtr) (delegate* unmanaged[Cdecl]<IntPtr, void>) &MapThunk, "OnShown");
			GLib.GType.AddVirtual (typeof (Widget), snapshot_offset, (IntPtr) (delegate* unmanaged[Cdecl]<IntPtr, IntPtr, void>) &SnapshotThunk, "OnSnapshot", "OnDrawn");
		}

		[UnmanagedCallersOnly (CallConvs = new[] { typeof (CallConvCdecl) })]
		static void MapThunk (IntPtr widget)
		{
			try {
				((Widget) GetObject (widget)).OnShown ();
			} catch (Exception e) {
				GLib.ExceptionManager.RaiseUnhandledException (e, false);
			}
		}

		[UnmanagedCallersOnly (CallConvs = new[] { typeof (CallConvCdecl) })]
		static void SnapshotThunk (IntPtr widget, IntPtr snapshot)
		{
			try {
				((Widget) GetObject (widget)).OnSnapshot ((Snapshot) GetObject (snapshot));
			} catch (Exception e) {
				GLib.ExceptionManager.RaiseUnhandledException (e, false);
			}
		}

		/// <summary>
		/// Called as the widget comes on screen: GTK 4 widgets are visible from the start, so GTK 3's
		/// show is served by the map vfunc here. An override chains up with base.OnShown () to map it.
		/// </summary>
		protected virtual unsafe void OnShown ()
		{
			((delegate* unmanaged[Cdecl]<IntPtr, void>) GLib.GType.ParentVirtual (Handle, map_offset)) (Handle);
		}

		/// <summary>
		/// The snapshot vfunc: OnDrawn, if the class overrides it, then GTK's own drawing of the widget and
		/// its children.
		/// </summary>
		protected virtual unsafe void OnSnapshot (Snapshot snapshot)
		{
			if (Draws (GetType ()))
				using (Cairo.Context cr = snapshot.AppendCairo (Width, Height))
					OnDrawn (cr);
			((delegate* unmanaged[Cdecl]<IntPtr, IntPtr, void>) GLib.GType.ParentVirtual (Handle, snapshot_offset)) (Handle, snapshot.Handle);
		}

		/// <summary>
		/// Draws the widget with Cairo, from (0, 0) to (Width, Height). The children are drawn over it whatever
		/// it returns.
		/// </summary>
		protected virtual bool OnDrawn (Cairo.Context cr)
		{
			return false;
		}

		static bool Draws (Type type)
		{
			lock (draws) {
				bool overrides;
				if (!draws.TryGetValue (type, out overrides))
					draws [type] = overrides = type.GetMethod ("OnDrawn", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new[] { typeof (Cairo.Context) }, null).DeclaringType != typeof (Widget);
				return overrides;
			}
		}

		[DllImport (Libs.GObject)] static extern IntPtr g_initially_unowned_get_type ();
		[DllImport (Libs.GObject)] static extern IntPtr g_object_class_find_property (IntPtr klass, [MarshalAs (UnmanagedType.LPUTF8Str)] string name);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_widget_get_type ();
		[DllImport (Libs.Gtk)] static extern bool gtk_widget_get_visible (IntPtr widget);
		[DllImport (Libs.Gtk)] static extern void gtk_widget_set_visible (IntPtr widget, bool visible);
		[DllImport (Libs.Gtk)] static extern bool gtk_widget_has_focus (IntPtr widget);
		[DllImport (Libs.Gtk)] static extern StateFlags gtk_widget_get_state_flags (IntPtr widget);
		[DllImport (Libs.Gtk)] static extern int gtk_widget_get_width (IntPtr widget);
		[DllImport (Libs.Gtk)] static extern void gtk_widget_measure (IntPtr widget, Orientation orientation, int for_size, out int minimum, out int natural, IntPtr minimum_baseline, IntPtr natural_baseline);
		[DllImport (Libs.Gtk)] static extern int gtk_widget_get_height (IntPtr widget);
		[DllImport (Libs.Gtk)] static extern void gtk_widget_get_allocation (IntPtr widget, int[] allocation);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_widget_get_parent (IntPtr widget);
		[DllImport (Libs.Gtk)] static extern void gtk_widget_set_parent (IntPtr widget, IntPtr parent);
		[DllImport (Libs.Gtk)] static extern void gtk_widget_unparent (IntPtr widget);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_widget_get_root (IntPtr widget);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_widget_get_first_child (IntPtr widget);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_widget_get_next_sibling (IntPtr widget);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_widget_get_last_child (IntPtr widget);
		[DllImport (Libs.Gtk)] static extern bool gtk_widget_get_mapped (IntPtr widget);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_widget_get_style_context (IntPtr widget);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_widget_get_clipboard (IntPtr widget);
		[DllImport (Libs.Gtk)] static extern void gtk_widget_show (IntPtr widget);
		[DllImport (Libs.Gtk)] static extern void gtk_widget_hide (IntPtr widget);
		[DllImport (Libs.Gtk)] static extern bool gtk_widget_grab_focus (IntPtr widget);
		[DllImport (Libs.Gtk)] static extern bool gtk_widget_activate (IntPtr widget);
		[DllImport (Libs.Gtk)] static extern void gtk_widget_queue_draw (IntPtr widget);
		[DllImport (Libs.Gtk)] static extern void gtk_widget_set_size_request (IntPtr widget, int width, int height);
		[DllImport (Libs.Gtk)] static extern bool gtk_widget_translate_coordinates (IntPtr src_widget, IntPtr dest_widget, double src_x, double src_y, out double dest_x, out double dest_y);
		[DllImport (Libs.Gtk)] static extern void gtk_widget_add_css_class (IntPtr widget, [MarshalAs (UnmanagedType.LPUTF8Str)] string css_class);
		[DllImport (Libs.Gtk)] static extern void gtk_widget_remove_css_class (IntPtr widget, [MarshalAs (UnmanagedType.LPUTF8Str)] string css_class);
		[DllImport (Libs.Gtk)] static extern void gtk_widget_add_controller (IntPtr widget, IntPtr controller);
		[DllImport (Libs.Gtk)] static extern void gtk_widget_remove_controller (IntPtr widget, IntPtr controller);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_widget_pick (IntPtr widget, double x, double y, PickFlags flags);
		[DllImport (Libs.Gtk)] static extern bool gtk_widget_is_ancestor (IntPtr widget, IntPtr ancestor);
	}
}
