using System;
using System.Collections.Generic;
using Gtk;

namespace Warehouse.Component
{
	public static partial class GtkExtensions
	{
		/// <summary>
		/// Puts the items in the list of the combo box, each by its text (its own text when no getter is given), and
		/// makes active the one whose key (itself when no getter is given) is the one selected.
		/// </summary>
		public static void Load<T> (ComboBoxText combo, IEnumerable<T> items, Func<T, object> getKey, Func<T, string> getText, object selected)
		{
			combo.RemoveAll ();
			int index = 0, active = -1;
			foreach (T item in items) {
				combo.AppendText (getText != null ? getText (item) : item?.ToString () ?? string.Empty);
				if (active < 0 && Equals (getKey != null ? getKey (item) : item, selected))
					active = index;
				index++;
			}
			combo.Active = active;
		}

		/// <summary>The text of the item active in the combo box; null when none is.</summary>
		public static string GetSelectedText (ComboBoxText combo)
		{
			return combo.Active < 0 ? null : combo.ActiveText;
		}
	}
}
