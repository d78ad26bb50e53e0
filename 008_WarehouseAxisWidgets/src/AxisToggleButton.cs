using System;
using Gtk;

namespace Warehouse.AxisWidgets
{
	/// <summary>
	/// A themed button that stays down: each click on the enabled button flips <see cref="Toggled"/>.
	/// </summary>
	public class AxisToggleButton : AxisBaseButton
	{
		bool toggled;

		public AxisToggleButton (IntPtr raw) : base (raw)
		{
		}

		public AxisToggleButton (string label) : this (null, label)
		{
		}

		public AxisToggleButton (Widget image) : this (image, null)
		{
		}

		public AxisToggleButton (Widget image, string label) : base (image, label)
		{
			base.Clicked += (o, e) => {
				if (Enabled)
					Toggled = !Toggled;
			};
		}

		/// <summary>Raised whenever <see cref="Toggled"/> changes, by a click or by code.</summary>
		public event EventHandler ToggledChanged;

		public bool Toggled {
			get { return toggled; }
			set {
				if (toggled == value)
					return;
				toggled = value;
				QueueDraw ();
				ToggledChanged?.Invoke (this, EventArgs.Empty);
			}
		}

		protected override bool IsToggled => toggled;
	}
}
