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
		// Yes and No are the bits 8 and 16, as the decompiled callers' (MessageButtons) 24 asks Yes or No.
		Close = 4,
		Yes = 8,
		No = 16,
		OkCancel = OK | Cancel,
		YesNo = Yes | No,
		YesCancel = Yes | Cancel,
		YesNoCancel = Yes | No | Cancel,
		AcceptCancel = YesCancel,
		CancelOrNone = Cancel,
		All = OK | Cancel | Yes | No | Close
	}
}
