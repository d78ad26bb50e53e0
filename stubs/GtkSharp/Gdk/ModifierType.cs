// Stand-in for the binding's Gdk.ModifierType (see GtkSharp.csproj): GdkModifierType.
namespace Gdk {

	using System;

	[Flags]
	public enum ModifierType {
		ShiftMask = 1 << 0,
		ControlMask = 1 << 2,
	}
}
