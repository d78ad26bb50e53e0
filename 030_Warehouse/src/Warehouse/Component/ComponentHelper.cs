using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Gtk;

namespace Warehouse.Component
{
	public static class ComponentHelper
	{
		/// <summary>Opens the address (or file) in the system's browser or viewer.</summary>
		public static void OpenUrlInBrowser (string url)
		{
			if (!string.IsNullOrWhiteSpace (url))
				System.Diagnostics.Process.Start (new System.Diagnostics.ProcessStartInfo (url) { UseShellExecute = true });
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
			if (assembly.GetManifestResourceInfo (resource) == null && assembly.GetManifestResourceInfo (root) != null)
				(resource, root) = (root, resource);
			Builder builder = new Builder (assembly, resource, null);
			if (builder.GetObject (root) == null)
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
	}
}
