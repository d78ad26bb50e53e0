// Stand-in for the binding's GLib.Object (see GtkSharp.csproj): the base of every wrapped GObject.
namespace GLib {

	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Wraps a GObject. There is one wrapper per native object at a time, found again by GetObject; it holds
	/// the object through a toggle reference (ToggleRef), so the wrapper stays alive while native code keeps
	/// the object and may be collected once it alone does.
	/// </summary>
	public class Object : IDisposable {

		IntPtr handle;
		ToggleRef tref;
		Dictionary<string, Signal> signals;
		Hashtable data;

		internal static readonly Dictionary<IntPtr, ToggleRef> Objects = new Dictionary<IntPtr, ToggleRef> ();

		/// <summary>
		/// Adopts one reference to raw that the caller holds (a floating one is sunk).
		/// </summary>
		public Object (IntPtr raw)
		{
			Raw = raw;
		}

		protected Object () {}

		~Object ()
		{
			if (tref != null)
				tref.QueueFree ();
		}

		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}

		/// <summary>Lets the native object go; a subclass frees what it holds first.</summary>
		protected virtual void Dispose (bool disposing)
		{
			Raw = IntPtr.Zero;
		}

		protected IntPtr Raw {
			get {
				return handle;
			}
			set {
				if (handle == value)
					return;
				if (tref != null) {
					tref.Free ();
					tref = null;
				}
				handle = value;
				if (value == IntPtr.Zero)
					return;
				if (g_object_is_floating (value))
					g_object_ref_sink (value);
				tref = new ToggleRef (this);
				lock (Objects)
					Objects [value] = tref;
			}
		}

		public IntPtr Handle {
			get {
				return handle;
			}
		}

		/// <summary>
		/// The handle with a new reference that goes to the caller.
		/// </summary>
		public IntPtr OwnedHandle {
			get {
				return g_object_ref (handle);
			}
		}

		public static GType GType {
			get {
				return new GType (g_object_get_type ());
			}
		}

		/// <summary>
		/// The live wrapper of o, or null if it has none.
		/// </summary>
		public static Object TryGetObject (IntPtr o)
		{
			ToggleRef tref;
			lock (Objects)
				Objects.TryGetValue (o, out tref);
			return tref == null ? null : tref.Target;
		}

		public static Object GetObject (IntPtr o)
		{
			return GetObject (o, false);
		}

		/// <summary>
		/// The wrapper of o: the live one, or a new one of the class that wraps o's native type. owned_ref says
		/// that the caller hands its reference over.
		/// </summary>
		public static Object GetObject (IntPtr o, bool owned_ref)
		{
			if (o == IntPtr.Zero)
				return null;

			ToggleRef tref;
			lock (Objects)
				Objects.TryGetValue (o, out tref);
			Object obj = tref == null ? null : tref.Target;
			if (obj != null) {
				if (owned_ref)
					g_object_unref (o);
				return obj;
			}

			if (!owned_ref && !g_object_is_floating (o))
				g_object_ref (o);
			// A collected wrapper whose reference waits to be dropped on the main loop.
			if (tref != null)
				tref.Free ();
			// The class of an instance is its first field, and the type id the first field of the class.
			Type type = GType.LookupType (Marshal.ReadIntPtr (Marshal.ReadIntPtr (o)));
			return (Object) Activator.CreateInstance (type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { o }, null);
		}

		/// <summary>
		/// Creates the native object for a managed subclass, as an instance of the native type of its own.
		/// </summary>
		protected void CreateNativeObject (string[] names, Value[] vals)
		{
			IntPtr[] native_names = new IntPtr [names.Length];
			for (int i = 0; i < names.Length; i++)
				native_names [i] = Marshaller.StringToPtrGStrdup (names [i]);
			Raw = g_object_new_with_properties (GType.LookupGType (GetType ()).Val, (uint) names.Length, native_names, vals);
			foreach (IntPtr name in native_names)
				Marshaller.Free (name);
		}

		/// <summary>
		/// As above, with the named properties (construct-only ones included) set to vals, each converted to
		/// the property's type.
		/// </summary>
		protected void CreateNativeObject (string[] names = null, object[] vals = null)
		{
			names = names ?? new string [0];
			IntPtr klass = g_type_class_ref (GType.LookupGType (GetType ()).Val);
			Value[] values = new Value [names.Length];
			for (int i = 0; i < names.Length; i++)
				values [i] = new Value (PropertyType (klass, names [i]), vals [i]);
			g_type_class_unref (klass);
			CreateNativeObject (names, values);
			for (int i = 0; i < values.Length; i++)
				values [i].Unset ();
		}

		// GParamSpec is its type instance, name and flags, then the value type.
		static IntPtr PropertyType (IntPtr klass, string name)
		{
			IntPtr pspec = g_object_class_find_property (klass, name);
			if (pspec == IntPtr.Zero)
				throw new ArgumentException ("No property " + name);
			return Marshal.ReadIntPtr (pspec, 3 * IntPtr.Size);
		}

