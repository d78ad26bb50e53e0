using System;
using System.Net;
using System.Net.Mail;
using Warehouse.Business.Entities;

namespace App.Export
{
	/// <summary>What became of an e-mail sent by <see cref="EmailServer"/>.</summary>
	internal enum EmailResult
	{
		Ok,
		NoServer,
		NoUsername,
		NoPassword,
		Failed
	}

	/// <summary>
	/// Sends the exports by e-mail through the SMTP server of the settings SmtpServer ("host" or
	/// "host:port"), SmtpUser and SmtpPassword, kept in the database.
	/// </summary>
	internal static class EmailServer
	{
		public static EmailResult SendEmail (string to, string subject, string body, string [] attachments)
		{
			string server = ConfigEntry.GetByName ("SmtpServer", 1)?.Value;
			string user = ConfigEntry.GetByName ("SmtpUser", 1)?.Value;
			string password = ConfigEntry.GetByName ("SmtpPassword", 1)?.Value;
			if (string.IsNullOrWhiteSpace (server))
				return EmailResult.NoServer;
			if (string.IsNullOrWhiteSpace (user))
				return EmailResult.NoUsername;
			if (string.IsNullOrEmpty (password))
				return EmailResult.NoPassword;

			string [] hostPort = server.Split (':');
			using SmtpClient client = new SmtpClient (hostPort [0], hostPort.Length > 1 ? int.Parse (hostPort [1]) : 25) {
				Credentials = new NetworkCredential (user, password)
			};
			using MailMessage message = new MailMessage (user, to, subject ?? string.Empty, body ?? string.Empty);
			foreach (string file in attachments ?? new string [0])
				message.Attachments.Add (new Attachment (file));
			try {
				client.Send (message);
				return EmailResult.Ok;
			} catch (SmtpException) {
				return EmailResult.Failed;
			}
		}
	}

	/// <summary>Checks of values the user types.</summary>
	internal static class Validator
	{
		public static bool IsValidEmail (string address)
		{
			return MailAddress.TryCreate (address?.Trim (), out _);
		}
	}
}
