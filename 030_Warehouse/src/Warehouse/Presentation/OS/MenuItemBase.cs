using System;
using System.Linq;
using System.Reflection;
using Gtk;

namespace Warehouse.Presentation.OS
{
	/// <summary>
	/// An item of the main menu: a flat button with an image and a title. With sub-items a click
	/// opens them in a popover beside it (scrolled when taller than the screen), without it raises <see cref="Activated"/> and closes the
	/// menus it is in.
	/// </summary>
	public partial class MenuItemBase
	{
		private readonly Box box;
		private Popover popover;

		public MenuItemBase (string name, Func<string> getTitle, params MenuItemBase [] subItems)
		{
			Name = name;
			box = new Box (Orientation.Horizontal, 6);
			box.Append (new Label (getTitle?.Invoke () ?? name) { Xalign = 0 });
			Widget = new Button { Child = box, HasFrame = false, Name = name };
			Widget.Clicked += OnClicked;
			SubItems = new MenuItemCollection (new Box (Orientation.Vertical, 0));
			foreach (MenuItemBase item in subItems)
				SubItems.Add (item);
		}

		/// <summary>The item's id, which its restriction node shares.</summary>
		public string Name { get; }

		public Button Widget { get; }

		/// <summary>The title shown.</summary>
		public string Text {
			get { return box.Children.OfType<Label> ().First ().Text; }
			set { box.Children.OfType<Label> ().First ().Text = value; }
		}

		public MenuItemCollection SubItems { get; }

		/// <summary>The menu the item is in; null while it is in none.</summary>
		public MenuItemCollection Parent { get; internal set; }

		public event EventHandler Activated;

		/// <summary>Adds the handler of activation; the item itself, to go on with.</summary>
		public MenuItemBase OnActivated (EventHandler handler)
		{
			Activated += handler;
			return this;
		}

		/// <summary>Shows the program's image of that name before the title.</summary>
		public void SetImage (string image)
		{
			SetImage (FormHelper.LoadImage (image, 16, 16));
		}

		/// <summary>Shows the image of the assembly's embedded resource before the title.</summary>
		public void SetImage (Assembly assembly, string resource)
		{
			SetImage (FormHelper.LoadImage (assembly.GetManifestResourceStream (resource), 16, 16));
		}

		private void SetImage (Image image)
		{
			foreach (Image old in box.Children.OfType<Image> ())
				box.Remove (old);
			box.Prepend (image);
		}

		/// <summary>Does what a click on the item does when it has no sub-items.</summary>
		public void Activate ()
		{
			Activated?.Invoke (this, EventArgs.Empty);
		}

		private void OnClicked (object sender, EventArgs e)
		{
			if (SubItems.Count > 0) {
				if (popover == null) {
					ScrolledWindow scroll = new ScrolledWindow { Child = SubItems.Box, PropagateNaturalWidth = true, PropagateNaturalHeight = true };
					scroll.SetPolicy (PolicyType.Never, PolicyType.Automatic);
					popover = new Popover { HasArrow = false, Child = scroll, Parent = Widget };
					popover.AddCssClass ("menu");
					if (InMenu ())
						popover.Position = PositionType.Right;
				}
				popover.Popup ();
				return;
			}
			for (Widget w = Widget.Parent; w != null; w = w.Parent)
				if (w is Popover menu)
					menu.Popdown ();
			Activated?.Invoke (this, EventArgs.Empty);
		}

		/// <summary>Whether the item is in an open menu rather than in the menu bar.</summary>
		private bool InMenu ()
		{
			for (Widget w = Widget.Parent; w != null; w = w.Parent)
				if (w is Popover)
					return true;
			return false;
		}
	}

	/// <summary>A menu item of GTK, with its sub-items (the flags and the accelerator are not used here).</summary>
	public class GtkMenuItem : MenuItemBase
	{
		public GtkMenuItem (string name, Func<string> getTitle, bool isCheck, bool isRadio, string accelerator, params MenuItemBase [] subItems)
			: base (name, getTitle, subItems)
		{
		}
	}
}
