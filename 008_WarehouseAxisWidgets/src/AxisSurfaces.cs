using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Warehouse.Component;

namespace Warehouse.AxisWidgets
{
	/// <summary>
	/// Remembers which surface a widget is on. Registered per widget in a weak
	/// table; Of() resolves the surface walking up the parent chain, so a widget
	/// inside a ticket band still answers Ticket and never needs tagging itself.
	/// </summary>
	/// <remarks>
	/// Untagged widgets answer Card. Widgets on a dark surface (Ticket, TicketBand,
	/// Chrome) are adopted: their labels are recolored with the surface's ink,
	/// again whenever their text changes, and children mapped later under an
	/// adopted parent are adopted as well.
	/// </remarks>
	public static class AxisSurfaces
	{
		/// <summary>
		/// Per-widget tag. Surface Auto means only an ink was set, so Of() keeps looking at the
		/// parents.
		/// </summary>
		sealed class Holder
		{
			public AxisSurface Surface;
			public Cairo.Color? Ink;	// null for surfaces that keep theme ink
		}

		static readonly ConditionalWeakTable<Gtk.Widget, Holder> surfaces = new();
		static readonly ConditionalWeakTable<Gtk.Widget, object> adopted = new();
		/// <summary>
		/// Set while a label is being recolored, so the change notification that the markup write
		/// triggers does not recurse.
		/// </summary>
		static bool recoloring;

		/// <summary>Tags a widget with a surface.</summary>
		public static void Set(Gtk.Widget widget, AxisSurface surface)
		{
			if (widget is null)
				return;

			InstallParentHook();
			// Remove then Add, because ConditionalWeakTable.Add throws on a key that already
			// exists.
			surfaces.Remove(widget);
			surfaces.Add(widget, new Holder { Surface = surface });

			if (IsDark(surface))
			{
				// AxisGroup paints its own background; any other widget gets
				// the palette's surface color set as its CSS background.
				if (widget is not AxisGroup && AxisTheme.DefaultTheme is AxisThemeAxisWeb axisWeb)
				{
					Cairo.Color surfaceColor = surface switch
					{
						AxisSurface.TicketBand => axisWeb.Palette.TicketBand,
						AxisSurface.Ticket => axisWeb.Palette.Ticket,
						_ => axisWeb.Palette.Chrome
					};
					CssHelper.SetBackgroundCss(widget, Gtk.StateType.Normal,
						AxisWebPalette.ToGdk(surfaceColor));
				}
				Adopt(widget);
			}

			// A rebuilt widget must pick the surface up even when its parent is
			// already set.
			AxisGroup.RefreshTree(widget);
			widget.QueueDraw();
		}

		/// <summary>Sets the ink used for the labels under <paramref name="widget"/>
		/// and recolors them.</summary>
		public static void SetInk(Gtk.Widget widget, Cairo.Color ink)
		{
			if (widget is null)
				return;

			// An ink set without a surface is stored under Auto, so the widget's surface is still
			// resolved from its parents.
			if (surfaces.TryGetValue(widget, out Holder? holder))
				holder.Ink = ink;
			else
				surfaces.Add(widget, new Holder { Surface = AxisSurface.Auto, Ink = ink });
			RecolorTree(widget);
		}

		/// <summary>The ink of <paramref name="widget"/>'s dark surface: the
		/// nearest ink set on the widget or its parents, else the palette's
		/// ticket ink. Null when the surface keeps the theme's ink.</summary>
		public static Cairo.Color? InkFor(Gtk.Widget widget)
		{
			// The ink applies only on the AxisWeb theme and on a dark surface; everywhere else
			// labels keep the theme's colors.
			if (!(AxisTheme.DefaultTheme is AxisThemeAxisWeb axisWeb) || !IsDark(Of(widget)))
				return null;
			for (Gtk.Widget cur = widget; cur is not null; cur = cur.Parent)
				if (surfaces.TryGetValue(cur, out Holder? holder) && holder.Ink is Cairo.Color ink)
					return ink;
			return axisWeb.Palette.TicketInk;
		}

		/// <summary>
		/// The surface walking up the parent chain - the first explicit tag
		/// wins, so a widget inside the ticket band is Ticket like its band.
		/// </summary>
		public static AxisSurface Of(Gtk.Widget widget)
		{
			for (Gtk.Widget? cur = widget; cur is not null; cur = cur.Parent)
				if (surfaces.TryGetValue(cur, out Holder? holder) && holder.Surface != AxisSurface.Auto)
					return holder.Surface;
			return AxisSurface.Card;
		}

		/// <summary>Whether <paramref name="widget"/> sits on the ticket panel band
		/// or the ticket.</summary>
		public static bool OnTicket(Gtk.Widget widget)
		{
			AxisSurface surface = Of(widget);
			return surface == AxisSurface.Ticket || surface == AxisSurface.TicketBand;
		}

		/// <summary>Whether <paramref name="widget"/> is on the top bar.</summary>
		public static bool OnChrome(Gtk.Widget widget) => Of(widget) == AxisSurface.Chrome;

		static bool IsDark(AxisSurface s) => s is AxisSurface.Ticket or AxisSurface.TicketBand or AxisSurface.Chrome;

