using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using Gtk;

namespace Warehouse.Component
{
	/// <summary>
	/// Styles one widget through CSS. Each widget gets one provider of its own, which holds every
	/// property set on it so far, per state; setting a property again replaces its value.
	/// </summary>
	public static class CssHelper
	{
		/// <summary>Above the application's CSS (600), so the widget's own values win.</summary>
		const uint Priority = 650;

		class WidgetCss
		{
			public readonly CssProvider Provider = new CssProvider ();
			public readonly SortedDictionary<StateType, SortedDictionary<string, string>> States = new SortedDictionary<StateType, SortedDictionary<string, string>> ();
		}

		static readonly ConditionalWeakTable<Widget, WidgetCss> styles = new ConditionalWeakTable<Widget, WidgetCss> ();

		/// <summary>Sets a CSS property of the widget in a state, e.g. ("color", "#FFFFFF").</summary>
		public static void SetCss (Widget widget, StateType state, string property, string value)
		{
			WidgetCss css;
			if (!styles.TryGetValue (widget, out css)) {
				css = new WidgetCss ();
				styles.Add (widget, css);
				widget.StyleContext.AddProvider (css.Provider, Priority);
			}
			SortedDictionary<string, string> properties;
			if (!css.States.TryGetValue (state, out properties))
				css.States [state] = properties = new SortedDictionary<string, string> ();
			properties [property] = value;

			StringBuilder text = new StringBuilder ();
			foreach (KeyValuePair<StateType, SortedDictionary<string, string>> s in css.States) {
				text.Append ('*').Append (Selector (s.Key)).Append (" {");
				foreach (KeyValuePair<string, string> p in s.Value)
					text.Append (' ').Append (p.Key).Append (": ").Append (p.Value).Append (';');
				text.Append (" }\n");
			}
			css.Provider.LoadFromData (text.ToString ());
		}

		/// <summary>The widget's font (inherited by its children, e.g. a button's label).</summary>
		public static void SetFontCss (this Widget widget, Pango.FontDescription font)
		{
			if (font.Family != null)
				SetCss (widget, StateType.Normal, "font-family", font.Family);
			if (font.Size > 0)
				SetCss (widget, StateType.Normal, "font-size", ((double) font.Size / Pango.Scale.PangoScale).ToString (CultureInfo.InvariantCulture) + "pt");
			SetCss (widget, StateType.Normal, "font-weight", ((int) font.Weight).ToString ());
			SetCss (widget, StateType.Normal, "font-style", font.Style.ToString ().ToLowerInvariant ());
		}

		public static void SetBackgroundCss (Widget widget, StateType state, Gdk.Color color)
		{
			SetCss (widget, state, "background-image", "none");
			SetCss (widget, state, "background-color", ToCss (color));
		}

		public static void SetForegroundCss (this Widget widget, StateType state, Gdk.Color color)
		{
			SetCss (widget, state, "color", ToCss (color));
		}

		/// <summary>The colour as CSS "#RRGGBB" (the high byte of each 16-bit channel).</summary>
		public static string ToCss (Gdk.Color color)
		{
			return $"#{color.Red >> 8:X2}{color.Green >> 8:X2}{color.Blue >> 8:X2}";
		}

		static string Selector (StateType state)
		{
			switch (state) {
			case StateType.Active:
				return ":active";
			case StateType.Prelight:
				return ":hover";
			case StateType.Selected:
				return ":selected";
			case StateType.Insensitive:
				return ":disabled";
			case StateType.Inconsistent:
				return ":indeterminate";
			case StateType.Focused:
				return ":focus";
			default:
				return string.Empty;
			}
		}
	}
}
