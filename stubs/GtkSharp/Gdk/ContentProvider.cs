// Stand-in for the binding's Gdk.ContentProvider (see GtkSharp.csproj): a GdkContentProvider.
namespace Gdk {

	using System;
	using System.Runtime.InteropServices;

	public class ContentProvider : GLib.Object {

		public ContentProvider (IntPtr raw) : base (raw) {}

		/// <summary>
		/// Offers a copy of the value, in the value's own type (a string is offered as text).
		/// </summary>
		public ContentProvider (GLib.Value value) : base (gdk_content_provider_new_for_value (ref value)) {}

		[DllImport ("libgtk-4.so.1")]
		static extern IntPtr gdk_content_provider_new_for_value (ref GLib.Value value);
	}
}
