// Stand-in for the binding's GTK 3 era Gdk event structs (see GtkSharp.csproj): the key and button events the
// parts' handlers read, filled from what GTK 4's event controllers report.
namespace Gdk {

	public class Event {}

	public class EventKey : Event {

		public EventKey (uint keyval, uint keycode, ModifierType state)
		{
			KeyValue = keyval;
			HardwareKeycode = (ushort) keycode;
			State = state;
		}

		public uint KeyValue { get; }

		public Key Key => (Key) KeyValue;

		public ushort HardwareKeycode { get; }

		public ModifierType State { get; }
	}

	/// <summary>
	/// A press or release: the button (1 left, 2 middle, 3 right), the press count (2 for a double click) and
	/// where, in the widget's coordinates.
	/// </summary>
	public class EventButton : Event {

		public EventButton (uint button, int n_press, double x, double y)
		{
			Button = button;
			NPress = n_press;
			X = x;
			Y = y;
		}

		public uint Button { get; }

		public int NPress { get; }

		public double X { get; }

		public double Y { get; }
	}
}
