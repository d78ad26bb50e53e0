// Stand-in for the binding's GLib.GType (see GtkSharp.csproj): a native type id and the map to managed types.
namespace GLib {

	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using System.Text.RegularExpressions;

	/// <summary>
	/// A GType, plus the two-way map between native types and the managed classes that wrap them. A native
	/// type is found by its name: the class Gsk.GLRenderer wraps GskGLRenderer (namespace GLib stands for the
	/// prefix G); a native type with no class of its own takes the class of its nearest ancestor that has one.
	/// A managed subclass of a wrapped class gets a native type of its own, derived from its parent's, whose
	/// class_init points the class vfuncs the subclass overrides (see AddVirtual) at thunks that call the
	/// managed override.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]
	public struct GType {

		IntPtr val;

		public static readonly GType Pointer = new GType ((IntPtr) (17 << 2));

		public GType (IntPtr val)
		{
			this.val = val;
		}

		public IntPtr Val {
			get {
				return val;
			}
		}

		static readonly Dictionary<IntPtr, Type> types = new Dictionary<IntPtr, Type> ();
		static readonly Dictionary<Type, GType> gtypes = new Dictionary<Type, GType> ();
		static readonly Dictionary<string, Type> by_native_name = new Dictionary<string, Type> ();
		static readonly HashSet<Assembly> scanned = new HashSet<Assembly> ();
		static readonly HashSet<IntPtr> managed = new HashSet<IntPtr> ();
		static readonly List<VirtualMethod> virtuals = new List<VirtualMethod> ();

		class VirtualMethod {
			public Type Declaring;
			public uint Offset;
			public IntPtr Thunk;
			public string[] Methods;
		}

		public static void Register (GType native_type, Type type)
		{
			lock (types) {
				types [native_type.Val] = type;
				gtypes [type] = native_type;
			}
		}

		/// <summary>
		/// The managed class for instances of the native type typeid; GLib.Object when no ancestor is wrapped.
		/// </summary>
		public static Type LookupType (IntPtr typeid)
		{
			lock (types) {
				for (IntPtr t = typeid; t != IntPtr.Zero; t = g_type_parent (t)) {
					Type type;
					if (!types.TryGetValue (t, out type) && !ByNativeName (Marshaller.Utf8PtrToString (g_type_name (t)), out type))
						continue;
					types [typeid] = type;
					return type;
				}
				return typeof (Object);
			}
		}

		static bool ByNativeName (string name, out Type type)
		{
			Assembly binding = typeof (Object).Assembly;
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies ()) {
				if (!scanned.Add (asm) || (asm != binding && !asm.GetReferencedAssemblies ().Any (a => a.Name == binding.GetName ().Name)))
					continue;
				Type[] all;
				try {
					all = asm.GetTypes ();
				} catch (ReflectionTypeLoadException e) {
					all = e.Types.Where (t => t != null).ToArray ();
				}
				foreach (Type t in all)
					if (!t.IsNested && t.Namespace != null && t.IsSubclassOf (typeof (Object)))
						by_native_name [(t.Namespace == "GLib" ? "G" : t.Namespace) + t.Name] = t;
			}
			return by_native_name.TryGetValue (name, out type);
		}

