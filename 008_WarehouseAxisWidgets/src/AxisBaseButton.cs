using System;
using Gtk;
using Warehouse.Component;

namespace Warehouse.AxisWidgets
{
	/// <summary>
	/// A touch button that the current theme draws (<see cref="AxisTheme.DrawButton"/>, then
	/// <see cref="AxisTheme.DrawCardOverlay"/>) under its image and label. <see cref="Kind"/> picks
	/// the theme's fill and the label's ink; <see cref="CustomWidget"/> replaces the image and label.
	/// </summary>
	public class AxisBaseButton : Button
	{
		const double RoundSize = 5;

		static CssProvider css;

		public readonly Label lbl;
		readonly Box content;
		Widget image;
		Widget customWidget;
		PositionType imagePosition = PositionType.Left;
		Gdk.Color? ink;

		AxisButtonKind kind;
		bool selected, enabled = true, drawBackground, opaqueBackground;
		string caption, trailing, glyph, footer;
		bool footerDanger;

		protected AxisBaseButton (IntPtr raw) : base (raw)
		{
		}

		protected AxisBaseButton (Widget image, string label)
		{
			// GTK's own frame, fill and padding are dropped: the theme paints the button.
			if (css == null) {
				css = new CssProvider ();
				css.LoadFromData ("button.axis-button { background: none; border: none; box-shadow: none; outline: none; padding: 2px; min-width: 0; min-height: 0; }");
			}
			AddCssClass ("axis-button");
			StyleContext.AddProvider (css, 600);

			content = new Box (Orientation.Horizontal, 4) { Halign = Align.Center, Valign = Align.Center };
			lbl = new Label (label) { Visible = !string.IsNullOrEmpty (label) };
			Child = content;
			this.image = image;
			LayOut ();
			StateFlagsChanged += (o, e) => QueueDraw ();
		}

		public Label GtkLabel => lbl;

		/// <summary>The label's text; an empty text hides the label.</summary>
		public new string Label {
			get { return lbl.Text; }
			set {
				lbl.Text = value ?? string.Empty;
				lbl.Visible = !string.IsNullOrEmpty (value) && customWidget == null;
			}
		}

		public Widget Image {
			get { return image; }
			set { image = value; LayOut (); }
		}

		/// <summary>Where the image sits beside the label.</summary>
		public PositionType ImagePosition {
			get { return imagePosition; }
			set { imagePosition = value; LayOut (); }
		}

		/// <summary>Shown in place of the image and the label; null brings them back.</summary>
		public Widget CustomWidget {
			get { return customWidget; }
			set { customWidget = value; LayOut (); }
		}

		/// <summary>Whatever the caller keeps with the button.</summary>
		public object CustomData { get; set; }

		public AxisButtonKind Kind { get { return kind; } set { kind = value; QueueDraw (); } }

		public bool Selected { get { return selected; } set { selected = value; QueueDraw (); } }

		/// <summary>A disabled button is drawn faded and ignores clicks, but still shows its tooltip.</summary>
		public bool Enabled { get { return enabled; } set { enabled = value; QueueDraw (); } }

		/// <summary>Without a background only a pressed, hovered or toggled button is filled.</summary>
		public bool DrawBackground { get { return drawBackground; } set { drawBackground = value; QueueDraw (); } }

		public bool OpaqueBackground { get { return opaqueBackground; } set { opaqueBackground = value; QueueDraw (); } }

		public AxisGroupStyle GroupStyle { get; set; }

		/// <summary>The item card's code, over its top left.</summary>
		public string Caption { get { return caption; } set { caption = value; QueueDraw (); } }

		/// <summary>The item card's price, over its top right.</summary>
		public string Trailing { get { return trailing; } set { trailing = value; QueueDraw (); } }

		/// <summary>A short sign drawn large on an item card or in a tile's disc when there is no image.</summary>
		public string Glyph { get { return glyph; } set { glyph = value; QueueDraw (); } }

		/// <summary>The item card's bottom line, e.g. the quantity in stock.</summary>
		public string Footer { get { return footer; } set { footer = value; QueueDraw (); } }

		public bool FooterDanger { get { return footerDanger; } set { footerDanger = value; QueueDraw (); } }

		protected virtual bool IsToggled => false;

		/// <summary>The size of the drop-down arrow at the button's end; 0 draws none.</summary>
		protected virtual double ArrowSize => 0;

		protected const double ArrowPadding = 6;

		AxisTheme.ButtonState State {
			get {
				StateFlags flags = StateFlags;
				if ((flags & StateFlags.Active) != 0)
					return AxisTheme.ButtonState.Pressed;
				if (IsToggled)
					return AxisTheme.ButtonState.Toogled;
				if ((flags & StateFlags.Prelight) != 0)
					return AxisTheme.ButtonState.Hover;
				return AxisTheme.ButtonState.Normal;
			}
		}

		void LayOut ()
		{
			foreach (Widget child in content.Children)
				content.Remove (child);
			if (customWidget != null) {
				content.Append (customWidget);
				return;
			}
			bool vertical = imagePosition == PositionType.Top || imagePosition == PositionType.Bottom;
			content.Orientation = vertical ? Orientation.Vertical : Orientation.Horizontal;
			bool imageFirst = imagePosition == PositionType.Left || imagePosition == PositionType.Top;
			if (image != null && imageFirst)
				content.Append (image);
			content.Append (lbl);
			if (image != null && !imageFirst)
				content.Append (image);
			lbl.Visible = !string.IsNullOrEmpty (lbl.Text);
		}

		protected override bool OnDrawn (Cairo.Context cr)
		{
			AxisTheme theme = AxisTheme.DefaultTheme;
			var body = new Cairo.Rectangle (0, 0, Width, Height);
			theme.DrawButton (cr, body, State, RoundSize, 1, ArrowSize, ArrowPadding, ArrowSize > 0, this);
			theme.DrawCardOverlay (cr, body, this);

			// The label takes the ink the theme gives for the fill; markup with its own colour
			// still wins.
			Gdk.Color labelInk = theme.LabelInkFor (this);
			if (!ink.Equals (labelInk)) {
				ink = labelInk;
				CssHelper.SetForegroundCss (lbl, StateType.Normal, labelInk);
			}
			return false;
		}
	}
}
