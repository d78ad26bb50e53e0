// Stand-in for the binding's Gdk.ModifierType (see GtkSharp.csproj): GdkModifierType.
namespace Gdk {

	using System;

	[Flags]
	public enum ModifierType {
		ShiftMask = 1 << 0,
		ControlMask = 1 << 2,
		Mod1Mask = 1 << 3,
		AltMask = Mod1Mask,
	}
}

namespace Gdk {

	/// <summary>
	/// GTK 3's event masks, which widgets added to their events; GTK 4 delivers every event to controllers.
	/// </summary>
	[System.Flags]
	public enum EventMask {
		PointerMotionMask = 1 << 2,
		ButtonPressMask = 1 << 8,
		ButtonReleaseMask = 1 << 9,
		KeyPressMask = 1 << 10,
		KeyReleaseMask = 1 << 11
	}
}
