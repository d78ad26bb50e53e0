/*
 * Builds the kitchen display stylesheet and installs it on the default GDK display through a
 * single CssProvider. ApplyTheme reads whether AppStyle's palette is dark and creates and
 * registers the provider on first use. It reloads the provider only when the dark flag differs
 * from the last one loaded. BuildCss picks a 19-entry light or dark colour list and joins fixed
 * CSS fragments, a repeated root string, the font fallback and colours by index into one string.
 */
using System.Text;
using Gtk;
using Localization;
using Warehouse.Component;

namespace App.KitchenDisplay
{
	internal static class ThemeManager
	{
		/// <summary>
		/// BuildCss takes its root string from GetString85, not from this constant.
		/// </summary>
		public const string Root = "kds";

		/// <summary>
		/// Created once and registered once; later theme changes reload this same provider instead
		/// of stacking new ones on the display.
		/// </summary>
		private static CssProvider provider;
		/// <summary>
		/// Null until the first load; afterwards it records which palette the provider currently
		/// holds.
		/// </summary>
		private static bool? loadedDark;

		public static void ApplyTheme ()
		{
			Gdk.Display display = Gdk.Display.Default;
			// With no default display there is nothing to attach to. Provider stays unset, so a
			// later call can try again.
			if (display == null)
				return;

			bool dark = AppStyle.Palette.IsDark;
			// Skips the reload when the palette hasn't changed. Two calls while light make the
			// second a no-op, while a switch to dark falls through and reloads.
			if (provider != null && loadedDark == dark)
				return;

			if (provider == null) {
				provider = new CssProvider ();
				// GTK's application priority is 600 and its user priority is 800, so 601 ranks
				// these rules just above other application-level providers and below user ones.
				StyleContext.AddProviderForDisplay (display, provider, 601u);
			}

			// LoadFromData replaces the provider's previous contents, so a palette switch swaps
			// the whole sheet in place.
			provider.LoadFromData (BuildCss (dark));
			// Recorded only after a successful load, so an exception in BuildCss or in loading
			// leaves the previous flag.
			loadedDark = dark;
		}

