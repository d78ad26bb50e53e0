using System;

namespace Warehouse.Business.Resv
{
	/// <summary>What sending a stay's mails gave: how many went, the first error, the sender's result.</summary>
	public class HotelMailResult
	{
		public int Sent { get; set; }

		public string FirstError { get; set; }

		public EmailResult Result { get; set; }
	}

	/// <summary>
	/// The booking confirmation mailed to a stay's guest, from a subject and body with the
	/// placeholders {guest} {room} {arrival} {departure} {nights} {hotel}; sent through the
	/// program's mail sender (<see cref="EmailServer"/>).
	/// </summary>
	public static class HotelMail
	{
		public static string DefaultSubject => Translator.GetString ("Your booking at {hotel}: {arrival} to {departure}");

		public static string DefaultBody => Translator.GetString ("Dear {guest},\n\nWe confirm your booking of {room} for {nights} night(s), from {arrival} to {departure}.\n\nWe look forward to welcoming you.\n{hotel}");

		/// <summary>Mails the confirmation of the stay to its guest; an empty subject or body is the default one.</summary>
		public static HotelMailResult SendConfirmation (StayInfo stay, string subject, string body)
		{
			HotelMailResult result = new HotelMailResult ();
			if (stay?.Guest == null || !Validator.IsValidEmail (stay.Guest.Email)) {
				result.Result = EmailResult.Failed;
				result.FirstError = Translator.GetString ("The guest has no valid e-mail address.");
				return result;
			}
			result.Result = EmailServer.SendEmail (stay.Guest.Email, Fill (string.IsNullOrWhiteSpace (subject) ? DefaultSubject : subject, stay),
				Fill (string.IsNullOrWhiteSpace (body) ? DefaultBody : body, stay), null, out string error);
			if (result.Result == EmailResult.Ok)
				result.Sent = 1;
			else
				result.FirstError = error;
			return result;
		}

		private static string Fill (string template, StayInfo stay)
		{
			return template.Replace ("{guest}", stay.GuestName).Replace ("{room}", stay.RoomsText)
				.Replace ("{arrival}", stay.ArrivalDay.ToShortDateString ()).Replace ("{departure}", stay.DepartureDay.ToShortDateString ())
				.Replace ("{nights}", stay.Nights.ToString ()).Replace ("{hotel}", BusinessDomain.CurrentCompany?.Name ?? string.Empty);
		}
	}
}
