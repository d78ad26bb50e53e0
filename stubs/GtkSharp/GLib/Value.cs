// Stand-in for the binding's GLib.Value (see GtkSharp.csproj): a GValue, laid out as the native one.
namespace GLib {

	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// GValue: its type and two words of data. Arrays of it go to native calls as they are. Val reads it by its
	/// fundamental type: objects come back as their wrappers, enums as int, flags as uint, boxed and pointer
	/// values as IntPtr.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]
	public struct Value {
		IntPtr type;
		long data1;
		long data2;

		const int TBoolean = 5 << 2, TInt = 6 << 2, TUInt = 7 << 2, TLong = 8 << 2, TULong = 9 << 2, TInt64 = 10 << 2,
			TUInt64 = 11 << 2, TEnum = 12 << 2, TFlags = 13 << 2, TFloat = 14 << 2, TDouble = 15 << 2, TString = 16 << 2,
			TBoxed = 18 << 2, TGObject = 20 << 2, TInterface = 2 << 2;

		/// <summary>
		/// A string value, which holds its own copy of val.
		/// </summary>
		public Value (string val) : this ((IntPtr) TString, val) {}

		/// <summary>
		/// An empty value of the native type gtype, for a native call to fill in.
		/// </summary>
		internal Value (IntPtr gtype)
		{
			type = IntPtr.Zero;
			data1 = data2 = 0;
			g_value_init (ref this, gtype);
		}

		/// <summary>
		/// A value of the native type gtype holding val, converted as Val would give it back.
		/// </summary>
		internal Value (IntPtr gtype, object val) : this (gtype)
		{
			Set (val);
		}

		public object Val {
			get {
				switch ((int) g_type_fundamental (type)) {
				case TBoolean: return g_value_get_boolean (ref this);
				case TInt: return g_value_get_int (ref this);
				case TUInt: return g_value_get_uint (ref this);
				case TLong: case TInt64: return g_value_get_int64 (ref this);
				case TULong: case TUInt64: return g_value_get_uint64 (ref this);
				case TEnum: return g_value_get_enum (ref this);
				case TFlags: return g_value_get_flags (ref this);
				case TFloat: return g_value_get_float (ref this);
				case TDouble: return g_value_get_double (ref this);
				case TString: return Marshaller.Utf8PtrToString (g_value_get_string (ref this));
				case TGObject: case TInterface: return Object.GetObject (g_value_get_object (ref this));
				default: return (IntPtr) data1;
				}
			}
		}

		void Set (object val)
		{
			switch ((int) g_type_fundamental (type)) {
			case TBoolean: g_value_set_boolean (ref this, Convert.ToBoolean (val)); break;
			case TInt: g_value_set_int (ref this, Convert.ToInt32 (val)); break;
			case TUInt: g_value_set_uint (ref this, Convert.ToUInt32 (val)); break;
			case TLong: case TInt64: g_value_set_int64 (ref this, Convert.ToInt64 (val)); break;
			case TULong: case TUInt64: g_value_set_uint64 (ref this, Convert.ToUInt64 (val)); break;
			case TEnum: g_value_set_enum (ref this, Convert.ToInt32 (val)); break;
			case TFlags: g_value_set_flags (ref this, Convert.ToUInt32 (val)); break;
			case TFloat: g_value_set_float (ref this, Convert.ToSingle (val)); break;
			case TDouble: g_value_set_double (ref this, Convert.ToDouble (val)); break;
			case TString: g_value_set_string (ref this, (string) val); break;
			case TGObject: case TInterface: g_value_set_object (ref this, val == null ? IntPtr.Zero : ((Object) val).Handle); break;
			case TBoxed: g_value_set_boxed (ref this, val is Opaque o ? o.Handle : val == null ? IntPtr.Zero : (IntPtr) val); break;
			default: g_value_set_pointer (ref this, val == null ? IntPtr.Zero : (IntPtr) val); break;
			}
		}

		/// <summary>
		/// Releases what the value holds (a string copy, an object reference).
		/// </summary>
		internal void Unset ()
		{
			g_value_unset (ref this);
		}

		/// <summary>
		/// Writes val into the empty GValue at ptr, which a native caller has already set to its type.
		/// </summary>
		internal static void SetNative (IntPtr ptr, object val)
		{
			Value v = Marshal.PtrToStructure<Value> (ptr);
			v.Set (val);
			Marshal.StructureToPtr (v, ptr, false);
		}

		const string Lib = "libgobject-2.0.so.0";
		[DllImport (Lib)] static extern IntPtr g_type_fundamental (IntPtr type);
		[DllImport (Lib)] static extern IntPtr g_value_init (ref Value value, IntPtr gtype);
		[DllImport (Lib)] static extern void g_value_unset (ref Value value);
		[DllImport (Lib)] static extern bool g_value_get_boolean (ref Value value);
		[DllImport (Lib)] static extern void g_value_set_boolean (ref Value value, bool v);
		[DllImport (Lib)] static extern int g_value_get_int (ref Value value);
		[DllImport (Lib)] static extern void g_value_set_int (ref Value value, int v);
		[DllImport (Lib)] static extern uint g_value_get_uint (ref Value value);
		[DllImport (Lib)] static extern void g_value_set_uint (ref Value value, uint v);
		[DllImport (Lib)] static extern long g_value_get_int64 (ref Value value);
		[DllImport (Lib)] static extern void g_value_set_int64 (ref Value value, long v);
		[DllImport (Lib)] static extern ulong g_value_get_uint64 (ref Value value);
		[DllImport (Lib)] static extern void g_value_set_uint64 (ref Value value, ulong v);
		[DllImport (Lib)] static extern int g_value_get_enum (ref Value value);
		[DllImport (Lib)] static extern void g_value_set_enum (ref Value value, int v);
		[DllImport (Lib)] static extern uint g_value_get_flags (ref Value value);
		[DllImport (Lib)] static extern void g_value_set_flags (ref Value value, uint v);
		[DllImport (Lib)] static extern float g_value_get_float (ref Value value);
		[DllImport (Lib)] static extern void g_value_set_float (ref Value value, float v);
		[DllImport (Lib)] static extern double g_value_get_double (ref Value value);
		[DllImport (Lib)] static extern void g_value_set_double (ref Value value, double v);
		[DllImport (Lib)] static extern IntPtr g_value_get_string (ref Value value);
		[DllImport (Lib)] static extern void g_value_set_string (ref Value value, [MarshalAs (UnmanagedType.LPUTF8Str)] string v);
		[DllImport (Lib)] static extern IntPtr g_value_get_object (ref Value value);
		[DllImport (Lib)] static extern void g_value_set_object (ref Value value, IntPtr v);
		[DllImport (Lib)] static extern void g_value_set_boxed (ref Value value, IntPtr v);
		[DllImport (Lib)] static extern void g_value_set_pointer (ref Value value, IntPtr v);
	}
}
