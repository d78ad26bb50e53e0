using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Gtk;

namespace Warehouse.Component
{
	public static partial class ComponentHelper
	{
		/// <summary>An image of the picture scaled to the size.</summary>
		public static Image CreateSizedImage (Gdk.Pixbuf pixbuf, int width, int height)
		{
			// GTK 4 shows an image at the icon size unless told its pixel size.
			return new Image (pixbuf.ScaleSimple (width, height, Gdk.InterpType.Bilinear)) { PixelSize = System.Math.Max (width, height) };
		}

		/// <summary>The window a new dialog opens over.</summary>
		public static Gtk.Window TopWindow => Presentation.Dialogs.DialogBase.TopWindow;

		/// <summary>
		/// Builds the GTK builder layout embedded in the calling assembly under the resource name and
		/// fills the owner's [Builder.Object] fields and signal handlers; the layout's root object
		/// must be there. The two names may come in either order.
		/// </summary>
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void LoadLocalGlade (this object owner, string resource, string root)
		{
			Assembly assembly = Assembly.GetCallingAssembly ();
			// A layout whose names the caller keeps in a hidden string table is embedded under its owner's
			// class name ("ShiftOpenDialog.ui"); its objects are found by the owner's field names.
			// (A subclass made elsewhere, e.g. 019's DlgShiftCntrl, finds the layout of the class it derives from.)
			bool byOwner = false;
			System.Type ownerType = owner.GetType ();
			while (ownerType.BaseType != null && assembly.GetManifestResourceInfo (ownerType.Name + ".ui") == null)
				ownerType = ownerType.BaseType;
			if (assembly.GetManifestResourceInfo (resource) == null && assembly.GetManifestResourceInfo (root) == null &&
				assembly.GetManifestResourceInfo (ownerType.Name + ".ui") != null) {
				resource = ownerType.Name + ".ui";
				byOwner = true;
			} else if (assembly.GetManifestResourceInfo (resource) == null && assembly.GetManifestResourceInfo (root) != null)
				(resource, root) = (root, resource);
			Builder builder = new Builder (assembly, resource, null);
			if (!byOwner && builder.GetObject (root) == null)
				throw new System.ArgumentException ("No object " + root + " in " + resource);
			builder.Autoconnect (owner);
		}

		/// <summary>
		/// Shows the image in the button, before its label.
		/// </summary>
		public static void SetChildImage (this Button button, Image image)
		{
			Box box = GetChildBox (button);
			foreach (Image old in box.Children.OfType<Image> ())
				box.Remove (old);
			box.Prepend (image);
		}

		/// <summary>
		/// Shows the text as the button's label, after its image.
		/// </summary>
		public static void SetChildLabelText (this Button button, string text)
		{
			Box box = GetChildBox (button);
			Label label = box.Children.OfType<Label> ().FirstOrDefault ();
			if (label == null)
				box.Append (label = new Label ());
			label.SetText (text);
		}

		/// <summary>
		/// The box that holds the button's image and label; a text the button had moves into it.
		/// </summary>
		private static Box GetChildBox (Button button)
		{
			if (button.Child is Box box)
				return box;
			string text = button.Label;
			box = new Box (Orientation.Horizontal, 4) { Halign = Align.Center };
			button.Child = box;
			if (!string.IsNullOrEmpty (text))
				box.Append (new Label (text));
			return box;
		}

		/// <summary>Opens the address or file with the desktop's program for it.</summary>
		public static void OpenUrlInBrowser (string url)
		{
			try {
				System.Diagnostics.Process.Start (new System.Diagnostics.ProcessStartInfo (url) { UseShellExecute = true });
			} catch (System.ComponentModel.Win32Exception ex) {
				Business.ErrorHandling.LogException (ex, Business.ErrorSeverity.Warning);
			}
		}
	}
}
