using System;
using Gtk;
using Warehouse.Business;
using Warehouse.Component;

namespace Warehouse.AxisWidgets
{
	/// <summary>
	/// A touch dialog: a heading, the content and a row of buttons (<see cref="hButtons"/>) that ends
	/// with <see cref="HideButton"/> (cancel) and <see cref="OptionsButton"/> (accept), drawn by the
	/// theme (<see cref="AxisTheme.DrawOptionsWindow"/>). <see cref="Run"/> shows it modal until a
	/// button, <see cref="KillWindow"/> or the window manager closes it, and returns
	/// <see cref="Result"/>.
	/// </summary>
	public class AxisWindow : AxisSyntheticWindow
	{
		readonly Label heading;
		/// <summary>The button row; callers may pack more buttons into it.</summary>
		public readonly Box hButtons;
		GLib.MainLoop loop;
		bool killedInRun;

		protected AxisWindow (IntPtr raw) : base (raw)
		{
		}

		/// <summary>
		/// A dialog named <paramref name="name"/> around <paramref name="content"/>; width and height
		/// of -1 leave the size to the content. A rounded window is drawn with transparent corners.
		/// </summary>
		public AxisWindow (Widget content, string name, WindowType type = WindowType.Toplevel, bool rounded = false, int width = -1, int height = -1)
			: base (type)
		{
			Name = name;
			IsRounded = rounded;
			Decorated = false;
			SetDefaultSize (width, height);
			// The theme paints the window, so its text takes the theme's ink rather than GTK's.
			CssHelper.SetForegroundCss (this, StateType.Normal, AxisColorScheme.GetGdkColor (AxisTheme.DefaultTheme.LabelInk));

			heading = new Label { Xalign = 0, Visible = false };
			CssHelper.SetFontCss (heading, ExtraFonts.FromString ("Bold 16"));
			CssHelper.SetForegroundCss (heading, StateType.Normal, AxisColorScheme.GetGdkColor (AxisTheme.DefaultTheme.LabelInk));

			HideButton = new AxisButton (Translator.GetString ("Cancel")) { Kind = AxisButtonKind.SheetSecondary, DrawBackground = true };
			HideButton.SetSizeRequest (120, 48);
			HideButton.Clicked += (o, e) => Respond (AxisDialogResult.Canceled);
			OptionsButton = new AxisButton (Translator.GetString ("OK")) { Kind = AxisButtonKind.SheetPrimary, DrawBackground = true };
			OptionsButton.SetSizeRequest (120, 48);
			OptionsButton.Clicked += (o, e) => Respond (AxisDialogResult.Accepted);
			hButtons = new Box (Orientation.Horizontal, 8) { Halign = Align.End };
			hButtons.Append (HideButton);
			hButtons.Append (OptionsButton);

			Box root = new Box (Orientation.Vertical, 12) { MarginTop = 16, MarginBottom = 16, MarginStart = 16, MarginEnd = 16 };
			root.Append (heading);
			content.Vexpand = true;
			root.Append (content);
			root.Append (hButtons);
			Child = root;

			CloseRequest += (o, args) => {
				Respond (AxisDialogResult.Canceled);
				args.RetVal = true;
			};
			AddNotification ("is-active", (o, args) => {
				if (CloseOnLoseFocus && loop != null && !IsActive)
					Respond (AxisDialogResult.Canceled);
			});
		}

		/// <summary>The title over the content; empty hides it.</summary>
		public string Heading {
			get { return heading.Text; }
			set {
				heading.Text = value ?? string.Empty;
				heading.Visible = !string.IsNullOrEmpty (value);
				Title = heading.Text;
			}
		}

		/// <summary>Accepts: <see cref="Result"/> becomes Accepted and <see cref="Run"/> returns.</summary>
		public AxisButton OptionsButton { get; }

		/// <summary>Cancels: <see cref="Result"/> becomes Canceled and <see cref="Run"/> returns.</summary>
		public AxisButton HideButton { get; }

		/// <summary>
		/// How the dialog was left. <see cref="Run"/> does not reset it, so a caller that runs the
		/// dialog again sets it first.
		/// </summary>
		public AxisDialogResult Result { get; set; }

		public bool IsRounded { get; }

		/// <summary>The dialog cancels itself when another window takes the focus.</summary>
		public bool CloseOnLoseFocus { get; set; }

		/// <summary>
		/// Shows the dialog modal and waits until it is left; then hides it, or destroys it when
		/// <paramref name="kill"/>, unless <see cref="KillWindow"/> ended the wait (the dialog may have been
		/// shown again since, as a dialog hidden while the user picks something is). Returns <see cref="Result"/>.
		/// </summary>
		public AxisDialogResult Run (bool kill = false)
		{
			loop = new GLib.MainLoop ();
			killedInRun = false;
			Modal = true;
			Present ();
			loop.Run ();
			loop = null;
			if (!killedInRun)
				KillWindow (kill);
			return Result;
		}

		/// <summary>Ends <see cref="Run"/> and hides the dialog, or destroys it when <paramref name="destroy"/>.</summary>
		public void KillWindow (bool destroy)
		{
			killedInRun = loop != null;
			loop?.Quit ();
			Hide ();
			if (destroy)
				Destroy ();
		}

		void Respond (AxisDialogResult result)
		{
			Result = result;
			loop?.Quit ();
		}

		protected override bool OnDrawn (Cairo.Context cr)
		{
			AxisTheme.DefaultTheme.DrawOptionsWindow (cr, new Cairo.Rectangle (0, 0, Width, Height), 1, this);
			return false;
		}
	}
}
