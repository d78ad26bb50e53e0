using System;
using System.Linq;
using System.Net;
using System.Net.Mail;
using ValtaTro.Addins;

namespace Warehouse.Business
{
	/// <summary>How a mail went, or why it could not go. The parts name success three ways.</summary>
	public enum EmailResult
	{
		Ok = 0,
		Success = Ok,
		Sent = Ok,
		NoServer = 1,
		NoUsername = 2,
		NoPassword = 3,
		InvalidAddress = 4,
		Failed = 5
	}

	/// <summary>The SMTP server the program's mails go through (host, port, TLS, user, password, sender).</summary>
	[Extension ("/Warehouse/Business/Config")]
	public class EmailSettings : IConfigurationAddin
	{
		[ConfigurationMember ("")] public string SmtpServer { get; set; }
		[ConfigurationMember ("25")] public int SmtpPort { get; set; } = 25;
		[ConfigurationMember ("False")] public bool SmtpUseSsl { get; set; }
		[ConfigurationMember ("")] public string SmtpUsername { get; set; }
		[ConfigurationMember ("")] public string SmtpPassword { get; set; }
		[ConfigurationMember ("")] public string SenderAddress { get; set; }

		public static EmailSettings Current => BusinessDomain.AppConfiguration?.Addins != null &&
			BusinessDomain.AppConfiguration.Addins.TryGetValue (typeof (EmailSettings), out IConfigurationAddin addin) ? addin as EmailSettings : null;
	}

	/// <summary>Sends the program's mails through the SMTP server of <see cref="EmailSettings"/>.</summary>
	public static class EmailServer
	{
		/// <summary>Whether a mail can go: a server, and with a user name its password.</summary>
		public static EmailResult Check ()
		{
			EmailSettings settings = EmailSettings.Current;
			if (string.IsNullOrWhiteSpace (settings?.SmtpServer))
				return EmailResult.NoServer;
			if (!string.IsNullOrEmpty (settings.SmtpUsername) && string.IsNullOrEmpty (settings.SmtpPassword))
				return EmailResult.NoPassword;
			return EmailResult.Ok;
		}

		/// <summary>Sends the mail to the recipients (separated by commas or semicolons) with the files attached.</summary>
		public static EmailResult SendEmail (string recipients, string subject, string body, string [] attachments)
		{
			EmailResult check = Check ();
			if (check != EmailResult.Ok)
				return check;
			EmailSettings settings = EmailSettings.Current;
			string [] to = (recipients ?? string.Empty).Split (new [] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select (r => r.Trim ()).ToArray ();
			if (to.Length == 0 || !to.All (Validator.IsValidEmail))
				return EmailResult.InvalidAddress;
			string from = string.IsNullOrWhiteSpace (settings.SenderAddress) ? settings.SmtpUsername : settings.SenderAddress;
			using MailMessage message = new MailMessage { From = new MailAddress (string.IsNullOrWhiteSpace (from) ? "noreply@localhost" : from), Subject = subject ?? string.Empty, Body = body ?? string.Empty };
			foreach (string address in to)
				message.To.Add (address);
			foreach (string file in attachments ?? new string [0])
				message.Attachments.Add (new Attachment (file));
			using SmtpClient client = new SmtpClient (settings.SmtpServer.Trim (), settings.SmtpPort) { EnableSsl = settings.SmtpUseSsl };
			if (!string.IsNullOrEmpty (settings.SmtpUsername))
				client.Credentials = new NetworkCredential (settings.SmtpUsername, settings.SmtpPassword);
			try {
				client.Send (message);
				return EmailResult.Ok;
			} catch (SmtpException ex) {
				ErrorHandling.LogException (ex, ErrorSeverity.Warning);
				return EmailResult.Failed;
			}
		}
	}
}
