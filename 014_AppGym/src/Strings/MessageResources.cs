namespace App.Gym
{
	/// <summary>
	/// Texts of the appointment desk (AppointmentService). Its values were written from its callers: labels in
	/// English (the source text Translator.GetString looks up), format strings with the placeholders the callers
	/// fill, a CSS class of the part's gy-* sheet and an image of the program's resources.
	/// </summary>
	internal static class MessageResources
	{
		// Cancelling an appointment: the confirmation's title and text ({0} member, {1} time).
		internal const string CUSTOMER_ARRIVED_QUESTION = "Cancel appointment";
		internal const string USER_SEND_TO_WAIT = "Cancel the appointment of {0} at {1}?";
		// Marking a no-show: the confirmation's title and text ({0} member, {1} time).
		internal const string CUSTOMER_ABSENT_QUESTION = "Mark as no-show";
		internal const string USER_DID_NOT_SHOW = "Mark {0} as not shown for the appointment at {1}?";
		// Goes between the confirmation text and the note that a deposit stays on the balance.
		internal const string INFORM_LBL = "\n\n";
		// The confirmation's message icon.
		internal const string CONFIRM_LBL = "Warning.png";
		// Separator between the parts of a title or line.
		internal const string NT_HYPHEN = " – ";
		internal const string POS_PROMO_FULL_PRICE = "Price {0}";
		internal const string APPOINTMENT_ADVANCE = "Advance paid {0}";
		internal const string NEW_ADVANCE = "Deposit";
		internal const string APPOINTMENT_TIP = "Tip";
		internal const string CANNOT_FINALIZE_CANCELED_OR_NO_SHOW = "A cancelled or no-show appointment can't be checked out.";
		internal const string BOOKING_PARTNER_NOT_FOUND = "The member of this appointment was not found.";
		// CSS class of the appointment line on the member card.
		internal const string SERVICE_TITLE = "gy-text";
		// {0} start time, {1} staff or rooms.
		internal const string CLIENT_NUMBER = "Appointment at {0} with {1}";
		internal const string PRESENCE = "Arrived";
	}
}
