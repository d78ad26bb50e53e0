using Gtk;

namespace Warehouse.Component
{
	/// <summary>The list helpers the front-office settings pages call on their combo boxes.</summary>
	public static class ComboBoxTextExtensions
	{
		/// <summary>
		/// Puts the texts in the list, in order, and makes the one equal to the selection (under
		/// either argument name) the active one; with none equal, the first.
		/// </summary>
		public static void Load (this ComboBoxText combo, string [] values, string selection = null, string selectedItem = null)
		{
			string selected = selection ?? selectedItem;
			combo.RemoveAll ();
			int active = values.Length > 0 ? 0 : -1;
			for (int i = 0; i < values.Length; i++) {
				combo.AppendText (values [i]);
				if (selected != null && values [i] == selected)
					active = i;
			}
			combo.Active = active;
		}

		public static string GetSelectedText (this ComboBoxText combo)
		{
			return combo.ActiveText;
		}

		/// <summary>Makes the entry at the index active; one past the list leaves none active.</summary>
		public static void SetSelection (this ComboBoxText combo, int index)
		{
			combo.Active = index;
		}
	}
}
