using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Business.Resv
{
	/// <summary>What an expiry reminder batch asks: the days before the end, the subject and the body (empty for the defaults).</summary>
	public class GymReminderOptions
	{
		public int DaysBefore { get; set; } = 3;

		public string Subject { get; set; } = string.Empty;

		public string Body { get; set; } = string.Empty;
	}

	/// <summary>A reminder composed for one member.</summary>
	public class GymReminderMail
	{
		public long PartnerId { get; set; }

		public string To { get; set; }

		public string Subject { get; set; }

		public string Body { get; set; }
	}

	/// <summary>How a batch went: the mails tried, those that failed, the first error and the first result other than Success.</summary>
	public class GymReminderOutcome
	{
		/// <summary>Appointment reminders rather than expiry ones.</summary>
		public bool Appointments { get; set; }

		public int Recipients { get; set; }

		public int Failed { get; set; }

		public int Sent => Recipients - Failed;

		public string FirstError { get; set; }

		public EmailResult Result { get; set; } = EmailResult.Success;
	}

	/// <summary>
	/// The reminder mails of the gym (and of the hotel's confirmations): the members whose
	/// membership ends on a day and the members booked on a day, mails composed from templates
	/// with placeholders, sent through <see cref="EmailServer"/>, and the day each batch last ran,
	/// kept in the configuration table under the caller's key.
	/// </summary>
	public static class GymReminders
	{
		public static string DefaultSubject => Translator.GetString ("Your membership ends on {expirydate}");

		public static string DefaultBody => Translator.GetString ("Dear {firstname},\n\nyour {membership} membership ends in {days} days, on {expirydate}. " +
			"Renew it at the desk to keep training without a break.\n\nSee you soon!");

		public static string DefaultAppointmentSubject => Translator.GetString ("Your appointment on {time}");

		public static string DefaultAppointmentBody => Translator.GetString ("Dear {firstname},\n\nthis is a reminder of your {service} appointment on {time}.\n\nSee you soon!");

		/// <summary>The gym's name: the default company's.</summary>
		public static string GymName => CompanyRecord.GetDefault ()?.Name ?? string.Empty;

		/// <summary>The day the batch of the key last ran; null when never.</summary>
		public static DateTime? GetLastSent (string key)
		{
			return DateTime.TryParse (GymExitPolicy.ReadValue (key), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime day) ? day : null;
		}

		public static void MarkSent (string key, DateTime day)
		{
			GymExitPolicy.WriteValue (key, day.Date.ToString ("yyyy-MM-dd", CultureInfo.InvariantCulture));
		}

		/// <summary>Whether the batch of the key is due at the moment: not yet run that day, and the hour reached.</summary>
		public static bool IsDue (string key, int hour, DateTime now)
		{
			DateTime? last = GetLastSent (key);
			return now.Hour >= hour && (last == null || last.Value.Date < now.Date);
		}

		public static EmailResult CheckSmtp ()
		{
			return EmailServer.CheckSettings ();
		}

		public static string Describe (EmailResult result)
		{
			switch (result) {
			case EmailResult.Success: return Translator.GetString ("The mail was sent.");
			case EmailResult.NoServer: return Translator.GetString ("No SMTP server is set in the e-mail settings.");
			case EmailResult.NoUsername: return Translator.GetString ("The e-mail settings have a password but no user name.");
			case EmailResult.NoPassword: return Translator.GetString ("The e-mail settings have a user name but no password.");
			default: return Translator.GetString ("The SMTP server did not accept the mail.");
			}
		}

		/// <summary>The members whose active membership is paid through exactly the days after the day.</summary>
		public static IList<MemberStatus> GetRecipients (int daysBefore, DateTime day)
		{
			DateTime end = day.Date.AddDays (daysBefore);
			return Membership.GetAll ().Where (m => m.Status == MembershipStatus.Active && m.PaidThrough.Date == end)
				.Select (m => (membership: m, partner: Partner.GetById (m.PartnerId))).Where (m => m.partner != null)
				.Select (m => new MemberStatus {
					Partner = m.partner, Membership = m.membership, Kind = MemberStatusKind.Active, MayEnter = true, DaysLeft = daysBefore
				}).ToList ();
		}

		/// <summary>The template with {firstname}, {lastname}, {membership}, {days}, {expirydate} and {gym} of the member filled in.</summary>
		public static string Fill (string template, MemberStatus status, string gymName)
		{
			string membership = status.Membership == null ? string.Empty : Item.GetById (status.Membership.ItemId)?.Name ?? string.Empty;
			return Fill (template, status.Partner, gymName)
				.Replace ("{membership}", membership)
				.Replace ("{days}", status.DaysLeft.ToString (CultureInfo.CurrentCulture))
				.Replace ("{expirydate}", status.Membership == null ? string.Empty : BusinessDomain.GetFormattedDate (status.Membership.PaidThrough));
		}

		private static string Fill (string template, Partner partner, string gymName)
		{
			string name = (partner.Name ?? string.Empty).Trim ();
			int space = name.IndexOf (' ');
			return (template ?? string.Empty)
				.Replace ("{firstname}", space > 0 ? name.Substring (0, space) : name)
				.Replace ("{lastname}", space > 0 ? name.Substring (space + 1) : string.Empty)
				.Replace ("{gym}", gymName);
		}

		private static bool HasAddress (Partner partner)
		{
			string mail = partner?.Email?.Trim () ?? string.Empty;
			return mail.Length > 2 && mail.IndexOf ('@') > 0 && mail.IndexOf ('@') < mail.Length - 1;
		}

		/// <summary>A mail to each member with an address; an empty subject or body takes the default.</summary>
		public static IList<GymReminderMail> ComposeExpiry (IList<MemberStatus> members, GymReminderOptions options)
		{
			string subject = string.IsNullOrWhiteSpace (options?.Subject) ? DefaultSubject : options.Subject;
			string body = string.IsNullOrWhiteSpace (options?.Body) ? DefaultBody : options.Body;
			string gym = GymName;
			return members.Where (m => HasAddress (m.Partner)).Select (m => new GymReminderMail {
				PartnerId = m.Partner.Id, To = m.Partner.Email.Trim (), Subject = Fill (subject, m, gym), Body = Fill (body, m, gym)
			}).ToList ();
		}

		/// <summary>A mail to each member with an address booked for an appointment (not cancelled, missed or done) on the day.</summary>
		public static IList<GymReminderMail> ComposeAppointments (DateTime day, string subject, string body)
		{
			subject = string.IsNullOrWhiteSpace (subject) ? DefaultAppointmentSubject : subject;
			body = string.IsNullOrWhiteSpace (body) ? DefaultAppointmentBody : body;
			string gym = GymName;
			List<GymReminderMail> mails = new List<GymReminderMail> ();
			foreach (Booking booking in Booking.GetInRange (day.Date, day.Date.AddDays (1)).Where (b => b.Kind == BookingKind.Appointment &&
				b.StartDate.Date == day.Date && b.IsEditable && b.Status != BookingStatus.CheckedIn).OrderBy (b => b.StartDate)) {
				Partner partner = Partner.GetById (booking.PartnerId);
				if (!HasAddress (partner))
					continue;
				string service = string.Join (", ", BookingLine.GetForBooking (booking.Id).Select (l => Item.GetById (l.ItemId)?.Name).Where (n => !string.IsNullOrEmpty (n)).Distinct ());
				string time = BusinessDomain.GetFormattedDate (booking.StartDate) + " " + booking.StartDate.ToString ("HH:mm", CultureInfo.InvariantCulture);
				string Text (string template) => Fill (template, partner, gym).Replace ("{service}", service).Replace ("{time}", time).Replace ("{expirydate}", string.Empty);
				mails.Add (new GymReminderMail { PartnerId = partner.Id, To = partner.Email.Trim (), Subject = Text (subject), Body = Text (body) });
			}
			return mails;
		}

		/// <summary>Sends the mails one by one; a failed one doesn't stop the others.</summary>
		public static GymReminderOutcome Send (IList<GymReminderMail> mails, bool appointments)
		{
			GymReminderOutcome outcome = new GymReminderOutcome { Appointments = appointments, Recipients = mails?.Count ?? 0 };
			foreach (GymReminderMail mail in mails ?? new List<GymReminderMail> ()) {
				EmailResult result = EmailServer.SendEmail (mail.To, mail.Subject, mail.Body, null, out string error);
				if (result == EmailResult.Success)
					continue;
				outcome.Failed++;
				if (outcome.Result == EmailResult.Success) {
					outcome.Result = result;
					outcome.FirstError = error ?? Describe (result);
				}
			}
			return outcome;
		}

		public static string Summarize (GymReminderOutcome outcome)
		{
			string text = string.Format (Translator.GetString (outcome.Appointments ? "Appointment reminders sent: {0} of {1}." : "Membership reminders sent: {0} of {1}."),
				outcome.Sent, outcome.Recipients);
			return outcome.Failed > 0 ? text + " " + string.Format (Translator.GetString ("Failed: {0} ({1})"), outcome.Failed, outcome.FirstError) : text;
		}

		public static void Log (GymReminderOutcome outcome)
		{
			ErrorHandling.LogError (Summarize (outcome), outcome.Failed > 0 ? ErrorSeverity.Warning : ErrorSeverity.Information);
		}
	}
}
