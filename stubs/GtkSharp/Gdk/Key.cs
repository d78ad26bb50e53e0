// Stand-in for the binding's Gdk.Key (see GtkSharp.csproj): GDK key values (gdk/gdkkeysyms.h).
namespace Gdk {

	/// <summary>
	/// The key values the parts name, with GDK's own numbers, so a keyval from an event compares and casts as is.
	/// </summary>
	public enum Key {
		b = 0x062,
		g = 0x067,
		m = 0x06d,
		r = 0x072,
		ISO_Left_Tab = 0xfe20,
		BackSpace = 0xff08,
		Tab = 0xff09,
		Return = 0xff0d,
		Escape = 0xff1b,
		Left = 0xff51,
		Up = 0xff52,
		Right = 0xff53,
		Down = 0xff54,
		KP_Enter = 0xff8d,
		KP_Left = 0xff96,
		KP_Up = 0xff97,
		KP_Right = 0xff98,
		KP_Down = 0xff99,
		KP_Delete = 0xff9f,
		F1 = 0xffbe,
		F2 = 0xffbf,
		Delete = 0xffff,
	}
}
