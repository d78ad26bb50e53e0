using System;
using Gtk;
using Warehouse.Component;

namespace Warehouse.AxisWidgets
{
	/// <summary>
	/// A themed push button with an image and/or a label. Its click events are raised only while
	/// it is <see cref="AxisBaseButton.Enabled"/>.
	/// </summary>
	public class AxisButton : AxisBaseButton
	{
		EventHandler longClicked, rightClicked, middleClicked;
		Menu dropDownMenu;
		static CssProvider menuCss;
		GestureClick pressWatch;
		double pressX = -1;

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
				double x = pressX;
				pressX = -1;
				if (dropDownMenu != null && (Enabled ? x >= Width - ArrowSize - 2 * ArrowPadding : ShowPopupOnDisable))
					dropDownMenu.PopupAtWidget (this);
				else if (Enabled)
					Clicked?.Invoke (this, EventArgs.Empty);
			};
		}

		/// <summary>
		/// A menu that a click on the arrow at the button's end pops up (the rest of the button
		/// still clicks), or a click anywhere on the disabled button with <see cref="ShowPopupOnDisable"/>.
		/// </summary>
		public Menu DropDownMenu {
			get { return dropDownMenu; }
			set {
				dropDownMenu = value;
				// GTK's popup is white: the menu takes the card colour and ink of the theme, on which its buttons read.
				if (menuCss == null && AxisTheme.DefaultTheme is AxisThemeAxisWeb web) {
					menuCss = new CssProvider ();
					menuCss.LoadFromData ($"popover.axis-menu > contents {{ background-color: {CssHelper.ToCss (AxisWebPalette.ToGdk (web.Palette.Card))}; color: {CssHelper.ToCss (AxisWebPalette.ToGdk (web.Palette.Ink))}; }}");
					StyleContext.AddProviderForDisplay (Gdk.Display.Default, menuCss, 600);
				}
				value?.AddCssClass ("axis-menu");
				if (pressWatch == null) {
					pressWatch = new GestureClick { Button = 1, PropagationPhase = PropagationPhase.Capture };
					pressWatch.Pressed += OnPressed;
					AddController (pressWatch);
				}
				QueueDraw ();
			}
		}

		public bool ShowPopupOnDisable { get; set; }

		/// <summary>A click from code: with <paramref name="direct"/>, raises <see cref="Clicked"/> on the enabled button whatever its drop-down; else as a click on it.</summary>
		public void Click (bool direct)
		{
			if (!direct)
				Click ();
			else if (Enabled)
				Clicked?.Invoke (this, EventArgs.Empty);
		}

		/// <summary>GTK 3's border width: the space around the button.</summary>
		public uint BorderWidth {
			get { return (uint) MarginTop; }
			set { MarginTop = MarginBottom = MarginStart = MarginEnd = (int) value; }
		}

		protected override double ArrowSize => dropDownMenu == null ? 0 : 12;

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

		static void OnPressed (object o, PressedArgs args)
		{
			if (((GestureClick) o).Widget is AxisButton button)
				button.pressX = args.X;
		}

		static void OnReleased (object o, ReleasedArgs args)
		{
			GestureClick click = (GestureClick) o;
			if (click.Widget is AxisButton button && button.Enabled)
				(click.CurrentButton == 2 ? button.middleClicked : button.rightClicked)?.Invoke (button, EventArgs.Empty);
		}
	}
}
