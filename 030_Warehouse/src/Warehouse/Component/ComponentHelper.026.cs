using System.Reflection;
using Gtk;

namespace Warehouse.Component
{
	public static partial class ComponentHelper
	{
		/// <summary>
		/// Builds the GTK builder layout embedded in the assembly under the resource name and fills the
		/// owner's [Builder.Object] fields and signal handlers; the layout's root object must be there.
		/// </summary>
		public static void LoadGlade (object owner, Assembly assembly, string resource, string root)
		{
			Builder builder = new Builder (assembly, resource, null);
			if (builder.GetObject (root) == null)
				throw new System.ArgumentException ("No object " + root + " in " + resource);
			builder.Autoconnect (owner);
		}
	}
}

namespace Warehouse.Data
{
	public static class StringFormatExtensions
	{
		/// <summary>The format filled with the arguments, as <see cref="string.Format(string, object[])"/>.</summary>
		public static string FormatString (this string format, params object [] args)
		{
			return string.Format (format, args);
		}
	}
}

namespace Warehouse.Component
{
	public static partial class ComponentHelper
	{
		/// <summary>The check button's label (its markup flag is not used here).</summary>
		public static void SetChildLabelText (this Gtk.CheckButton button, string text, bool markup)
		{
			button.Label = text;
		}
	}
}
