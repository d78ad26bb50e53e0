/*
 * Holds a process-wide default theme plus overridable ink, background and drawing hooks, and the
 * base draw methods do nothing. DefaultTheme lazily builds an AxisThemeAxisWeb with the Light
 * palette on the classic interface theme and the Dark palette otherwise. Every AxisTheme instance
 * listens for a change to that setting and clears the cached default, so the next read rebuilds
 * it.
 */
using System.ComponentModel;
using Gtk;

namespace Warehouse.AxisWidgets
{
	public class AxisTheme
	{
		private static AxisTheme defaultTheme;

		public AxisColorScheme ColorScheme = new AxisColorScheme (new Cairo.Color (0.55, 0.56, 0.57));

		public AxisTheme ()
		{
			Warehouse.Business.BusinessDomain.AppConfiguration.PropertyChanged +=
                new PropertyChangedEventHandler(AppConfiguration_PropertyChanged);
		}

		void AppConfiguration_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "UseClasicIntefaceTheme")
			{
				// Only the cache is cleared here; the replacement with the matching palette is
				// built on the next DefaultTheme read.
				defaultTheme = null;
			}
		}

		public static AxisTheme DefaultTheme
		{
			get
			{
				if (defaultTheme == null)
				{
					defaultTheme = new AxisThemeAxisWeb(Warehouse.Business.BusinessDomain.AppConfiguration.UseClasicIntefaceTheme ? AxisWebPalette.Light : AxisWebPalette.Dark);
				}
				return defaultTheme;
			}
		}

		public enum ButtonState
		{
			Normal,
			Hover,
			Pressed,
			Toogled
		}

		// Ink: black on the classic theme, white otherwise.
		public virtual Cairo.Color LabelInk => Warehouse.Business.BusinessDomain.AppConfiguration.UseClasicIntefaceTheme
			? new Cairo.Color (0.0, 0.0, 0.0)
			: new Cairo.Color (1.0, 1.0, 1.0);
		/// <summary>
		/// Same as LabelInk unless a subclass overrides it.
		/// </summary>
		public virtual Cairo.Color TicketInk => LabelInk;
		public virtual Cairo.Color PageBackground => new Cairo.Color (0.25, 0.25, 0.25);

		/// <summary>
		/// The base theme ignores the widget and converts LabelInk to a Gdk color.
		/// </summary>
		public virtual Gdk.Color LabelInkFor (AxisBaseButton widget) => AxisColorScheme.GetGdkColor (LabelInk);

		/// <summary>Any extra drawing over a button's fill. No-op on the base
		/// theme.</summary>
		public virtual void DrawCardOverlay (Cairo.Context cr, Cairo.Rectangle r, AxisBaseButton widget) { }

		public virtual void DrawKeyShortcut (Cairo.Context cr, Cairo.Point reference, double horizontalAlign, double verticalAlign, Pango.Layout layout) { }

		public virtual void DrawOptionsWindow (Cairo.Context cr, Cairo.Rectangle r, double lineWidth, AxisSyntheticWindow w) { }

		public virtual void DrawButton (Cairo.Context cr, Cairo.Rectangle bodyAllocation, ButtonState state, double roundSize, double lineWidth, double arrowSize, double arrowPadding, bool drawSeparator, AxisBaseButton widget) { }
	}
}
