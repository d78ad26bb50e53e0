using System.Net.Mail;

namespace Warehouse.Business
{
	/// <summary>Checks of what a user types.</summary>
	public static class Validator
	{
		/// <summary>Whether the text is one e-mail address (name@domain.tld).</summary>
		public static bool IsValidEmail (string text)
		{
			string value = text?.Trim ();
			return !string.IsNullOrEmpty (value) && MailAddress.TryCreate (value, out MailAddress address) &&
				address.Address == value && address.Host.Contains ('.') && !address.Host.EndsWith (".");
		}
	}
}