		/// <summary>Styles the item-search entry with the palette's search
		/// background and ink, an 8px corner and the chrome button color as its
		/// border. No-op off AxisThemeAxisWeb.</summary>
		public static void StyleSearch(Gtk.Entry entry)
		{
			if (entry is null || AxisTheme.DefaultTheme is not AxisThemeAxisWeb axisWeb)
				return;

			CssHelper.SetCss(entry, Gtk.StateType.Normal, "background-color",
				CssHelper.ToCss(AxisWebPalette.ToGdk(axisWeb.Palette.SearchBg)));
			CssHelper.SetCss(entry, Gtk.StateType.Normal, "background-image", "none");
			CssHelper.SetCss(entry, Gtk.StateType.Normal, "color",
				CssHelper.ToCss(AxisWebPalette.ToGdk(axisWeb.Palette.SearchInk)));
			CssHelper.SetCss(entry, Gtk.StateType.Normal, "border-radius", "8px");
			CssHelper.SetCss(entry, Gtk.StateType.Normal, "border-color",
				CssHelper.ToCss(AxisWebPalette.ToGdk(axisWeb.Palette.ChromeButton)));
		}

		/// <summary>Marks a widget tree as adopted: labels are recolored now and
		/// whenever their text changes; other widgets pass adoption on to their
		/// children.</summary>
		static void Adopt(Gtk.Widget widget)
		{
			if (widget is null || adopted.TryGetValue(widget, out _))
				return;
			// Registered before recursing, so a second Adopt or a later map of the same widget
			// does not add another notification handler.
			adopted.Add(widget, null!);
			if (widget is Gtk.Label label)
			{
				Recolor(label);
				// Recolors again after every text change, because new markup can bring its own
				// foreground.
				label.AddNotification("label",
					(_, _) => Recolor(label));
				return;
			}
			for (Gtk.Widget? child = widget.FirstChild; child is not null; child = child.NextSibling)
				Adopt(child);
		}

		static void RecolorTree(Gtk.Widget widget)
		{
			if (widget is Gtk.Label label)
			{
				Recolor(label);
				return;
			}
			for (Gtk.Widget? child = widget.FirstChild; child is not null; child = child.NextSibling)
				RecolorTree(child);
		}

		/// <summary>Matches the foreground attribute in a label's markup.</summary>
		static readonly Regex foreground = new Regex("foreground=\"[^\"]*\"");

		static void Recolor(Gtk.Label label)
		{
			if (recoloring || InkFor(label) is not { } ink)
				return;
			Gdk.Color c = AxisWebPalette.ToGdk(ink);
			// GDK channels are 16-bit; shifting right by 8 gives the two-digit hex per channel, so
			// 0xFFFF becomes "FF".
			string hex = $"#{c.Red >> 8:X2}{c.Green >> 8:X2}{c.Blue >> 8:X2}";
			try
			{
				recoloring = true;

				// An explicit foreground= in the markup beats CSS, so it is
				// rewritten; identical markup is not re-applied.
				string markup = label.LabelProp;
				if (label.UseMarkup && !string.IsNullOrEmpty(markup)
					&& markup.Contains("foreground="))
				{
					string fixedMarkup = foreground.Replace(markup,
						"foreground=\"" + hex + "\"");
					if (fixedMarkup != markup)
						label.Markup = fixedMarkup;
				}
				CssHelper.SetForegroundCss(label, Gtk.StateType.Normal, c);
			}
			finally
			{
				recoloring = false;
			}
		}

		/// <summary>Registers the assembly's native libraries when the module
		/// loads.</summary>
		[ModuleInitializer]
		internal static void RegisterNativeLibraries()
		{
			NativeLibraries.Register(typeof(AxisSurfaces).Assembly);
		}

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate bool EmissionHookNative(nint hint, uint nParams, nint paramValues, nint data);

		[DllImport("libgobject-2.0.0.dylib")]
		private static extern uint g_signal_lookup(string name, nint itype);

		[DllImport("libgobject-2.0.0.dylib")]
		private static extern ulong g_signal_add_emission_hook(uint signalId, uint detail,
			EmissionHookNative hook, nint data, nint destroy);

		[DllImport("libgobject-2.0.0.dylib")]
		private static extern nint g_value_get_object(nint value);

		static EmissionHookNative? parentHook;

		/// <summary>
		/// Installed once per process on the first Set. Every widget map is checked, and a widget
		/// whose parent was adopted is adopted too.
		/// </summary>
		static void InstallParentHook()
		{
			if (parentHook is not null)
				return;
			// Retained on purpose: the emission hook is permanent, so the stored
			// delegate must stay rooted for the process lifetime.
			parentHook = (_, nParams, paramValues, _) =>
			{
				try
				{
					if (nParams > 0 && paramValues != IntPtr.Zero)
					{
						// Object value 0 on the map signal is the widget itself.
						nint instance = g_value_get_object(paramValues);
						if (instance != IntPtr.Zero
							&& GLib.Object.TryGetObject(instance) is Gtk.Widget widget
							&& widget.Parent is Gtk.Widget parent
							&& adopted.TryGetValue(parent, out _))
						{
							Adopt(widget);
						}
					}
				}
				catch (Exception)
				{
					// A hook callback must never unwind into GTK's emission.
				}
				// Returning true keeps the hook installed for later emissions.
				return true;
			};
			uint signalId = g_signal_lookup("map", Gtk.Widget.GType.Val);
			// If the map signal cannot be found, no hook is installed and only widgets present at
			// adoption time get recolored.
			if (signalId != 0)
				g_signal_add_emission_hook(signalId, 0, parentHook, IntPtr.Zero, IntPtr.Zero);
		}
	}
}
