using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Warehouse.Component
{
	/// <summary>
	/// Lets an assembly's P/Invokes name the native libraries by their macOS file names
	/// ("libgobject-2.0.0.dylib"): elsewhere each such name loads the library's ELF soname
	/// ("libgobject-2.0.so.0").
	/// </summary>
	public static class NativeLibraries
	{
		static readonly Regex dylib = new Regex (@"^(lib.+-\d+\.\d+)\.(\d+)\.dylib$");

		public static void Register (Assembly assembly)
		{
			NativeLibrary.SetDllImportResolver (assembly, Resolve);
		}

		static IntPtr Resolve (string name, Assembly assembly, DllImportSearchPath? searchPath)
		{
			Match match = dylib.Match (name);
			IntPtr handle;
			if (OperatingSystem.IsMacOS () || !match.Success
				|| !NativeLibrary.TryLoad (match.Groups [1].Value + ".so." + match.Groups [2].Value, assembly, searchPath, out handle))
				return IntPtr.Zero;
			return handle;
		}
	}
}
