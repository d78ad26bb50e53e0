using System.Collections.Generic;
using Gtk;

namespace Warehouse.Component
{
	/// <summary>The GTK 3 ways 018's restaurant page walks and trims its widgets.</summary>
	public static class WidgetTreeExtensions
	{
		/// <summary>The widget's children, first to last.</summary>
		public static IEnumerable<Widget> ChildWidgets (this Widget widget)
		{
			for (Widget child = widget.FirstChild; child != null; child = child.NextSibling)
				yield return child;
		}

		/// <summary>Takes the widget out of its parent, if it has one.</summary>
		public static void RemoveFromParent (this Widget widget)
		{
			widget.Parent?.Remove (widget);
		}

		/// <summary>How many rows the grid's children fill (the last row's index plus one).</summary>
		public static int RowCount (this Grid grid)
		{
			int rows = 0;
			foreach (Widget child in grid.ChildWidgets ()) {
				grid.QueryChild (child, out int column, out int row, out int width, out int height);
				rows = System.Math.Max (rows, row + height);
			}
			return rows;
		}
	}
}
