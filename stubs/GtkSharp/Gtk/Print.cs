// Stand-in for the binding's GTK 4 print API (see GtkSharp.csproj): GtkPrintOperation with its page setup, paper
// sizes, print settings and print context; only the members the parts call.
using System;
using System.Runtime.InteropServices;

namespace Gtk {

	public enum Unit {
		None,
		Points,
		Inch,
		Mm
	}

	public enum PageOrientation {
		Portrait,
		Landscape,
		ReversePortrait,
		ReverseLandscape
	}

	public enum PrintOperationAction {
		PrintDialog,
		Print,
		Preview,
		Export
	}

	public enum PrintOperationResult {
		Error,
		Apply,
		Cancel,
		InProgress
	}

	/// <summary>A paper size (GtkPaperSize): a named one ("iso_a4", "na_letter"...) or a custom one.</summary>
	public class PaperSize : GLib.Opaque {

		public PaperSize (IntPtr raw) : base (raw) {}

		public PaperSize (string name) : base (gtk_paper_size_new (name)) {}

		public PaperSize (string name, string displayName, double width, double height, Unit unit)
			: base (gtk_paper_size_new_custom (name, displayName, width, height, unit)) {}

		public double GetWidth (Unit unit) => gtk_paper_size_get_width (Handle, unit);

		public double GetHeight (Unit unit) => gtk_paper_size_get_height (Handle, unit);

		public bool IsCustom => gtk_paper_size_is_custom (Handle);

		[DllImport (Libs.Gtk)] static extern bool gtk_paper_size_is_custom (IntPtr size);

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_paper_size_new ([MarshalAs (UnmanagedType.LPUTF8Str)] string name);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_paper_size_new_custom ([MarshalAs (UnmanagedType.LPUTF8Str)] string name,
			[MarshalAs (UnmanagedType.LPUTF8Str)] string display_name, double width, double height, Unit unit);
		[DllImport (Libs.Gtk)] static extern double gtk_paper_size_get_width (IntPtr size, Unit unit);
		[DllImport (Libs.Gtk)] static extern double gtk_paper_size_get_height (IntPtr size, Unit unit);
	}

	/// <summary>The paper and orientation of the pages (GtkPageSetup).</summary>
	public class PageSetup : GLib.Object {

		public PageSetup (IntPtr raw) : base (raw) {}

		public PageSetup () : base (gtk_page_setup_new ()) {}

		public PageOrientation Orientation {
			get => gtk_page_setup_get_orientation (Handle);
			set => gtk_page_setup_set_orientation (Handle, value);
		}

		/// <summary>The page setup keeps a copy of the size set.</summary>
		public PaperSize PaperSize {
			get => new PaperSize (gtk_page_setup_get_paper_size (Handle));
			set => gtk_page_setup_set_paper_size (Handle, value.Handle);
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_page_setup_new ();
		[DllImport (Libs.Gtk)] static extern PageOrientation gtk_page_setup_get_orientation (IntPtr setup);
		[DllImport (Libs.Gtk)] static extern void gtk_page_setup_set_orientation (IntPtr setup, PageOrientation orientation);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_page_setup_get_paper_size (IntPtr setup);
		[DllImport (Libs.Gtk)] static extern void gtk_page_setup_set_paper_size (IntPtr setup, IntPtr size);
	}

	/// <summary>The settings of a print job (GtkPrintSettings).</summary>
	public partial class PrintSettings {

		/// <summary>The paper set; null when none is.</summary>
		public PaperSize PaperSize {
			get {
				IntPtr size = gtk_print_settings_get_paper_size (Handle);
				return size == IntPtr.Zero ? null : new PaperSize (size);
			}
			set => gtk_print_settings_set_paper_size (Handle, value.Handle);
		}

		public PageOrientation Orientation {
			get => gtk_print_settings_get_orientation (Handle);
			set => gtk_print_settings_set_orientation (Handle, value);
		}

		/// <summary>The printer's name; null for none.</summary>
		public string Printer {
			get => GLib.Marshaller.Utf8PtrToString (gtk_print_settings_get_printer (Handle));
			set => gtk_print_settings_set_printer (Handle, value);
		}

		/// <summary>Prints to the PDF file (GTK's print-to-file output).</summary>
		public void ToFile (string filename)
		{
			gtk_print_settings_set (Handle, "output-file-format", "pdf");
			gtk_print_settings_set (Handle, "output-uri", new Uri (System.IO.Path.GetFullPath (filename)).AbsoluteUri);
		}

