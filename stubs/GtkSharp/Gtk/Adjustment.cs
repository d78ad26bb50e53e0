// Stand-in for the binding's Gtk.Adjustment (see GtkSharp.csproj): a value within a range, as scrolled windows keep them.
namespace Gtk {

	using System;

	public class Adjustment : GLib.Object {

		public Adjustment (IntPtr raw) : base (raw) {}

		public Adjustment (double value, double lower, double upper, double stepIncrement, double pageIncrement, double pageSize)
			: base (gtk_adjustment_new (value, lower, upper, stepIncrement, pageIncrement, pageSize)) {}

		/// <summary>
		/// Lower, Upper and PageSize are read-only in this stub, while the binding's Adjustment can
		/// also set them.
		/// </summary>
		public double Lower {
			get { return GetProperty<double> ("lower"); }
		}

		public event EventHandler ValueChanged {
			add { AddSignalHandler ("value-changed", value); }
			remove { RemoveSignalHandler ("value-changed", value); }
		}

		[System.Runtime.InteropServices.DllImport (Libs.Gtk)]
		static extern IntPtr gtk_adjustment_new (double value, double lower, double upper, double step_increment, double page_increment, double page_size);
		public event EventHandler Changed {
			add { AddSignalHandler ("changed", value); }
			remove { RemoveSignalHandler ("changed", value); }
		}

		public double Value {
			get { return GetProperty<double> ("value"); }
			set { SetProperty ("value", value); }
		}

		public double Upper {
			get { return GetProperty<double> ("upper"); }
		}

		public double PageSize {
			get { return GetProperty<double> ("page-size"); }
		}
	}
}
