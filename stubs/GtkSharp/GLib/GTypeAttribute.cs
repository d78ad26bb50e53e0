// Stand-in for the binding's GLib.GTypeAttribute (see GtkSharp.csproj): names the class giving an enum's GType.
namespace GLib {

	using System;

	[AttributeUsage (AttributeTargets.Enum)]
	public sealed class GTypeAttribute : Attribute {

		public GTypeAttribute (Type wrapper_type)
		{
			WrapperType = wrapper_type;
		}

		public Type WrapperType { get; }
	}
}