		/// <summary>
		/// The value of the GObject property name, as Value.Val reads it (an enum T from its int).
		/// </summary>
		protected T GetProperty<T> (string name)
		{
			Value v = new Value (PropertyType (Marshal.ReadIntPtr (handle), name));
			g_object_get_property (handle, name, ref v);
			object val = v.Val;
			v.Unset ();
			if (typeof (T).IsEnum)
				return (T) Enum.ToObject (typeof (T), val);
			return val is T t ? t : default (T);
		}

		protected void SetProperty (string name, object val)
		{
			Value v = new Value (PropertyType (Marshal.ReadIntPtr (handle), name), val);
			g_object_set_property (handle, name, ref v);
			v.Unset ();
		}

		internal Dictionary<string, Signal> Signals {
			get {
				return signals ?? (signals = new Dictionary<string, Signal> ());
			}
		}

		/// <summary>
		/// Connects handler to the native signal name (detailed as in "notify::label"), as a C# event does.
		/// </summary>
		protected internal void AddSignalHandler (string name, Delegate handler)
		{
			Signal.Add (this, name, handler);
		}

		protected internal void RemoveSignalHandler (string name, Delegate handler)
		{
			Signal.Remove (this, name, handler);
		}

		/// <summary>
		/// Calls handler whenever the GObject property changes.
		/// </summary>
		public void AddNotification (string property, NotifyHandler handler)
		{
			AddSignalHandler ("notify::" + property, handler);
		}

		/// <summary>
		/// Values the program keeps with this object, by key; a missing key reads as null.
		/// </summary>
		public Hashtable Data {
			get {
				return data ?? (data = new Hashtable ());
			}
		}

		static AbiStruct _class_abi = null;
		/// <summary>
		/// GObjectClass.
		/// </summary>
		public static AbiStruct class_abi {
			get {
				if (_class_abi == null) {
					uint p = (uint) IntPtr.Size;
					_class_abi = new AbiStruct (new List<AbiField> {
						new AbiField ("g_type_class", p, p),
						new AbiField ("construct_properties", p, p),
						new AbiField ("constructor", p, p),
						new AbiField ("set_property", p, p),
						new AbiField ("get_property", p, p),
						new AbiField ("dispose", p, p),
						new AbiField ("finalize", p, p),
						new AbiField ("dispatch_properties_changed", p, p),
						new AbiField ("notify", p, p),
						new AbiField ("constructed", p, p),
						new AbiField ("flags", p, p),
						new AbiField ("n_construct_properties", p, p),
						new AbiField ("pspecs", p, p),
						new AbiField ("n_pspecs", p, p),
						new AbiField ("pdummy", 3 * p, p),
					});
				}
				return _class_abi;
			}
		}

		static AbiStruct _abi_info = null;
		/// <summary>
		/// GObject.
		/// </summary>
		public static AbiStruct abi_info {
			get {
				if (_abi_info == null) {
					uint p = (uint) IntPtr.Size;
					_abi_info = new AbiStruct (new List<AbiField> {
						new AbiField ("g_type_instance", p, p),
						new AbiField ("ref_count", 4, 4),
						new AbiField ("qdata", p, p),
					});
				}
				return _abi_info;
			}
		}

		[DllImport ("libgobject-2.0.so.0")]
		static extern IntPtr g_object_get_type ();

		[DllImport ("libgobject-2.0.so.0")]
		static extern IntPtr g_type_class_ref (IntPtr type);

		[DllImport ("libgobject-2.0.so.0")]
		static extern void g_type_class_unref (IntPtr klass);

		[DllImport ("libgobject-2.0.so.0")]
		static extern IntPtr g_object_class_find_property (IntPtr klass, [MarshalAs (UnmanagedType.LPUTF8Str)] string property_name);

		[DllImport ("libgobject-2.0.so.0")]
		static extern void g_object_get_property (IntPtr raw, [MarshalAs (UnmanagedType.LPUTF8Str)] string property_name, ref Value value);

		[DllImport ("libgobject-2.0.so.0")]
		static extern void g_object_set_property (IntPtr raw, [MarshalAs (UnmanagedType.LPUTF8Str)] string property_name, ref Value value);

		[DllImport ("libgobject-2.0.so.0")]
		static extern IntPtr g_object_new_with_properties (IntPtr object_type, uint n_properties, IntPtr[] names, Value[] values);

		[DllImport ("libgobject-2.0.so.0")]
		internal static extern IntPtr g_object_ref (IntPtr raw);

		[DllImport ("libgobject-2.0.so.0")]
		internal static extern void g_object_unref (IntPtr raw);

		[DllImport ("libgobject-2.0.so.0")]
		static extern IntPtr g_object_ref_sink (IntPtr raw);

		[DllImport ("libgobject-2.0.so.0")]
		static extern bool g_object_is_floating (IntPtr raw);
	}
}
