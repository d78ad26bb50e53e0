// Stand-in for the binding's GLib.PropertyAttribute (see GtkSharp.csproj): names the GObject property a member reads.
namespace GLib {

	using System;

	[AttributeUsage (AttributeTargets.Property)]
	public sealed class PropertyAttribute : Attribute {

		public PropertyAttribute (string name)
		{
			Name = name;
		}

		public string Name { get; }
	}
}
