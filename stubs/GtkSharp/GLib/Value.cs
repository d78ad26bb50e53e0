// Stand-in for the binding's GLib.Value (see GtkSharp.csproj): a GValue, laid out as the native one.
namespace GLib {

	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// GValue: its type and two words of data. Arrays of it go to native calls as they are.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]
	public struct Value {
		IntPtr type;
		long data1;
		long data2;
	}
}
