using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Gdk;
using Warehouse.Business;

namespace Warehouse.Component
{
	/// <summary>A key with its modifiers, as a shortcut is kept.</summary>
	public struct AccelKey
	{
		public AccelKey (Key key, ModifierType accelMods)
		{
			Key = key;
			AccelMods = accelMods;
		}

		public Key Key { get; }

		public ModifierType AccelMods { get; }
	}

	public static partial class KeyShortcuts
	{
		private const string AccelPathPrefix = "<Actions>/";
		private static readonly Dictionary<string, AccelKey> entries = new Dictionary<string, AccelKey> ();

		/// <summary>The path an action's widget is found under.</summary>
		public static string GetAccelPath (string actionName)
		{
			return AccelPathPrefix + actionName;
		}

		/// <summary>The shortcut of the action; no key when it has none.</summary>
		public static AccelKey LookupEntry (string actionName)
		{
			return actionName != null && entries.TryGetValue (actionName, out AccelKey key) ? key : default;
		}

		/// <summary>Gives the action a shortcut.</summary>
		public static void SetEntry (string actionName, Key key, ModifierType mods)
		{
			entries [actionName] = new AccelKey (key, mods);
		}

		/// <summary>The key as text ("Ctrl+F5"); empty for no key. Shown in a tooltip, the modifiers are spelled out.</summary>
		public static string KeyToString (Key key, ModifierType mods, bool forDisplay)
		{
			if (key == 0)
				return string.Empty;
			List<string> parts = new List<string> ();
			if ((mods & ModifierType.ControlMask) != 0)
				parts.Add (forDisplay ? "Ctrl" : "<Control>");
			if ((mods & ModifierType.ShiftMask) != 0)
				parts.Add (forDisplay ? "Shift" : "<Shift>");
			if ((mods & ModifierType.Mod1Mask) != 0)
				parts.Add (forDisplay ? "Alt" : "<Alt>");
			parts.Add (key.ToString ());
			return string.Join (forDisplay ? "+" : string.Empty, parts);
		}

		/// <summary>Whether the key pressed is the shortcut (its key and modifiers).</summary>
		public static bool Equal (EventKey key, AccelKey shortcut)
		{
			const ModifierType relevant = ModifierType.ControlMask | ModifierType.ShiftMask | ModifierType.Mod1Mask;
			return shortcut.Key != 0 && key.Key == shortcut.Key && (key.State & relevant) == (shortcut.AccelMods & relevant);
		}
	}
}

namespace Warehouse.Data
{
	public static partial class Str
	{
		/// <summary>The text padded with the character, or cut, to the length.</summary>
		public static string PadOrTrimRight (string text, int length, char pad)
		{
			text ??= string.Empty;
			return text.Length > length ? text.Substring (0, length) : text.PadRight (length, pad);
		}

		/// <summary>The text with its first letter in capitals and the rest as it is.</summary>
		public static string ToFirstUpperWord (string text)
		{
			if (string.IsNullOrEmpty (text))
				return text ?? string.Empty;
			return char.ToUpper (text [0], CultureInfo.CurrentCulture) + text.Substring (1);
		}
	}
}

namespace Warehouse.Data
{
	public static partial class Number
	{
		/// <summary>The value rounded to the digits (negative: to 10, 100... as decimal.Round can't, capped at 15 digits).</summary>
		public static double Round (double value, int digits)
		{
			if (digits >= 0)
				return Math.Round (value, Math.Min (15, digits), MidpointRounding.AwayFromZero);
			double factor = Math.Pow (10, Math.Min (15, -digits));
			return Math.Round (value / factor, MidpointRounding.AwayFromZero) * factor;
		}
	}

	public static partial class DataHelper
	{
		/// <summary>The font of text laid out in columns (a receipt's preview).</summary>
		public static string DefaultMonospaceFont = "Monospace 10";
	}
}
