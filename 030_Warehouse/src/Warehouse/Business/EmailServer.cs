using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using ValtaTro.Addins;

namespace Warehouse.Business
{
	/// <summary>How a mail went, or why it could not be sent. Where the parts name one outcome by several spellings, the others point at the first.</summary>
	public enum EmailResult
	{
		Ok = 0,
		Success = Ok,
		Sent = Ok,
		/// <summary>No SMTP server is set.</summary>
		NoServer = 1,
		/// <summary>A password is set without a user name.</summary>
		NoUsername = 2,
		/// <summary>A user name is set without a password.</summary>
		NoPassword = 3,
		/// <summary>The server refused the mail or could not be reached.</summary>
		Failed = 4
	}

	/// <summary>The SMTP server mails go through: program settings (ValtaTro.exe.config).</summary>
	[Extension ("/Warehouse/Business/Config")]
	public class EmailServerSettings : IConfigurationAddin
	{
		[ConfigurationMember ("127.0.0.1")]
		public string SmtpServer { get; set; } = "127.0.0.1";

		[ConfigurationMember ("2525")]
		public int SmtpPort { get; set; } = 2525;

		[ConfigurationMember ("False")]
		public bool SmtpUseSsl { get; set; }

		[ConfigurationMember ("")]
		public string SmtpUserName { get; set; } = string.Empty;

		[ConfigurationMember ("")]
		public string SmtpPassword { get; set; } = string.Empty;

		/// <summary>The address mails are sent from.</summary>
		[ConfigurationMember ("valtatro@localhost")]
		public string SenderAddress { get; set; } = "valtatro@localhost";

		public static EmailServerSettings Current =>
			BusinessDomain.AppConfiguration?.Addins.TryGetValue (typeof (EmailServerSettings), out IConfigurationAddin settings) == true
				? (EmailServerSettings) settings : new EmailServerSettings ();
	}

	/// <summary>Sends mails through the SMTP server of <see cref="EmailServerSettings"/>.</summary>
	public static class EmailServer
	{
		/// <summary>Whether the settings let a mail be sent.</summary>
		public static EmailResult CheckSettings ()
		{
			EmailServerSettings settings = EmailServerSettings.Current;
			if (string.IsNullOrWhiteSpace (settings.SmtpServer) || settings.SmtpPort <= 0)
				return EmailResult.NoServer;
			bool user = !string.IsNullOrEmpty (settings.SmtpUserName), password = !string.IsNullOrEmpty (settings.SmtpPassword);
			if (password && !user)
				return EmailResult.NoUsername;
			if (user && !password)
				return EmailResult.NoPassword;
			return EmailResult.Ok;
		}

		/// <summary>Sends the mail to the recipients (separated by "," or ";") with the files attached.</summary>
		public static EmailResult SendEmail (string recipients, string subject, string body, string [] attachments)
		{
			return SendEmail (recipients, subject, body, attachments, out _);
		}

		/// <summary>Sends the mail; error is the server's answer when it fails.</summary>
		public static EmailResult SendEmail (string recipients, string subject, string body, string [] attachments, out string error)
		{
			error = null;
			EmailResult check = CheckSettings ();
			if (check != EmailResult.Ok)
				return check;
			EmailServerSettings settings = EmailServerSettings.Current;
			try {
				using MailMessage message = new MailMessage { From = new MailAddress (settings.SenderAddress), Subject = subject ?? string.Empty, Body = body ?? string.Empty };
				foreach (string to in (recipients ?? string.Empty).Split (new [] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
					message.To.Add (to);
				foreach (string file in (attachments ?? new string [0]).Where (File.Exists))
					message.Attachments.Add (new Attachment (file));
				using SmtpClient client = new SmtpClient (settings.SmtpServer, settings.SmtpPort) { EnableSsl = settings.SmtpUseSsl };
				if (!string.IsNullOrEmpty (settings.SmtpUserName))
					client.Credentials = new NetworkCredential (settings.SmtpUserName, settings.SmtpPassword);
				client.Send (message);
				return EmailResult.Ok;
			} catch (Exception ex) when (ex is SmtpException || ex is FormatException || ex is InvalidOperationException) {
				error = ex.InnerException?.Message ?? ex.Message;
				return EmailResult.Failed;
			}
		}
	}
}
