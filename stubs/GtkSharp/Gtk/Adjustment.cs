// Stand-in for the binding's Gtk.Adjustment (see GtkSharp.csproj): a value within a range, as scrolled windows keep them.
namespace Gtk {

	using System;

	public class Adjustment : GLib.Object {

		public Adjustment (IntPtr raw) : base (raw) {}

		public event EventHandler ValueChanged {
			add { AddSignalHandler ("value-changed", value); }
			remove { RemoveSignalHandler ("value-changed", value); }
		}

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
