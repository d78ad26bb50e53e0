using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Runtime.Loader;
using System.Text;

namespace ValtaTro.Addins
{
	/// <summary>
	/// The add-in registry. On first use it scans the assemblies beside the program (the core, the
	/// program and every part, that is each assembly that is or references the core) for
	/// <see cref="ExtensionAttribute"/> classes and keeps them by path.
	/// </summary>
	public static class AddinManager
	{
		public const string ScanDataFile = "addins.scandata";

		private static readonly object sync = new object ();
		private static Dictionary<string, List<TypeExtensionNode>> nodes;

		public static ExtensionNode [] GetExtensionNodes (string path)
		{
			return GetNodes (path).ToArray<ExtensionNode> ();
		}

		/// <summary>
		/// The one instance of each extension of the path, created on first request.
		/// </summary>
		public static object [] GetExtensionObjects (string path)
		{
			List<object> objects = new List<object> ();
			foreach (TypeExtensionNode node in GetNodes (path))
				try {
					objects.Add (node.GetInstance ());
				} catch (Exception ex) {
					// One add-in that fails to start leaves the others of the path working.
					Warehouse.Business.ErrorHandling.LogException (ex);
				}
			return objects.ToArray ();
		}

		public static T [] GetExtensionObjects<T> (string path)
		{
			return GetExtensionObjects (path).OfType<T> ().ToArray ();
		}

		/// <summary>
		/// Writes the scan result to the folder: for each assembly a line "[name]", then one line
		/// "path&lt;TAB&gt;type" per extension. Returns the file written.
		/// </summary>
		public static string WriteScanData (string folder)
		{
			Directory.CreateDirectory (folder);
			StringBuilder text = new StringBuilder ();
			foreach (var assembly in Scan ().SelectMany (p => p.Value).GroupBy (n => n.Type.Assembly.GetName ().Name).OrderBy (g => g.Key, StringComparer.Ordinal)) {
				text.Append ('[').Append (assembly.Key).Append ("]\n");
				foreach (TypeExtensionNode node in assembly.OrderBy (n => n.Path, StringComparer.Ordinal).ThenBy (n => n.Type.FullName, StringComparer.Ordinal))
					text.Append (node.Path).Append ('\t').Append (node.Type.FullName).Append ('\n');
			}
			string file = Path.Combine (folder, ScanDataFile);
			File.WriteAllText (file, text.ToString ());
			return file;
		}

		/// <summary>The classes (not abstract) of the program's assemblies that derive from the type.</summary>
		public static Type [] FindTypes (Type baseType)
		{
			return LoadAssemblies ().SelectMany (GetTypes).Where (t => !t.IsAbstract && baseType.IsAssignableFrom (t)).ToArray ();
		}

		private static List<TypeExtensionNode> GetNodes (string path)
		{
			return Scan ().TryGetValue (path, out var list) ? list : new List<TypeExtensionNode> ();
		}

		private static Dictionary<string, List<TypeExtensionNode>> Scan ()
		{
			lock (sync) {
				if (nodes != null)
					return nodes;

				var found = new Dictionary<string, List<TypeExtensionNode>> ();
				foreach (Assembly assembly in LoadAssemblies ())
					foreach (Type type in GetTypes (assembly).OrderBy (t => t.FullName, StringComparer.Ordinal))
						foreach (ExtensionAttribute attribute in type.GetCustomAttributes<ExtensionAttribute> (false)) {
							string path = attribute.Path ?? GetTypeExtensionPoint (type);
							if (path == null || type.IsAbstract)
								continue;
							if (!found.TryGetValue (path, out var list))
								found [path] = list = new List<TypeExtensionNode> ();
							list.Add (new TypeExtensionNode { Path = path, Type = type });
						}

				return nodes = found;
			}
		}

		private static string GetTypeExtensionPoint (Type type)
		{
			return type.GetInterfaces ().Concat (BaseTypes (type))
				.Select (t => t.GetCustomAttribute<TypeExtensionPointAttribute> (false)?.Path)
				.FirstOrDefault (p => p != null);
		}

		private static IEnumerable<Type> BaseTypes (Type type)
		{
			for (Type t = type.BaseType; t != null; t = t.BaseType)
				yield return t;
		}

		private static IEnumerable<Type> GetTypes (Assembly assembly)
		{
			try {
				return assembly.GetTypes ();
			} catch (ReflectionTypeLoadException ex) {
				return ex.Types.Where (t => t != null);
			}
		}

		private static IEnumerable<Assembly> LoadAssemblies ()
		{
			string core = typeof (AddinManager).Assembly.GetName ().Name;
			var files = Directory.GetFiles (AppContext.BaseDirectory, "*.dll")
				.Concat (Directory.GetFiles (AppContext.BaseDirectory, "*.exe"))
				.OrderBy (f => f, StringComparer.Ordinal);
			foreach (string file in files) {
				string name = GetCoreAssemblyName (file, core);
				if (name == null)
					continue;
				Assembly loaded;
				try {
					// By name first, so that an assembly the program lists is the one it loads anyway.
					loaded = AppDomain.CurrentDomain.GetAssemblies ().FirstOrDefault (a => a.GetName ().Name == name) ??
						LoadByName (name) ?? AssemblyLoadContext.Default.LoadFromAssemblyPath (file);
				} catch (Exception ex) {
					Warehouse.Business.ErrorHandling.LogException (ex);
					continue;
				}
				yield return loaded;
			}
		}

		private static Assembly LoadByName (string name)
		{
			try {
				return AssemblyLoadContext.Default.LoadFromAssemblyName (new AssemblyName (name));
			} catch (FileNotFoundException) {
				return null;
			}
		}

		/// <summary>
		/// The assembly's name when the file is the core or a managed assembly referencing it, else
		/// null. Reads the metadata only, so unrelated files are never loaded.
		/// </summary>
		private static string GetCoreAssemblyName (string file, string core)
		{
			try {
				using FileStream stream = File.OpenRead (file);
				using PEReader pe = new PEReader (stream);
				if (!pe.HasMetadata)
					return null;
				MetadataReader metadata = pe.GetMetadataReader ();
				if (!metadata.IsAssembly)
					return null;
				string name = metadata.GetString (metadata.GetAssemblyDefinition ().Name);
				if (name == core || metadata.AssemblyReferences.Any (r => metadata.GetString (metadata.GetAssemblyReference (r).Name) == core))
					return name;
			} catch (BadImageFormatException) {
			}
			return null;
		}
	}
}
