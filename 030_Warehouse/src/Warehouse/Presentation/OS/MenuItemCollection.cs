using System.Collections;
using System.Collections.Generic;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;

namespace Warehouse.Presentation.OS
{
	/// <summary>
	/// The items of a menu, shown in order in <see cref="Box"/>; an item is found by its name, at
	/// this level or (recursive) in the sub-items too.
	/// </summary>
	public class MenuItemCollection : IEnumerable<MenuItemBase>
	{
		private readonly List<MenuItemBase> items = new List<MenuItemBase> ();

		public MenuItemCollection (Box box)
		{
			Box = box;
		}

		public Box Box { get; }

		public int Count => items.Count;

		public MenuItemBase FindMenuItem (string name, bool recursive = true)
		{
			return Find (name, recursive, out MenuItemCollection owner, out int index) ? owner.items [index] : null;
		}

		public void Add (MenuItemBase item)
		{
			Insert (items.Count, item);
		}

		public void Remove (MenuItemBase item)
		{
			if (items.Remove (item)) {
				Box.Remove (item.Widget);
				item.Parent = null;
			}
		}

		/// <summary>
		/// Puts the item after the named one; at the end of this menu when it is missing. The named
		/// item is looked for in the sub-menus whatever recursive says: the parts pass false for
		/// anchors deep in sub-menus too.
		/// </summary>
		public void InsertAfter (string name, MenuItemBase item, bool recursive = true)
		{
			if (Find (name, true, out MenuItemCollection owner, out int index))
				owner.Insert (index + 1, item);
			else
				Add (item);
		}

		/// <summary>Puts the item before the named one, as <see cref="InsertAfter"/> does.</summary>
		public void InsertBefore (string name, MenuItemBase item, bool recursive = true)
		{
			if (Find (name, true, out MenuItemCollection owner, out int index))
				owner.Insert (index, item);
			else
				Add (item);
		}

		/// <summary>Hides the items that are restricted for the logged user.</summary>
		public void ReloadRestrictions ()
		{
			foreach (MenuItemBase item in items) {
				item.Widget.Visible = BusinessDomain.RestrictionTree.GetRestriction (item.Name) != UserRestrictionState.Restricted;
				item.SubItems.ReloadRestrictions ();
			}
		}

		private bool Find (string name, bool recursive, out MenuItemCollection owner, out int index)
		{
			owner = this;
			index = items.FindIndex (i => i.Name == name);
			if (index >= 0)
				return true;
			if (recursive)
				foreach (MenuItemBase item in items)
					if (item.SubItems.Find (name, true, out owner, out index))
						return true;
			return false;
		}

		private void Insert (int index, MenuItemBase item)
		{
			item.Parent?.Remove (item);
			items.Insert (index, item);
			item.Parent = this;
			Box.Append (item.Widget);
			Box.ReorderChild (item.Widget, index);
		}

		public IEnumerator<MenuItemBase> GetEnumerator ()
		{
			return items.GetEnumerator ();
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return GetEnumerator ();
		}
	}
}
