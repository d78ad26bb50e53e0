using System;
using Gtk;

namespace Warehouse.AxisWidgets
{
	/// <summary>
	/// A rounded card around its child, painted (on the AxisWeb theme) in the colour of the surface
	/// it is on: the card colour, or the ticket, ticket band or chrome colour once
	/// <see cref="AxisSurfaces.Set"/> tags it or a parent.
	/// </summary>
	public partial class AxisGroup : Box
	{
		const double Radius = 12;

		Label caption;

		public AxisGroup (IntPtr raw) : base (raw)
		{
		}

		public AxisGroup () : base (Orientation.Vertical, 0)
		{
		}

		/// <summary>Whatever the caller keeps with the group.</summary>
		public object CustomData { get; set; }

		/// <summary>The first child under the caption; setting it replaces that child.</summary>
		public Widget Child {
			get {
				Widget child = FirstChild;
				while (child != null && (child == caption || child == headerWidget))
					child = child.NextSibling;
				return child;
			}
			set {
				if (Child != null)
					Remove (Child);
				if (value != null)
					Add (value);
			}
		}

		/// <summary>The caption over the child; shown once set.</summary>
		public string Label {
			get { return caption?.Text ?? string.Empty; }
			set { Caption ().Text = value; }
		}

		public string Markup {
			set { Caption ().Markup = value; }
		}

		Label Caption ()
		{
			if (caption == null) {
				caption = new Label { Xalign = 0, MarginStart = 8, MarginTop = 4 };
				Prepend (caption);
			}
			return caption;
		}

		/// <summary>The child fills the group.</summary>
		public override void Add (Widget widget)
		{
			PackStart (widget, true, true, 0);
		}

		/// <summary>
		/// Redraws the widget and everything under it, so groups and buttons paint the surface set on
		/// one of their parents.
		/// </summary>
		public static void RefreshTree (Widget widget)
		{
			widget.QueueDraw ();
			for (Widget child = widget.FirstChild; child != null; child = child.NextSibling)
				RefreshTree (child);
		}

		protected override bool OnDrawn (Cairo.Context cr)
		{
			if (!(AxisTheme.DefaultTheme is AxisThemeAxisWeb theme))
				return false;
			AxisWebPalette p = theme.Palette;
			Cairo.Color fill = AxisSurfaces.Of (this) switch {
				AxisSurface.Ticket => p.Ticket,
				AxisSurface.TicketBand => p.TicketBand,
				AxisSurface.Chrome => p.Chrome,
				_ => p.Card
			};
			AxisThemeAxisWeb.RoundedRect (cr, 0, 0, Width, Height, Radius);
			cr.Color = fill;
			cr.Fill ();
			return false;
		}
	}
}