		private static string BuildCss (bool dark)
		{
			// Both arrays must keep the same 19 slots in the same order, since the code below
			// reads them by index 0 to 18. The light list uses the even-numbered strings 46 to 82
			// and the dark list the odd ones 47 to 83.
			string[] colors = dark
				? new[] {
					StringDecoder.GetString47 (), StringDecoder.GetString49 (), StringDecoder.GetString51 (), StringDecoder.GetString53 (),
					StringDecoder.GetString55 (), StringDecoder.GetString57 (), StringDecoder.GetString59 (), StringDecoder.GetString61 (),
					StringDecoder.GetString63 (), StringDecoder.GetString65 (), StringDecoder.GetString67 (), StringDecoder.GetString69 (),
					StringDecoder.GetString71 (), StringDecoder.GetString73 (), StringDecoder.GetString75 (), StringDecoder.GetString77 (),
					StringDecoder.GetString79 (), StringDecoder.GetString81 (), StringDecoder.GetString83 ()
				}
				: new[] {
					StringDecoder.GetString46 (), StringDecoder.GetString48 (), StringDecoder.GetString50 (), StringDecoder.GetString52 (),
					StringDecoder.GetString54 (), StringDecoder.GetString56 (), StringDecoder.GetString58 (), StringDecoder.GetString60 (),
					StringDecoder.GetString62 (), StringDecoder.GetString64 (), StringDecoder.GetString66 (), StringDecoder.GetString68 (),
					StringDecoder.GetString70 (), StringDecoder.GetString72 (), StringDecoder.GetString74 (), StringDecoder.GetString76 (),
					StringDecoder.GetString78 (), StringDecoder.GetString80 (), StringDecoder.GetString82 ()
				};

			// Fetched once and appended after many fragments, so every place it appears shares one
			// value.
			string root = StringDecoder.GetString85 ();
			var css = new StringBuilder ();

			// Each line appends a fixed fragment followed by a value, and the result is plain
			// concatenation in this order, so moving a line moves its text within the stylesheet.
			css.Append (StringDecoder.GetString84 ()).Append (root);
			// colors[0] is read only here, so this is the sole output the first list entry
			// affects.
			css.Append (StringDecoder.GetString86 ()).Append (colors [0]);
			css.Append (StringDecoder.GetString87 ()).Append (colors [6]);
			// The font fallback is inserted only here, right after the first use of slot 6.
			css.Append (StringDecoder.GetString88 ()).Append (ExtraFonts.CssFallback);
			css.Append (StringDecoder.GetString89 ()).Append (root);
			css.Append (StringDecoder.GetString90 ()).Append (colors [6]);
			css.Append (StringDecoder.GetString91 ()).Append (root);
			css.Append (StringDecoder.GetString92 ()).Append (root);
			css.Append (StringDecoder.GetString93 ()).Append (root);
			css.Append (StringDecoder.GetString94 ()).Append (colors [3]);
			css.Append (StringDecoder.GetString95 ()).Append (root);
			css.Append (StringDecoder.GetString96 ()).Append (colors [7]);
			// Fragments such as GetString91 and GetString99 recur throughout, so changing one of
			// them alters every place it is appended.
			css.Append (StringDecoder.GetString91 ()).Append (root);
			css.Append (StringDecoder.GetString97 ()).Append (root);
			css.Append (StringDecoder.GetString98 ()).Append (colors [1]);
			css.Append (StringDecoder.GetString87 ()).Append (colors [6]);
			css.Append (StringDecoder.GetString99 ()).Append (colors [5]);
			css.Append (StringDecoder.GetString100 ()).Append (root);
			css.Append (StringDecoder.GetString101 ()).Append (colors [6]);
			css.Append (StringDecoder.GetString91 ()).Append (root);
			css.Append (StringDecoder.GetString102 ()).Append (colors [2]);
			css.Append (StringDecoder.GetString91 ()).Append (root);
			css.Append (StringDecoder.GetString103 ()).Append (colors [4]);
			css.Append (StringDecoder.GetString91 ()).Append (root);
			css.Append (StringDecoder.GetString104 ()).Append (colors [7]);
			css.Append (StringDecoder.GetString91 ()).Append (root);
			css.Append (StringDecoder.GetString105 ()).Append (root);
			css.Append (StringDecoder.GetString106 ()).Append (root);
			css.Append (StringDecoder.GetString107 ()).Append (colors [16]);
			css.Append (StringDecoder.GetString99 ()).Append (colors [17]);
			css.Append (StringDecoder.GetString108 ()).Append (root);
			css.Append (StringDecoder.GetString109 ()).Append (colors [15]);
			css.Append (StringDecoder.GetString110 ()).Append (root);
			css.Append (StringDecoder.GetString111 ()).Append (root);
			css.Append (StringDecoder.GetString112 ()).Append (colors [7]);
			css.Append (StringDecoder.GetString113 ()).Append (root);
			css.Append (StringDecoder.GetString114 ()).Append (colors [7]);
			css.Append (StringDecoder.GetString115 ()).Append (root);
			css.Append (StringDecoder.GetString116 ()).Append (root);
			css.Append (StringDecoder.GetString117 ()).Append (root);
			css.Append (StringDecoder.GetString118 ()).Append (colors [1]);
			css.Append (StringDecoder.GetString99 ()).Append (colors [5]);
			// colors[18] appears only here and colors[17] only a few lines above, so each of those
			// two slots drives a single spot.
			css.Append (StringDecoder.GetString119 ()).Append (colors [18]);
			css.Append (StringDecoder.GetString91 ()).Append (root);
			css.Append (StringDecoder.GetString120 ()).Append (root);
			css.Append (StringDecoder.GetString121 ()).Append (colors [11]);
			css.Append (StringDecoder.GetString122 ()).Append (root);
			css.Append (StringDecoder.GetString123 ()).Append (colors [12]);
			css.Append (StringDecoder.GetString124 ()).Append (colors [13]);
			css.Append (StringDecoder.GetString91 ()).Append (root);
			css.Append (StringDecoder.GetString125 ()).Append (colors [15]);
			css.Append (StringDecoder.GetString124 ()).Append (colors [16]);
			css.Append (StringDecoder.GetString91 ()).Append (root);
			css.Append (StringDecoder.GetString126 ()).Append (colors [4]);
			css.Append (StringDecoder.GetString91 ()).Append (root);
			css.Append (StringDecoder.GetString127 ()).Append (root);
			css.Append (StringDecoder.GetString128 ()).Append (colors [7]);
			css.Append (StringDecoder.GetString91 ()).Append (root);
			css.Append (StringDecoder.GetString129 ()).Append (colors [7]);
			css.Append (StringDecoder.GetString99 ()).Append (colors [4]);
			css.Append (StringDecoder.GetString130 ()).Append (root);
			css.Append (StringDecoder.GetString131 ()).Append (colors [11]);
			css.Append (StringDecoder.GetString132 ()).Append (root);
			css.Append (StringDecoder.GetString133 ()).Append (colors [12]);
			css.Append (StringDecoder.GetString91 ()).Append (root);
			css.Append (StringDecoder.GetString134 ()).Append (colors [15]);
			css.Append (StringDecoder.GetString91 ()).Append (root);
			css.Append (StringDecoder.GetString135 ()).Append (colors [7]);
			css.Append (StringDecoder.GetString136 ()).Append (root);
			css.Append (StringDecoder.GetString137 ()).Append (colors [4]);
			css.Append (StringDecoder.GetString91 ()).Append (root);
			css.Append (StringDecoder.GetString138 ()).Append (colors [1]);
			// colors[8] is read here and at two more points a few lines on, and nowhere else.
			css.Append (StringDecoder.GetString99 ()).Append (colors [8]);
			css.Append (StringDecoder.GetString139 ()).Append (root);
			css.Append (StringDecoder.GetString140 ()).Append (colors [8]);
			css.Append (StringDecoder.GetString141 ()).Append (root);
			css.Append (StringDecoder.GetString142 ()).Append (colors [9]);
			css.Append (StringDecoder.GetString143 ()).Append (root);
			css.Append (StringDecoder.GetString144 ()).Append (root);
			css.Append (StringDecoder.GetString145 ()).Append (colors [4]);
			css.Append (StringDecoder.GetString91 ()).Append (root);
			css.Append (StringDecoder.GetString146 ()).Append (colors [8]);
			css.Append (StringDecoder.GetString91 ()).Append (root);
			css.Append (StringDecoder.GetString147 ()).Append (colors [7]);
			css.Append (StringDecoder.GetString132 ()).Append (root);
			css.Append (StringDecoder.GetString148 ()).Append (colors [12]);
			css.Append (StringDecoder.GetString91 ()).Append (root);
			css.Append (StringDecoder.GetString149 ()).Append (colors [15]);
			css.Append (StringDecoder.GetString150 ()).Append (root);
			css.Append (StringDecoder.GetString151 ()).Append (colors [4]);
			css.Append (StringDecoder.GetString152 ()).Append (root);
			css.Append (StringDecoder.GetString153 ()).Append (root);
			css.Append (StringDecoder.GetString154 ()).Append (root);
			css.Append (StringDecoder.GetString155 ()).Append (colors [2]);
			css.Append (StringDecoder.GetString91 ()).Append (root);
			css.Append (StringDecoder.GetString156 ()).Append (root);
			css.Append (StringDecoder.GetString157 ()).Append (root);
			css.Append (StringDecoder.GetString158 ()).Append (colors [7]);
			css.Append (StringDecoder.GetString91 ()).Append (root);
			css.Append (StringDecoder.GetString159 ()).Append (colors [7]);
			css.Append (StringDecoder.GetString91 ()).Append (root);
			css.Append (StringDecoder.GetString160 ()).Append (colors [9]);
			// colors[10] is read only here, right after colors[9], which is also used earlier.
			css.Append (StringDecoder.GetString99 ()).Append (colors [10]);
			css.Append (StringDecoder.GetString161 ()).Append (root);
			css.Append (StringDecoder.GetString162 ()).Append (root);
			css.Append (StringDecoder.GetString163 ()).Append (colors [3]);
			css.Append (StringDecoder.GetString164 ()).Append (colors [4]);
			css.Append (StringDecoder.GetString91 ()).Append (root);
			css.Append (StringDecoder.GetString165 ()).Append (colors [7]);
			css.Append (StringDecoder.GetString91 ()).Append (root);
			css.Append (StringDecoder.GetString166 ()).Append (colors [13]);
			// colors[14] is read only here, while colors[13] was also used before it.
			css.Append (StringDecoder.GetString164 ()).Append (colors [14]);
			css.Append (StringDecoder.GetString91 ()).Append (root);
			css.Append (StringDecoder.GetString167 ()).Append (root);
			css.Append (StringDecoder.GetString168 ()).Append (root);
			// Five fragments in a row take root with no colour between them.
			css.Append (StringDecoder.GetString169 ()).Append (root);
			css.Append (StringDecoder.GetString170 ()).Append (root);
			css.Append (StringDecoder.GetString171 ()).Append (root);
			css.Append (StringDecoder.GetString172 ()).Append (colors [7]);
			css.Append (StringDecoder.GetString173 ()).Append (root);
			css.Append (StringDecoder.GetString174 ()).Append (colors [1]);
			css.Append (StringDecoder.GetString99 ()).Append (colors [5]);
			css.Append (StringDecoder.GetString175 ()).Append (root);
			css.Append (StringDecoder.GetString176 ()).Append (colors [7]);
			css.Append (StringDecoder.GetString91 ()).Append (root);
			css.Append (StringDecoder.GetString177 ()).Append (root);
			css.Append (StringDecoder.GetString178 ()).Append (root);
			css.Append (StringDecoder.GetString179 ()).Append (colors [2]);
			css.Append (StringDecoder.GetString87 ()).Append (colors [6]);
			css.Append (StringDecoder.GetString99 ()).Append (colors [4]);
			css.Append (StringDecoder.GetString180 ()).Append (root);
			css.Append (StringDecoder.GetString181 ()).Append (root);
			css.Append (StringDecoder.GetString182 ()).Append (colors [2]);
			css.Append (StringDecoder.GetString99 ()).Append (colors [4]);
			// The last fragment is appended with no value after it, closing the output.
			css.Append (StringDecoder.GetString183 ());

			return css.ToString ();
		}
	}
}