		public PrintSettings Copy ()
		{
			return new PrintSettings (gtk_print_settings_copy (Handle));
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_print_settings_get_paper_size (IntPtr settings);
		[DllImport (Libs.Gtk)] static extern PageOrientation gtk_print_settings_get_orientation (IntPtr settings);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_print_settings_get_printer (IntPtr settings);
		[DllImport (Libs.Gtk)] static extern void gtk_print_settings_set_printer (IntPtr settings, [MarshalAs (UnmanagedType.LPUTF8Str)] string printer);
		[DllImport (Libs.Gtk)] static extern void gtk_print_settings_set (IntPtr settings, [MarshalAs (UnmanagedType.LPUTF8Str)] string key, [MarshalAs (UnmanagedType.LPUTF8Str)] string value);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_print_settings_copy (IntPtr settings);

		[DllImport (Libs.Gtk)] static extern void gtk_print_settings_set_paper_size (IntPtr settings, IntPtr size);
		[DllImport (Libs.Gtk)] static extern void gtk_print_settings_set_orientation (IntPtr settings, PageOrientation orientation);
	}

	/// <summary>Where a page is drawn (GtkPrintContext): its Cairo context and resolution.</summary>
	public class PrintContext : GLib.Object {

		public PrintContext (IntPtr raw) : base (raw) {}

		/// <summary>A new wrapper (with its own reference) of the page's Cairo context, in the context's units.</summary>
		public Cairo.Context CairoContext => new Cairo.Context (gtk_print_context_get_cairo_context (Handle), false);

		/// <summary>Device units per inch, horizontally.</summary>
		public double DpiX => gtk_print_context_get_dpi_x (Handle);

		/// <summary>The page's size in the operation's units.</summary>
		public double Width => gtk_print_context_get_width (Handle);

		public double Height => gtk_print_context_get_height (Handle);

		/// <summary>A new Pango layout set up for the page.</summary>
		public Pango.Layout CreatePangoLayout ()
		{
			return GetObject (gtk_print_context_create_pango_layout (Handle), true) as Pango.Layout;
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_print_context_get_cairo_context (IntPtr context);
		[DllImport (Libs.Gtk)] static extern double gtk_print_context_get_dpi_x (IntPtr context);
		[DllImport (Libs.Gtk)] static extern double gtk_print_context_get_width (IntPtr context);
		[DllImport (Libs.Gtk)] static extern double gtk_print_context_get_height (IntPtr context);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_print_context_create_pango_layout (IntPtr context);
	}

	/// <summary>
	/// A print job (GtkPrintOperation): Run shows the print dialog, prints, or exports to a PDF file
	/// (<see cref="ExportFilename"/>); each page is drawn by <see cref="OnDrawPage"/> (the "draw-page" signal).
	/// </summary>
	public class PrintOperation : GLib.Object {

		delegate void DrawPageHandler (object o, DrawPageArgs args);

		class DrawPageArgs : GLib.SignalArgs {
			public PrintContext Context => (PrintContext) Args [0];
			public int PageNr => (int) Args [1];
		}

		public PrintOperation () : base (gtk_print_operation_new ())
		{
			AddSignalHandler ("draw-page", new DrawPageHandler ((o, args) => OnDrawPage (args.Context, args.PageNr)));
			AddSignalHandler ("begin-print", new BeginPrintHandler ((o, args) => OnBeginPrint (args.Context)));
		}

		delegate void BeginPrintHandler (object o, BeginPrintArgs args);

		class BeginPrintArgs : GLib.SignalArgs {
			public PrintContext Context => (PrintContext) Args [0];
		}

		/// <summary>Before the first page: lays the job out on the context (e.g. sets NPages).</summary>
		protected virtual void OnBeginPrint (PrintContext context)
		{
		}

		public PageSetup DefaultPageSetup {
			get => GetObject (gtk_print_operation_get_default_page_setup (Handle)) as PageSetup;
			set => gtk_print_operation_set_default_page_setup (Handle, value?.Handle ?? IntPtr.Zero);
		}

		public PrintSettings PrintSettings {
			get => GetObject (gtk_print_operation_get_print_settings (Handle)) as PrintSettings;
			set => gtk_print_operation_set_print_settings (Handle, value?.Handle ?? IntPtr.Zero);
		}

		public int NPages {
			set => gtk_print_operation_set_n_pages (Handle, value);
		}

		/// <summary>The units the pages are laid out in.</summary>
		public Unit Unit {
			set => gtk_print_operation_set_unit (Handle, value);
		}

		/// <summary>The page's origin is the paper's corner, not the corner inside the paper's margins.</summary>
		public bool UseFullPage {
			set => gtk_print_operation_set_use_full_page (Handle, value);
		}

		/// <summary>The PDF file the Export action writes.</summary>
		public string ExportFilename {
			set => gtk_print_operation_set_export_filename (Handle, value);
		}

		/// <summary>Runs the job to its end (the dialog is modal to parent); Error when it failed.</summary>
		public PrintOperationResult Run (PrintOperationAction action, Window parent)
		{
			PrintOperationResult result = gtk_print_operation_run (Handle, action, parent?.Handle ?? IntPtr.Zero, out IntPtr error);
			if (error != IntPtr.Zero) {
				GLib.GException exception = new GLib.GException (error);
				Console.Error.WriteLine ("Print operation: " + exception.Message);
				return PrintOperationResult.Error;
			}
			return result;
		}

