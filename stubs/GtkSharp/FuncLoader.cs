// Stand-in for the binding's FuncLoader (see GtkSharp.csproj): finds the native functions the generated classes call.
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Each generated class resolves all of its functions in static initialisers, so a symbol the installed library
/// lacks (GTK 4.8 has no gsk_path_*, gsk_stroke_*, fill or paste nodes) loads as a null delegate: the class still
/// loads, and only a call to that one function fails.
/// </summary>
internal static class FuncLoader {
	public static IntPtr GetProcAddress (IntPtr library, string function)
	{
		IntPtr address;
		return NativeLibrary.TryGetExport (library, function, out address) ? address : IntPtr.Zero;
	}

	public static T LoadFunction<T> (IntPtr procaddress)
	{
		return procaddress == IntPtr.Zero ? default (T) : Marshal.GetDelegateForFunctionPointer<T> (procaddress);
	}
}
