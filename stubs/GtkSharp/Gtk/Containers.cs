// Stand-in for the binding's Gtk container widgets (see GtkSharp.csproj): GtkFrame, GtkScrolledWindow, GtkViewport,
// GtkGrid, GtkNotebook, GtkStack and GtkSeparator.
namespace Gtk {

	using System;
	using System.Runtime.InteropServices;

	public class Frame : Widget {

		public Frame (IntPtr raw) : base (raw) {}

		public Frame ()
		{
			if (GetType () == typeof (Frame))
				Raw = gtk_frame_new (null);
			else
				CreateNativeObject ();
		}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_frame_get_type ());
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

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_frame_get_type ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_frame_new ([MarshalAs (UnmanagedType.LPUTF8Str)] string label);
	}

	/// <summary>
	/// Scrolls its child; a child that cannot scroll itself is put in a Viewport, which Child then returns.
	/// </summary>
	public class ScrolledWindow : Widget {

		public ScrolledWindow (IntPtr raw) : base (raw) {}

		public ScrolledWindow ()
		{
			if (GetType () == typeof (ScrolledWindow))
				Raw = gtk_scrolled_window_new ();
			else
				CreateNativeObject ();
		}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_scrolled_window_get_type ());
			}
		}

		public Widget Child {
			get { return GetProperty<Widget> ("child"); }
			set { SetProperty ("child", value); }
		}

		/// <summary>
		/// Vadjustment and Hadjustment can only be read here; the binding's ScrolledWindow can also
		/// set them.
		/// </summary>
		public Adjustment Vadjustment {
			get { return GetProperty<Adjustment> ("vadjustment"); }
		}

		public Adjustment Hadjustment {
			get { return GetProperty<Adjustment> ("hadjustment"); }
		}

		public bool HasFrame {
			get { return GetProperty<bool> ("has-frame"); }
			set { SetProperty ("has-frame", value); }
		}

		public PolicyType HscrollbarPolicy {
			get { return GetProperty<PolicyType> ("hscrollbar-policy"); }
			set { SetProperty ("hscrollbar-policy", value); }
		}

		public PolicyType VscrollbarPolicy {
			get { return GetProperty<PolicyType> ("vscrollbar-policy"); }
			set { SetProperty ("vscrollbar-policy", value); }
		}

		/// <summary>
		/// GTK 3's frame style: None draws no frame, any other a frame.
		/// </summary>
		public ShadowType ShadowType {
			// Any frame reads back as In, so a window set to Out or EtchedIn returns In, unlike
			// GTK 3, which returns the style set.
			get { return GetProperty<bool> ("has-frame") ? ShadowType.In : ShadowType.None; }
			set { SetProperty ("has-frame", value != ShadowType.None); }
		}

		public int MinContentWidth {
			get { return GetProperty<int> ("min-content-width"); }
			set { SetProperty ("min-content-width", value); }
		}

		public int MinContentHeight {
			get { return GetProperty<int> ("min-content-height"); }
			set { SetProperty ("min-content-height", value); }
		}

		public bool OverlayScrolling {
			get { return GetProperty<bool> ("overlay-scrolling"); }
			set { SetProperty ("overlay-scrolling", value); }
		}

		public bool KineticScrolling {
			get { return GetProperty<bool> ("kinetic-scrolling"); }
			set { SetProperty ("kinetic-scrolling", value); }
		}

		public bool PropagateNaturalWidth {
			get { return GetProperty<bool> ("propagate-natural-width"); }
			set { SetProperty ("propagate-natural-width", value); }
		}

		public bool PropagateNaturalHeight {
			get { return GetProperty<bool> ("propagate-natural-height"); }
			set { SetProperty ("propagate-natural-height", value); }
		}

		public int MaxContentHeight {
			get { return GetProperty<int> ("max-content-height"); }
			set { SetProperty ("max-content-height", value); }
		}

		public void SetPolicy (PolicyType hscrollbarPolicy, PolicyType vscrollbarPolicy)
		{
			HscrollbarPolicy = hscrollbarPolicy;
			VscrollbarPolicy = vscrollbarPolicy;
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_scrolled_window_get_type ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_scrolled_window_new ();
	}

	/// <summary>
	/// GTK 3's VBox: a vertical box, its children of one size when homogeneous.
	/// </summary>
	public class VBox : Box {

		public VBox (IntPtr raw) : base (raw) {}

		public VBox (bool homogeneous, int spacing) : base (Orientation.Vertical, spacing)
		{
			Homogeneous = homogeneous;
		}
	}

	public class Viewport : Widget {

		public Viewport (IntPtr raw) : base (raw) {}

		public Viewport () : base (gtk_viewport_new (IntPtr.Zero, IntPtr.Zero)) {}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_viewport_new (IntPtr hadjustment, IntPtr vadjustment);

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_viewport_get_type ());
			}
		}

		public Widget Child {
			get { return GetProperty<Widget> ("child"); }
			set { SetProperty ("child", value); }
		}

		/// <summary>
		/// Whether the viewport scrolls a child that takes the focus into view (GTK 4's default; a GTK 3 viewport did not).
		/// </summary>
		public bool ScrollToFocus {
			get { return GetProperty<bool> ("scroll-to-focus"); }
			set { SetProperty ("scroll-to-focus", value); }
		}

		/// <summary>
		/// GTK 3's frame style; a GTK 4 viewport draws no frame, so only None is kept.
		/// </summary>
		public ShadowType ShadowType {
			get { return ShadowType.None; }
			set {}
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_viewport_get_type ();
	}

	public class Grid : Widget {

		public Grid (IntPtr raw) : base (raw) {}

		public Grid ()
		{
			if (GetType () == typeof (Grid))
				Raw = gtk_grid_new ();
			else
				CreateNativeObject ();
		}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_grid_get_type ());
			}
		}

		public uint ColumnSpacing {
			get { return (uint) GetProperty<int> ("column-spacing"); }
			set { SetProperty ("column-spacing", (int) value); }
		}

		public uint RowSpacing {
			get { return (uint) GetProperty<int> ("row-spacing"); }
			set { SetProperty ("row-spacing", (int) value); }
		}

		public bool ColumnHomogeneous {
			get { return GetProperty<bool> ("column-homogeneous"); }
			set { SetProperty ("column-homogeneous", value); }
		}

		public bool RowHomogeneous {
			get { return GetProperty<bool> ("row-homogeneous"); }
			set { SetProperty ("row-homogeneous", value); }
		}

		/// <summary>
		/// Places child at column left, row top, spanning width columns and height rows.
		/// </summary>
		/// <summary>
		/// GTK 3's table attach (see CompatExtensions.AttachLegacy), reachable without importing Gtk.
		/// </summary>
		public void AttachLegacy (Widget child, int left, int right, int top, int bottom,
			AttachOptions xoptions = AttachOptions.Expand | AttachOptions.Fill, AttachOptions yoptions = AttachOptions.Expand | AttachOptions.Fill, int xpadding = 0, int ypadding = 0)
		{
			CompatExtensions.AttachLegacy (this, child, left, right, top, bottom, xoptions, yoptions, xpadding, ypadding);
		}

		/// <summary>
		/// GTK 3's table attach with unsigned cells.
		/// </summary>
		public void AttachLegacy (Widget child, uint left, uint right, uint top, uint bottom,
			AttachOptions xoptions = AttachOptions.Expand | AttachOptions.Fill, AttachOptions yoptions = AttachOptions.Expand | AttachOptions.Fill, uint xpadding = 0, uint ypadding = 0)
		{
			CompatExtensions.AttachLegacy (this, child, (int) left, (int) right, (int) top, (int) bottom, xoptions, yoptions, (int) xpadding, (int) ypadding);
		}

		public void Attach (Widget child, int left, int top, int width, int height)
		{
			gtk_grid_attach (Handle, child.Handle, left, top, width, height);
		}

		public override void Remove (Widget widget)
		{
			gtk_grid_remove (Handle, widget.Handle);
		}

		/// <summary>
		/// Where child is placed: its column, row and how many of each it spans.
		/// </summary>
		public void QueryChild (Widget child, out int column, out int row, out int width, out int height)
		{
			gtk_grid_query_child (Handle, child.Handle, out column, out row, out width, out height);
		}

		[DllImport (Libs.Gtk)] static extern void gtk_grid_query_child (IntPtr grid, IntPtr child, out int column, out int row, out int width, out int height);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_grid_get_type ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_grid_new ();
		[DllImport (Libs.Gtk)] static extern void gtk_grid_attach (IntPtr grid, IntPtr child, int column, int row, int width, int height);
		[DllImport (Libs.Gtk)] static extern void gtk_grid_remove (IntPtr grid, IntPtr child);
	}

	public class Notebook : Widget {

		public Notebook (IntPtr raw) : base (raw) {}

		public Notebook ()
		{
			if (GetType () == typeof (Notebook))
				Raw = gtk_notebook_new ();
			else
				CreateNativeObject ();
		}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_notebook_get_type ());
			}
		}

		/// <summary>
		/// Adds a page at the end, its tab showing tab_label, and returns its index.
		/// </summary>
		public int AppendPage (Widget child, Widget tab_label)
		{
			return gtk_notebook_append_page (Handle, child.Handle, tab_label == null ? IntPtr.Zero : tab_label.Handle);
		}

		public int CurrentPage {
			get { return gtk_notebook_get_current_page (Handle); }
			set { gtk_notebook_set_current_page (Handle, value); }
		}

		public int NPages {
			get { return gtk_notebook_get_n_pages (Handle); }
		}

		/// <summary>The child of the page at that index, or null.</summary>
		public Widget GetNthPage (int page_num)
		{
			return GLib.Object.GetObject (gtk_notebook_get_nth_page (Handle, page_num)) as Widget;
		}

		public bool ShowTabs {
			get { return GetProperty<bool> ("show-tabs"); }
			set { SetProperty ("show-tabs", value); }
		}

		/// <summary>Whether the tabs that don't fit scroll, with arrows, instead of widening the notebook.</summary>
		public bool Scrollable {
			get { return GetProperty<bool> ("scrollable"); }
			set { SetProperty ("scrollable", value); }
		}

		public override void Remove (Widget widget)
		{
			gtk_notebook_remove_page (Handle, gtk_notebook_page_num (Handle, widget.Handle));
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_notebook_get_type ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_notebook_new ();
		[DllImport (Libs.Gtk)] static extern int gtk_notebook_append_page (IntPtr notebook, IntPtr child, IntPtr tab_label);
		[DllImport (Libs.Gtk)] static extern int gtk_notebook_get_current_page (IntPtr notebook);
		[DllImport (Libs.Gtk)] static extern void gtk_notebook_set_current_page (IntPtr notebook, int page_num);
		[DllImport (Libs.Gtk)] static extern int gtk_notebook_get_n_pages (IntPtr notebook);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_notebook_get_nth_page (IntPtr notebook, int page_num);
		[DllImport (Libs.Gtk)] static extern int gtk_notebook_page_num (IntPtr notebook, IntPtr child);
		[DllImport (Libs.Gtk)] static extern void gtk_notebook_remove_page (IntPtr notebook, int page_num);
	}

	/// <summary>
	/// Shows one of its children at a time, each under a name.
	/// </summary>
	public class Stack : Widget {

		public Stack (IntPtr raw) : base (raw) {}

		public Stack ()
		{
			if (GetType () == typeof (Stack))
				Raw = gtk_stack_new ();
			else
				CreateNativeObject ();
		}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_stack_get_type ());
			}
		}

		public void AddNamed (Widget child, string name)
		{
			gtk_stack_add_named (Handle, child.Handle, name);
		}

		public override void Remove (Widget widget)
		{
			gtk_stack_remove (Handle, widget.Handle);
		}

		public Widget VisibleChild {
			get { return GetProperty<Widget> ("visible-child"); }
			set { SetProperty ("visible-child", value); }
		}

		public string VisibleChildName {
			get { return GetProperty<string> ("visible-child-name"); }
			set { SetProperty ("visible-child-name", value); }
		}

		public StackTransitionType TransitionType {
			get { return GetProperty<StackTransitionType> ("transition-type"); }
			set { SetProperty ("transition-type", value); }
		}

		/// <summary>
		/// The transition's length in milliseconds.
		/// </summary>
		public uint TransitionDuration {
			get { return GetProperty<uint> ("transition-duration"); }
			set { SetProperty ("transition-duration", value); }
		}

		public bool Hhomogeneous {
			get { return GetProperty<bool> ("hhomogeneous"); }
			set { SetProperty ("hhomogeneous", value); }
		}

		public bool Vhomogeneous {
			get { return GetProperty<bool> ("vhomogeneous"); }
			set { SetProperty ("vhomogeneous", value); }
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_stack_get_type ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_stack_new ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_stack_add_named (IntPtr stack, IntPtr child, [MarshalAs (UnmanagedType.LPUTF8Str)] string name);
		[DllImport (Libs.Gtk)] static extern void gtk_stack_remove (IntPtr stack, IntPtr child);
	}

	public class Separator : Widget {

		public Separator (IntPtr raw) : base (raw) {}

		public Separator (Orientation orientation)
		{
			if (GetType () == typeof (Separator))
				Raw = gtk_separator_new (orientation);
			else
				CreateNativeObject (new[] { "orientation" }, new object[] { orientation });
		}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_separator_get_type ());
			}
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_separator_get_type ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_separator_new (Orientation orientation);
	}
}