		/// <summary>
		/// The native type of a managed class: its own static GType property if it wraps a native class,
		/// otherwise a native type registered now, under its full name, as a subclass of its parent's.
		/// </summary>
		public static unsafe GType LookupGType (Type type)
		{
			lock (types) {
				GType gtype;
				if (gtypes.TryGetValue (type, out gtype))
					return gtype;

				PropertyInfo pi = type.GetProperty ("GType", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
				if (pi != null && pi.PropertyType == typeof (GType)) {
					gtype = (GType) pi.GetValue (null);
					gtypes [type] = gtype;
					return gtype;
				}

				GType parent = LookupGType (type.BaseType);
				GTypeQuery query;
				g_type_query (parent.Val, out query);
				string name = Regex.Replace (type.FullName, "[^A-Za-z0-9_-]", "_");
				IntPtr id = g_type_from_name (name);
				if (id == IntPtr.Zero)
					id = g_type_register_static_simple (parent.Val, name, query.class_size, &ClassInit, query.instance_size, IntPtr.Zero, 0);
				gtype = new GType (id);
				managed.Add (id);
				Register (gtype, type);
				return gtype;
			}
		}

		/// <summary>
		/// Says that the class vfunc at offset in the class struct of declaring's native type is overridden by
		/// any of the managed virtual methods named, and is then served by thunk.
		/// </summary>
		internal static void AddVirtual (Type declaring, uint offset, IntPtr thunk, params string[] methods)
		{
			lock (virtuals)
				virtuals.Add (new VirtualMethod { Declaring = declaring, Offset = offset, Thunk = thunk, Methods = methods });
		}

		/// <summary>
		/// The vfunc at offset of the nearest native (not managed) class of instance, to chain up to.
		/// </summary>
		internal static IntPtr ParentVirtual (IntPtr instance, uint offset)
		{
			IntPtr t = Marshal.ReadIntPtr (Marshal.ReadIntPtr (instance));
			lock (types)
				while (managed.Contains (t))
					t = g_type_parent (t);
			return Marshal.ReadIntPtr (g_type_class_peek (t), (int) offset);
		}

		/// <summary>
		/// The size of the class struct of a native type, where a subclass's own vfuncs start.
		/// </summary>
		internal static uint ClassSize (IntPtr type)
		{
			GTypeQuery query;
			g_type_query (type, out query);
			return query.class_size;
		}

		[UnmanagedCallersOnly (CallConvs = new[] { typeof (CallConvCdecl) })]
		static void ClassInit (IntPtr g_class, IntPtr class_data)
		{
			try {
				Type type = LookupType (Marshal.ReadIntPtr (g_class));
				for (Type t = type; t != null; t = t.BaseType)
					RuntimeHelpers.RunClassConstructor (t.TypeHandle);
				lock (virtuals)
					foreach (VirtualMethod v in virtuals)
						if (v.Declaring.IsAssignableFrom (type) && v.Methods.Any (m => Overrides (type, v.Declaring, m)))
							Marshal.WriteIntPtr (g_class, (int) v.Offset, v.Thunk);
			} catch (Exception e) {
				ExceptionManager.RaiseUnhandledException (e, true);
			}
		}

		static bool Overrides (Type type, Type declaring, string name)
		{
			return type.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.Any (m => m.Name == name && m.DeclaringType != declaring && m.GetBaseDefinition ().DeclaringType == declaring);
		}

		[StructLayout (LayoutKind.Sequential)]
		struct GTypeQuery {
			public IntPtr type;
			public IntPtr type_name;
			public uint class_size;
			public uint instance_size;
		}

		[DllImport ("libgobject-2.0.so.0")]
		static extern IntPtr g_type_name (IntPtr type);

		[DllImport ("libgobject-2.0.so.0")]
		static extern IntPtr g_type_parent (IntPtr type);

		[DllImport ("libgobject-2.0.so.0")]
		static extern IntPtr g_type_from_name ([MarshalAs (UnmanagedType.LPUTF8Str)] string name);

		[DllImport ("libgobject-2.0.so.0")]
		static extern void g_type_query (IntPtr type, out GTypeQuery query);

		[DllImport ("libgobject-2.0.so.0")]
		static extern IntPtr g_type_class_peek (IntPtr type);

		[DllImport ("libgobject-2.0.so.0")]
		static extern unsafe IntPtr g_type_register_static_simple (IntPtr parent, [MarshalAs (UnmanagedType.LPUTF8Str)] string name, uint class_size, delegate* unmanaged[Cdecl]<IntPtr, IntPtr, void> class_init, uint instance_size, IntPtr instance_init, int flags);
	}
}
