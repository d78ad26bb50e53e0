using System;
using System.Collections.Generic;
using Gtk;

namespace Warehouse.AxisWidgets
{
	/// <summary>
	/// A column of groups of which one is the current: a tap on a group makes it current and expands it, the
	/// others fold to their headers. <see cref="CurrentChanged"/> tells of a new current group (with the group).
	/// </summary>
	public class AxisGroupList : Box
	{
		readonly List<AxisGroup> groups = new List<AxisGroup> ();
		AxisGroup current;

		public AxisGroupList () : base (Orientation.Vertical, 4)
		{
		}

		public event CurrentChangedHandler CurrentChanged;

		/// <summary>The groups, in their order.</summary>
		public new AxisGroup [] Children => groups.ToArray ();

		/// <summary>The current group; null when the list is empty.</summary>
		public AxisGroup Current ()
		{
			return current;
		}

		/// <summary>Adds the group at the end; with select it becomes the current group (without telling <see cref="CurrentChanged"/>).</summary>
		public void Append (AxisGroup group, bool select = false)
		{
			if (group == null || groups.Contains (group))
				return;
			groups.Add (group);
			// A card keeps its own height: its lines packed to expand (GTK 3's packing) do not stretch it over the list.
			group.Vexpand = false;
			base.Append (group);
			group.Expanded = group == current;
			if (select)
				SelectGroup (group, false);
			GestureClick click = new GestureClick ();
			click.Released += (o, e) => WOGroupClicked (group, EventArgs.Empty);
			group.AddController (click);
		}

		/// <summary>Makes the group current; with raiseEvent the change is told to <see cref="CurrentChanged"/>.</summary>
		public void SelectGroup (AxisGroup group, bool raiseEvent)
		{
			if (group != null && !groups.Contains (group))
				return;
			current = group;
			foreach (AxisGroup g in groups) {
				g.Expanded = g == group;
				// The current group carries the style class its page's stylesheet marks it by (018's order card).
				if (g == group)
					g.AddCssClass ("is-current");
				else
					g.RemoveCssClass ("is-current");
			}
			if (raiseEvent)
				CurrentChanged?.Invoke (group);
		}

		/// <summary>A tap on a group: it becomes current.</summary>
		public void WOGroupClicked (object sender, EventArgs e)
		{
			AxisGroup group = sender as AxisGroup;
			if (group == null || group == current)
				return;
			SelectGroup (group, true);
		}

		/// <summary>Removes the group at the index; the one after it (or before it) becomes current.</summary>
		public void RemoveWOGroup (int index)
		{
			if (index < 0 || index >= groups.Count)
				return;
			AxisGroup group = groups [index];
			groups.RemoveAt (index);
			Remove (group);
			if (group == current)
				SelectGroup (groups.Count == 0 ? null : groups [Math.Min (index, groups.Count - 1)], false);
		}

		public void Clear ()
		{
			foreach (AxisGroup group in groups)
				Remove (group);
			groups.Clear ();
			current = null;
		}

		/// <summary>Puts the list in the scrolled window.</summary>
		public void AttachTo (ScrolledWindow scrolledWindow)
		{
			scrolledWindow.Child = this;
		}
	}
}
