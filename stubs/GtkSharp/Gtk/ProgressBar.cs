using System;
using System.Runtime.InteropServices;

namespace Gtk {

	/// <summary>
	/// A bar that shows how much of a job is done (gtk_progress_bar).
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

		public double Fraction {
			get { return GetProperty<double> ("fraction"); }
			set { SetProperty ("fraction", value); }
		}

		public string Text {
			get { return GetProperty<string> ("text"); }
			set { SetProperty ("text", value); }
		}

		public bool ShowText {
			get { return GetProperty<bool> ("show-text"); }
			set { SetProperty ("show-text", value); }
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_progress_bar_new ();
	}
}
