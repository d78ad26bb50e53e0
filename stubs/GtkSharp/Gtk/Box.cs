// Stand-in for the binding's Gtk.Box and Gtk.BoxPacking (see GtkSharp.csproj): GtkBox, with GTK 3's packing.
namespace Gtk {

	using System;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	/// <summary>
	/// A row or column of widgets. GTK 3's PackStart/PackEnd (expand, fill, padding) are kept: expand sets the
	/// child's expand along the box, fill false centres a child that has no alignment of its own, padding is
	/// added to its margins along the box. End-packed children follow the start-packed ones, the latest
	/// first, and the first of them takes the spare room (aligned to the end) when no child expands, so the
	/// group sits at the far end as in GTK 3.
	/// </summary>
	public class Box : Widget {

		class Packing {
			public bool Expand;
			public uint Padding;
			public bool AtEnd;
		}

		static readonly ConditionalWeakTable<Widget, Packing> packing = new ConditionalWeakTable<Widget, Packing> ();

		public Box (IntPtr raw) : base (raw) {}

		/// <summary>
		/// GTK 3's VBox: a vertical box without spacing.
		/// </summary>
		public Box () : this (Orientation.Vertical, 0) {}

		public Box (Orientation orientation, int spacing)
		{
			if (GetType () == typeof (Box))
				Raw = gtk_box_new (orientation, spacing);
			else
				CreateNativeObject (new[] { "orientation", "spacing" }, new object[] { orientation, spacing });
		}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_box_get_type ());
			}
		}

		public Orientation Orientation {
			get { return GetProperty<Orientation> ("orientation"); }
			set { SetProperty ("orientation", value); }
		}

		public int Spacing {
			get { return GetProperty<int> ("spacing"); }
			set { SetProperty ("spacing", value); }
		}

		public bool Homogeneous {
			get { return GetProperty<bool> ("homogeneous"); }
			set { SetProperty ("homogeneous", value); }
		}

		public void Append (Widget child)
		{
			gtk_box_append (Handle, child.Handle);
		}

		public void Prepend (Widget child)
		{
			gtk_box_prepend (Handle, child.Handle);
		}

		/// <summary>
		/// GTK 3's container add: packed at the start, not expanding.
		/// </summary>
		public override void Add (Widget widget)
		{
			PackStart (widget, false, true, 0);
		}

		public override void Remove (Widget widget)
		{
			gtk_box_remove (Handle, widget.Handle);
		}

		/// <summary>Takes every child out of the box.</summary>
		public void RemoveAll ()
		{
			while (FirstChild is Widget child)
				gtk_box_remove (Handle, child.Handle);
		}

		public void PackStart (Widget child, bool expand, bool fill, uint padding)
		{
			Pack (child, expand, fill, padding, false);
		}

		public void PackEnd (Widget child, bool expand, bool fill, uint padding)
		{
			Pack (child, expand, fill, padding, true);
		}

		void Pack (Widget child, bool expand, bool fill, uint padding, bool at_end)
		{
			Packing old;
			uint undo = packing.TryGetValue (child, out old) ? old.Padding : 0;
			packing.AddOrUpdate (child, new Packing { Expand = expand, Padding = padding, AtEnd = at_end });
			if (Orientation == Orientation.Horizontal) {
				child.Hexpand = expand;
				child.MarginStart += (int) (padding - undo);
				child.MarginEnd += (int) (padding - undo);
				if (!fill && child.Halign == Align.Fill)
					child.Halign = Align.Center;
			} else {
				child.Vexpand = expand;
				child.MarginTop += (int) (padding - undo);
				child.MarginBottom += (int) (padding - undo);
				if (!fill && child.Valign == Align.Fill)
					child.Valign = Align.Center;
			}
			// Both groups meet before the first end-packed child.
			Widget first_end = Children.FirstOrDefault (c => c != child && IsAtEnd (c));
			if (first_end == null)
				gtk_box_append (Handle, child.Handle);
			else
				gtk_box_insert_child_after (Handle, child.Handle, gtk_widget_get_prev_sibling (first_end.Handle));
			LayOutEnds ();
		}

		static bool IsAtEnd (Widget child)
		{
			Packing p;
			return packing.TryGetValue (child, out p) && p.AtEnd;
		}

		void LayOutEnds ()
		{
			bool horizontal = Orientation == Orientation.Horizontal;
			Widget[] children = Children;
			bool any_expands = children.Any (c => { Packing p; return packing.TryGetValue (c, out p) && p.Expand; });
			Widget first_end = children.FirstOrDefault (IsAtEnd);
			foreach (Widget c in children) {
				Packing p;
				if (!packing.TryGetValue (c, out p) || !p.AtEnd)
					continue;
				bool push = c == first_end && !any_expands;
				if (horizontal)
					c.Hexpand = p.Expand || push;
				else
					c.Vexpand = p.Expand || push;
				if (push && horizontal)
					c.Halign = Align.End;
				else if (push)
					c.Valign = Align.End;
			}
		}

		/// <summary>
		/// Moves child to index position among the children; a negative position is the end.
		/// </summary>
		public void ReorderChild (Widget child, int position)
		{
			Widget[] others = Children.Where (c => c != child).ToArray ();
			if (position < 0 || position > others.Length)
				position = others.Length;
			gtk_box_reorder_child_after (Handle, child.Handle, position == 0 ? IntPtr.Zero : others [position - 1].Handle);
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_box_get_type ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_box_new (Orientation orientation, int spacing);
		[DllImport (Libs.Gtk)] static extern void gtk_box_append (IntPtr box, IntPtr child);
		[DllImport (Libs.Gtk)] static extern void gtk_box_prepend (IntPtr box, IntPtr child);
		[DllImport (Libs.Gtk)] static extern void gtk_box_remove (IntPtr box, IntPtr child);
		[DllImport (Libs.Gtk)] static extern void gtk_box_insert_child_after (IntPtr box, IntPtr child, IntPtr sibling);
		[DllImport (Libs.Gtk)] static extern void gtk_box_reorder_child_after (IntPtr box, IntPtr child, IntPtr sibling);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_widget_get_prev_sibling (IntPtr widget);
	}

	public static class BoxPacking {

		/// <summary>
		/// GTK 3's pack_start on a GTK 4 box, as Box.PackStart.
		/// </summary>
		public static void PackStartClassic (this Box box, Widget child, bool expand, bool fill, uint padding)
		{
			box.PackStart (child, expand, fill, padding);
		}

		/// <summary>GTK 3's pack_end on a GTK 4 box, as Box.PackEnd.</summary>
		public static void PackEndClassic (this Box box, Widget child, bool expand, bool fill, uint padding)
		{
			box.PackEnd (child, expand, fill, padding);
		}
	}
}
