using System;

namespace ValtaTro.Addins
{
	/// <summary>
	/// Marks a class as an extension of the extension point at the given path. The path can be given
	/// by position, as <c>provider:</c> or through <see cref="Path"/>.
	/// </summary>
	[AttributeUsage (AttributeTargets.Class, AllowMultiple = true)]
	public class ExtensionAttribute : Attribute
	{
		public ExtensionAttribute (string provider = null)
		{
			Path = provider;
		}

		public string Path { get; set; }
	}

	/// <summary>
	/// Marks an interface or base class whose implementers are extensions of the path.
	/// </summary>
	[AttributeUsage (AttributeTargets.Class | AttributeTargets.Interface)]
	public class TypeExtensionPointAttribute : Attribute
	{
		public TypeExtensionPointAttribute (string path = null)
		{
			Path = path;
		}

		public string Path { get; set; }
	}
}
