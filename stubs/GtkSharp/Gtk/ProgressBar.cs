using System;
using System.Runtime.InteropServices;

namespace Gtk {

	/// <summary>
	/// Shows how far a task has got (gtk_progress_bar).
	/// </summary>
	public class ProgressBar : Widget {

		public ProgressBar (IntPtr raw) : base (raw) {}

		public ProgressBar ()
		{
			if (GetType () == typeof (ProgressBar))
				Raw = gtk_progress_bar_new ();
			else
				CreateNativeObject ();
		}

		/// <summary>The part done, from 0 to 1.</summary>
		public double Fraction {
			get { return gtk_progress_bar_get_fraction (Handle); }
			set { gtk_progress_bar_set_fraction (Handle, value); }
		}

		public string Text {
			get { return GetProperty<string> ("text"); }
			set { gtk_progress_bar_set_text (Handle, value); }
		}

		public bool ShowText {
			get { return GetProperty<bool> ("show-text"); }
			set { gtk_progress_bar_set_show_text (Handle, value); }
		}

		public void Pulse ()
		{
			gtk_progress_bar_pulse (Handle);
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_progress_bar_new ();
		[DllImport (Libs.Gtk)] static extern double gtk_progress_bar_get_fraction (IntPtr bar);
		[DllImport (Libs.Gtk)] static extern void gtk_progress_bar_set_fraction (IntPtr bar, double fraction);
		[DllImport (Libs.Gtk)] static extern void gtk_progress_bar_set_text (IntPtr bar, [MarshalAs (UnmanagedType.LPUTF8Str)] string text);
		[DllImport (Libs.Gtk)] static extern void gtk_progress_bar_set_show_text (IntPtr bar, bool show);
		[DllImport (Libs.Gtk)] static extern void gtk_progress_bar_pulse (IntPtr bar);
	}

}
