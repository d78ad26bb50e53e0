using Gtk;

namespace Warehouse.Presentation
{
	/// <summary>
	/// A page of the settings dialog ("/Warehouse/Presentation/Settings"), lowest priority first;
	/// the one widget added to it fills it.
	/// </summary>
	public abstract class SettingsPage : Box
	{
		protected SettingsPage () : base (Orientation.Vertical, 0)
		{
		}

		/// <summary>The widget on the page's tab.</summary>
		public abstract Widget PageLabel { get; }

		public abstract int Priority { get; }

		/// <summary>Called as the dialog opens.</summary>
		public virtual void LoadSettings ()
		{
		}

		/// <summary>Keeps what the page shows; false keeps the dialog open.</summary>
		public abstract bool SaveSettings ();

		public override void Add (Widget widget)
		{
			PackStart (widget, true, true, 0);
		}
	}
}
