using System;

namespace Warehouse.Business
{
	/// <summary>
	/// The buttons of a message dialog; they combine (Yes | No). Ok and Okay are other spellings
	/// of OK, AcceptCancel accepts with Yes, CancelOrNone offers Cancel alone.
	/// </summary>
	[Flags]
	public enum MessageButtons
	{
		None = 0,
		OK = 1,
		Ok = OK,
		Okay = OK,
		Cancel = 2,
		Yes = 4,
		No = 8,
		Close = 16,
		OkCancel = OK | Cancel,
		YesNo = Yes | No,
		YesCancel = Yes | Cancel,
		YesNoCancel = Yes | No | Cancel,
		AcceptCancel = YesCancel,
		CancelOrNone = Cancel,
		All = OK | Cancel | Yes | No | Close
	}
}
