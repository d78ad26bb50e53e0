// Stand-in for the binding's Gtk.Calendar (see GtkSharp.csproj): GtkCalendar, a month to pick a day from.
namespace Gtk {

	using System;
	using System.Runtime.InteropServices;

	public class Calendar : Widget {

		public Calendar (IntPtr raw) : base (raw) {}

		public Calendar ()
		{
			if (GetType () == typeof (Calendar))
				Raw = gtk_calendar_new ();
			else
				CreateNativeObject ();
		}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_calendar_get_type ());
			}
		}

		/// <summary>The selected day (GTK counts months from 0).</summary>
		public DateTime Date {
			get { return new DateTime (GetProperty<int> ("year"), GetProperty<int> ("month") + 1, GetProperty<int> ("day")); }
			set {
				SetProperty ("day", 1);
				SetProperty ("year", value.Year);
				SetProperty ("month", value.Month - 1);
				SetProperty ("day", value.Day);
			}
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_calendar_get_type ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_calendar_new ();
	}
}
