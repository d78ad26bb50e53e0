/*
 * Gtk.Window subclass taken by AxisTheme.DrawOptionsWindow; its WindowType constructor ignores the
 * type.
 */
using System;
using Gtk;

namespace Warehouse.AxisWidgets
{
	public class AxisSyntheticWindow : Window
	{
		protected AxisSyntheticWindow (IntPtr raw) : base (raw)
		{
		}
		public AxisSyntheticWindow (WindowType type)
		{
		}
	}
}