		/// <summary>Draws the page (from 0) on the context.</summary>
		protected virtual void OnDrawPage (PrintContext context, int pageNr)
		{
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_print_operation_new ();
		[DllImport (Libs.Gtk)] static extern void gtk_print_operation_set_default_page_setup (IntPtr op, IntPtr setup);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_print_operation_get_default_page_setup (IntPtr op);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_print_operation_get_print_settings (IntPtr op);
		[DllImport (Libs.Gtk)] static extern void gtk_print_operation_set_print_settings (IntPtr op, IntPtr settings);
		[DllImport (Libs.Gtk)] static extern void gtk_print_operation_set_n_pages (IntPtr op, int n_pages);
		[DllImport (Libs.Gtk)] static extern void gtk_print_operation_set_unit (IntPtr op, Unit unit);
		[DllImport (Libs.Gtk)] static extern void gtk_print_operation_set_use_full_page (IntPtr op, bool full_page);
		[DllImport (Libs.Gtk)] static extern void gtk_print_operation_set_export_filename (IntPtr op, [MarshalAs (UnmanagedType.LPUTF8Str)] string filename);
		[DllImport (Libs.Gtk)] static extern PrintOperationResult gtk_print_operation_run (IntPtr op, PrintOperationAction action, IntPtr parent, out IntPtr error);
	}

	/// <summary>A title that shows or hides its child (gtk_expander).</summary>
	public class Expander : Widget {

		public Expander (IntPtr raw) : base (raw) {}

		public Expander (string label)
		{
			if (GetType () == typeof (Expander))
				Raw = gtk_expander_new (label);
			else
				CreateNativeObject ();
		}

		public Widget LabelWidget {
			set { gtk_expander_set_label_widget (Handle, value?.Handle ?? IntPtr.Zero); }
		}

		public Widget Child {
			get { return GetProperty<Widget> ("child"); }
			set { gtk_expander_set_child (Handle, value?.Handle ?? IntPtr.Zero); }
		}

		public string Label {
			get { return GetProperty<string> ("label"); }
			set { gtk_expander_set_label (Handle, value); }
		}

		public bool Expanded {
			get { return gtk_expander_get_expanded (Handle); }
			set { gtk_expander_set_expanded (Handle, value); }
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_expander_new ([MarshalAs (UnmanagedType.LPUTF8Str)] string label);
		[DllImport (Libs.Gtk)] static extern void gtk_expander_set_label_widget (IntPtr expander, IntPtr label);
		[DllImport (Libs.Gtk)] static extern void gtk_expander_set_child (IntPtr expander, IntPtr child);
		[DllImport (Libs.Gtk)] static extern void gtk_expander_set_label (IntPtr expander, [MarshalAs (UnmanagedType.LPUTF8Str)] string label);
		[DllImport (Libs.Gtk)] static extern bool gtk_expander_get_expanded (IntPtr expander);
		[DllImport (Libs.Gtk)] static extern void gtk_expander_set_expanded (IntPtr expander, bool expanded);
	}

	public delegate void MotionHandler (object o, MotionArgs args);

	public class MotionArgs : GLib.SignalArgs {
		public double X => (double) Args [0];
		public double Y => (double) Args [1];
	}

	/// <summary>Tells where the pointer moves over the widget.</summary>
	public class EventControllerMotion : EventController {

		public EventControllerMotion (IntPtr raw) : base (raw) {}

		public EventControllerMotion () : base (gtk_event_controller_motion_new ()) {}

		public event MotionHandler Motion {
			add { AddSignalHandler ("motion", value); }
			remove { RemoveSignalHandler ("motion", value); }
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_event_controller_motion_new ();
	}

	public delegate void RowSelectedHandler (object o, RowSelectedArgs args);

	public class RowSelectedArgs : GLib.SignalArgs {
		public ListBoxRow Row => Args [0] as ListBoxRow;
	}
}

namespace Gtk {

	/// <summary>A slider over an adjustment (gtk_scale).</summary>
	public class Scale : Widget {

		public Scale (System.IntPtr raw) : base (raw) {}

		public Scale (Orientation orientation, Adjustment adjustment)
		{
			Raw = gtk_scale_new (orientation, adjustment?.Handle ?? System.IntPtr.Zero);
		}

		public bool DrawValue {
			get { return GetProperty<bool> ("draw-value"); }
			set { SetProperty ("draw-value", value); }
		}

		[System.Runtime.InteropServices.DllImport (Libs.Gtk)] static extern System.IntPtr gtk_scale_new (Orientation orientation, System.IntPtr adjustment);
	}

	/// <summary>A button that pops its popover up (gtk_menu_button).</summary>
	public class MenuButton : Widget {

		public MenuButton (System.IntPtr raw) : base (raw) {}

		public MenuButton ()
		{
			Raw = gtk_menu_button_new ();
		}

		public Widget Child {
			set { SetProperty ("child", value); }
		}

		public Popover Popover {
			set { SetProperty ("popover", value); }
		}

		[System.Runtime.InteropServices.DllImport (Libs.Gtk)] static extern System.IntPtr gtk_menu_button_new ();
	}
}
