// Stand-in for the binding's Gtk.Builder (see GtkSharp.csproj): GtkBuilder fed with .ui text, which fills an
// object's [Builder.Object] fields and connects the handlers the XML names.
namespace Gtk {

	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.Xml.Linq;

	/// <summary>
	/// Builds the objects of GTK 4 builder XML. Its &lt;signal&gt; elements are taken out before GTK sees
	/// them (GTK would look the handlers up as C symbols) and connected by Autoconnect to the handler
	/// object's methods of those names instead, as C# event handlers.
	/// </summary>
	public class Builder : GLib.Object {

		/// <summary>
		/// Marks a field that Autoconnect fills with the built object whose id is the field's name (or Name).
		/// </summary>
		[AttributeUsage (AttributeTargets.Field)]
		public class ObjectAttribute : Attribute {

			public ObjectAttribute () {}

			public ObjectAttribute (string name)
			{
				Name = name;
			}

			public string Name { get; }
		}

		class SignalInfo {
			public string ObjectId;
			public string Name;
			public string Handler;
		}

		readonly List<SignalInfo> signals = new List<SignalInfo> ();

		static Builder ()
		{
			// The XML names classes; GTK finds their types only once they are registered.
			gtk_test_register_all_types ();
		}

		public Builder (IntPtr raw) : base (raw) {}

		public Builder () : base (gtk_builder_new ()) {}

		/// <summary>
		/// Builds the embedded resource resource_name of the calling assembly.
		/// </summary>
		public Builder (string resource_name) : this (Assembly.GetCallingAssembly (), resource_name, null) {}

		/// <summary>
		/// Builds the embedded resource resource_name of assembly, translating its strings in
		/// translation_domain (none when null).
		/// </summary>
		public Builder (Assembly assembly, string resource_name, string translation_domain) : this ()
		{
			Stream s = assembly.GetManifestResourceStream (resource_name);
			if (s == null)
				throw new ArgumentException ("No resource " + resource_name + " in " + assembly.GetName ().Name);
			if (translation_domain != null)
				gtk_builder_set_translation_domain (Handle, translation_domain);
			using (StreamReader reader = new StreamReader (s))
				AddFromString (reader.ReadToEnd ());
		}

		public Builder (Stream s) : this ()
		{
			using (StreamReader reader = new StreamReader (s))
				AddFromString (reader.ReadToEnd ());
		}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_builder_get_type ());
			}
		}

		/// <summary>
		/// Builds the objects of the XML text; a GLib.GException tells what GTK found wrong with it.
		/// </summary>
		public void AddFromString (string buffer)
		{
			XDocument doc = XDocument.Parse (buffer);
			foreach (XElement signal in doc.Descendants ("signal").ToList ()) {
				XElement obj = signal.Parent;
				if (obj.Attribute ("id") == null)
					obj.SetAttributeValue ("id", "___signal_object_" + signals.Count);
				signals.Add (new SignalInfo { ObjectId = (string) obj.Attribute ("id"), Name = (string) signal.Attribute ("name"), Handler = (string) signal.Attribute ("handler") });
				signal.Remove ();
			}
			IntPtr error;
			if (!gtk_builder_add_from_string (Handle, doc.ToString (), -1, out error))
				throw new GLib.GException (error);
		}

		public GLib.Object GetObject (string name)
		{
			return GetObject (gtk_builder_get_object (Handle, name));
		}

		/// <summary>
		/// Fills handler's [Builder.Object] fields with the built objects of their ids, and connects each
		/// signal the XML names to handler's method of its handler name (taking the sender and the event's
		/// args, as a C# event handler does).
		/// </summary>
		public void Autoconnect (object handler)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (Type t = handler.GetType (); t != null; t = t.BaseType)
				foreach (FieldInfo field in t.GetFields (flags | BindingFlags.DeclaredOnly)) {
					ObjectAttribute attr = field.GetCustomAttribute<ObjectAttribute> ();
					GLib.Object obj = attr == null ? null : GetObject (attr.Name ?? field.Name);
					if (obj != null && field.FieldType.IsInstanceOfType (obj))
						field.SetValue (handler, obj);
				}
			foreach (SignalInfo signal in signals) {
				// A private handler of a class the handler derives from is found too.
				MethodInfo method = null;
				for (Type t = handler.GetType (); method == null && t != null; t = t.BaseType)
					method = t.GetMethod (signal.Handler, flags | BindingFlags.DeclaredOnly);
				if (method == null)
					throw new MissingMethodException (handler.GetType ().FullName, signal.Handler);
				Type type = Expression.GetDelegateType (method.GetParameters ().Select (p => p.ParameterType).Concat (new[] { method.ReturnType }).ToArray ());
				GetObject (signal.ObjectId).AddSignalHandler (signal.Name, Delegate.CreateDelegate (type, handler, method));
			}
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_builder_get_type ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_builder_new ();
		[DllImport (Libs.Gtk)] static extern void gtk_builder_set_translation_domain (IntPtr builder, [MarshalAs (UnmanagedType.LPUTF8Str)] string domain);
		[DllImport (Libs.Gtk)] static extern bool gtk_builder_add_from_string (IntPtr builder, [MarshalAs (UnmanagedType.LPUTF8Str)] string buffer, IntPtr length, out IntPtr error);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_builder_get_object (IntPtr builder, [MarshalAs (UnmanagedType.LPUTF8Str)] string name);
		[DllImport (Libs.Gtk)] static extern void gtk_test_register_all_types ();
	}
}
