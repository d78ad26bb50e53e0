using System;

namespace ValtaTro.Addins
{
	/// <summary>
	/// One extension registered under a path.
	/// </summary>
	public class ExtensionNode
	{
		public string Path { get; internal set; }
	}

	/// <summary>
	/// An extension that is a type: the registry keeps one shared instance of it, and
	/// <see cref="CreateInstance"/> makes a new one.
	/// </summary>
	public class TypeExtensionNode : ExtensionNode
	{
		private object instance;

		public Type Type { get; internal set; }

		public object CreateInstance ()
		{
			return Activator.CreateInstance (Type, true);
		}

		public object GetInstance ()
		{
			return instance ??= CreateInstance ();
		}
	}
}
