// Stand-in for the binding's Gtk enums (see GtkSharp.csproj): the GTK 4 enums the parts use, with GTK's values,
// and the GTK 3 era ones (ShadowType, StateType, WindowType) that GTK 4 dropped but the parts still pass.
namespace Gtk {

	using System;

	public enum Orientation { Horizontal, Vertical }

	public enum Align { Fill, Start, End, Center, Baseline }

	public enum Justification { Left, Right, Center, Fill }

	public enum PositionType { Left, Right, Top, Bottom }

	public enum PolicyType { Always, Automatic, Never, External }

	public enum SelectionMode { None, Single, Browse, Multiple }

	public enum PropagationPhase { None, Capture, Bubble, Target }

	[Flags]
	public enum PickFlags { Default = 0, Insensitive = 1, NonTargetable = 2 }

	[Flags]
	public enum StateFlags { Normal = 0, Active = 1, Prelight = 2, Selected = 4, Insensitive = 8, Checked = 2048 }

	public enum EntryIconPosition { Primary, Secondary }

	public enum ContentFit { Fill, Contain, Cover, ScaleDown }

	public enum StackTransitionType { None, Crossfade, SlideRight, SlideLeft, SlideUp, SlideDown, SlideLeftRight, SlideUpDown }

	public enum ResponseType { None = -1, Reject = -2, Accept = -3, DeleteEvent = -4, Ok = -5, Cancel = -6, Close = -7, Yes = -8, No = -9, Apply = -10, Help = -11 }

	[Flags]
	public enum DialogFlags { Modal = 1, DestroyWithParent = 2, UseHeaderBar = 4 }

	public enum MessageType { Info, Warning, Question, Error, Other }

	public enum ButtonsType { None, Ok, Close, Cancel, YesNo, OkCancel }

	/// <summary>
	/// GTK 3's frame styles; in GTK 4 a scrolled window has a frame or not (None).
	/// </summary>
	public enum ShadowType { None, In, Out, EtchedIn, EtchedOut }

	/// <summary>
	/// GTK 3's widget states, which the parts pass to their CSS helpers to pick the selector.
	/// </summary>
	public enum StateType { Normal, Active, Prelight, Selected, Insensitive, Inconsistent, Focused }

	/// <summary>
	/// GTK 3's window kinds; every GTK 4 window is a toplevel.
	/// </summary>
	public enum WindowType { Toplevel, Popup }

	/// <summary>
	/// How a text view wraps its lines (GtkWrapMode).
	/// </summary>
	public enum WrapMode { None, Char, Word, WordChar }

	/// <summary>GtkInputPurpose: what an entry takes, for on-screen keyboards.</summary>
	public enum InputPurpose { FreeForm, Alpha, Digits, Number, Phone, Url, Email, Name, Password, Pin, Terminal }
}
