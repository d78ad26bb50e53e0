using System;
using System.Collections.Generic;
using System.Linq;

namespace Warehouse.Business.Restaurant
{
	/// <summary>A line's note as the kitchen reads it: the modifiers in brackets, then the free text ("[No ice; Lemon] quickly").</summary>
	public static class RestaurantNote
	{
		/// <summary>The note of modifiers, free text and an extra text (each left out when empty).</summary>
		public static string Compose (IEnumerable<string> modifiers, string note, string extra = null)
		{
			List<string> mods = (modifiers ?? Enumerable.Empty<string> ()).Select (m => Clean (m, 255)).Where (m => m.Length > 0).ToList ();
			string text = mods.Count > 0 ? "[" + string.Join ("; ", mods) + "]" : string.Empty;
			foreach (string part in new [] { Clean (note, 255), Clean (extra, 255) })
				if (part.Length > 0)
					text = text.Length > 0 ? text + " " + part : part;

			return text;
		}

		/// <summary>The text without the characters that mark modifiers, trimmed and cut to a length.</summary>
		public static string Clean (string text, int maxLength)
		{
			string clean = (text ?? string.Empty).Replace ("[", "(").Replace ("]", ")").Replace (";", ",").Trim ();
			return clean.Length > maxLength ? clean.Substring (0, maxLength) : clean;
		}
	}

	/// <summary>Reads a note <see cref="RestaurantNote.Compose"/> wrote.</summary>
	public static class KdsNote
	{
		public class Parts
		{
			public List<string> Modifiers { get; } = new List<string> ();

			public string Note { get; set; } = string.Empty;
		}

		public static Parts Parse (string note)
		{
			var parts = new Parts ();
			string text = (note ?? string.Empty).Trim ();
			int end = text.StartsWith ("[") ? text.IndexOf (']') : -1;
			if (end > 0) {
				parts.Modifiers.AddRange (text.Substring (1, end - 1).Split (';').Select (m => m.Trim ()).Where (m => m.Length > 0));
				text = text.Substring (end + 1).Trim ();
			}
			parts.Note = text;
			return parts;
		}
	}
}
