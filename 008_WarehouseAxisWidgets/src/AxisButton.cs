using System;
using Gtk;

namespace Warehouse.AxisWidgets
{
	/// <summary>
	/// A themed push button with an image and/or a label. Its click events are raised only while
	/// it is <see cref="AxisBaseButton.Enabled"/>.
	/// </summary>
	public class AxisButton : AxisBaseButton
	{
		EventHandler longClicked, rightClicked, middleClicked;

		public AxisButton (IntPtr raw) : base (raw)
		{
		}

		public AxisButton () : this (null, null)
		{
		}

		public AxisButton (string label) : this (null, label)
		{
		}

		public AxisButton (Widget image) : this (image, null)
		{
		}

		public AxisButton (Widget image, string label) : base (image, label)
		{
			base.Clicked += (o, e) => {
				if (Enabled)
					Clicked?.Invoke (this, EventArgs.Empty);
			};
		}

		/// <summary>A click (or <see cref="Button.Click"/>) on the enabled button.</summary>
		public new event EventHandler Clicked;

		/// <summary>A press held on the button; it then raises no <see cref="Clicked"/>.</summary>
		public event EventHandler LongClicked {
			add {
				if (longClicked == null) {
					GestureLongPress press = new GestureLongPress ();
					press.Pressed += OnLongPressed;
					AddController (press);
				}
				longClicked += value;
			}
			remove { longClicked -= value; }
		}

		public event EventHandler RightClicked {
			add {
				if (rightClicked == null)
					WatchButton (3);
				rightClicked += value;
			}
			remove { rightClicked -= value; }
		}

		public event EventHandler MiddleClicked {
			add {
				if (middleClicked == null)
					WatchButton (2);
				middleClicked += value;
			}
			remove { middleClicked -= value; }
		}

		void WatchButton (uint button)
		{
			GestureClick click = new GestureClick { Button = button };
			click.Released += OnReleased;
			AddController (click);
		}

		// The handlers are static and find the button through their gesture, so the gesture (which
		// the button holds) does not hold the button's wrapper.
		static void OnLongPressed (object o, EventArgs args)
		{
			Gesture press = (Gesture) o;
			press.Claim ();
			if (press.Widget is AxisButton button && button.Enabled)
				button.longClicked?.Invoke (button, EventArgs.Empty);
		}

		static void OnReleased (object o, ReleasedArgs args)
		{
			GestureClick click = (GestureClick) o;
			if (click.Widget is AxisButton button && button.Enabled)
				(click.CurrentButton == 2 ? button.middleClicked : button.rightClicked)?.Invoke (button, EventArgs.Empty);
		}
	}
}
