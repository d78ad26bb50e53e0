/*
 * Data shapes exchanged as JSON with the payment gateway through Newtonsoft.Json. TokenRequest and
 * PaymentLinkRequest are serialized as request bodies, while TokenResponse2, PaymentLink and
 * PageResult with its Transaction rows are filled from replies. No attributes rename anything, so
 * property names are written exactly as spelled here and read back through Newtonsoft's
 * case-insensitive name matching.
 */
using System.Collections.Generic;


#pragma warning disable CS8618
#pragma warning disable CS8601
#pragma warning disable CS8602
#pragma warning disable CS8603

namespace App.PaymentGateway
{
	
	public class TokenRequest
	{
		/// <summary>
		/// grant_type is fixed when the object is built; Authenticate fills client_id and
		/// client_secret from config just before serializing.
		/// </summary>
		public TokenRequest()
		{
			this.grant_type = Api.ResourceKeys.A();
		}
		public string grant_type { get; set; }
		public string client_id { get; set; }
		public string client_secret { get; set; }

	}

	/// <summary>
	/// Authenticate keeps the whole parsed reply, but the manager only checks access_token, both
	/// for being present and for the Authorization header.
	/// </summary>
	public class TokenResponse2
	{
		public string access_token { get; set; }
		public string refresh_token { get; set; }
		public string token_type { get; set; }
		public long expires_in { get; set; }
		public string scope { get; set; }
	}

	/// <summary>
	/// Serialized as-is by GeneratePaymentLink. amount is a whole number of hundredths of the
	/// configured currency, truncated there, and reference is the same value later written into the
	/// order's detail lots.
	/// </summary>
	public class PaymentLinkRequest
	{
		public string reference { get; set; }
		public string concept { get; set; }
		public bool favorite { get; set; }
		public string description { get; set; }
		public long amount { get; set; }
		public string currency { get; set; }
		public bool singleUse { get; set; }
		public int reasonId { get; set; }
		public int expirationDays { get; set; }
		public string lang { get; set; }
		public string urlSuccess { get; set; }
		public string urlFailed { get; set; }
		public string urlNotification { get; set; }
		public string serviceDate { get; set; }
		public bool directPayment { get; set; }
	}

	public class Customer
	{
		public string name { get; set; }
		public string lastName { get; set; }
		public string address { get; set; }
		public string phone { get; set; }
		public string email { get; set; }
		public int countryId { get; set; }
		public string termsAndConditions { get; set; }
	}

	/// <summary>
	/// Parsed from the link-creation reply. GeneratePaymentLink reads only concept and shortUrl
	/// from it and stores them in DeviceManager.
	/// </summary>
	public class PaymentLink
	{
		public string id { get; set; }
		public string reference { get; set; }
		public string concept { get; set; }
		public string description { get; set; }
		public double amount { get; set; }
		public string currency { get; set; }
		public bool singleUse { get; set; }
		public int reasonId { get; set; }
		public string reasonDes { get; set; }
		public int expirationDays { get; set; }
		public string userId { get; set; }
		public string lang { get; set; }
		public int state { get; set; }
		public string urlSuccess { get; set; }
		public string urlFailed { get; set; }
		public string urlNotification { get; set; }
		public string expirationDate { get; set; }
		public string serviceDate { get; set; }
		public bool hasClient { get; set; }
		public string updatedAt { get; set; }
		public string createdAt { get; set; }
		public string qrImage { get; set; }
		public string shortUrl { get; set; }
		public string paymentUrl { get; set; }
	}
	
	/// <summary>
	/// Reply to the verification request. VerifyPayment walks rows in order and stops at the first
	/// matching state.
	/// </summary>
	public class PageResult
	{
		public long count { get; set; }
		public List<Transaction> rows { get; set; }
	}

	/// <summary>
	/// One entry per transaction found for a reference. state is the only field read: a value of 2
	/// or 5 makes VerifyPayment return true.
	/// </summary>
	public class Transaction
	{
		public string signature { get; set; }
		public long id { get; set; }
		public string reference { get; set; }
		public string bankOrderCode { get; set; }
		public string provider { get; set; }
		public string userId { get; set; }
		public string bookingDate { get; set; }
		public string days { get; set; }
		public double amount { get; set; }
		public string currency { get; set; }
		public string originalCurrencyAmount { get; set; }
		public string destinationAmount { get; set; }
		public string destinationCurrency { get; set; }
		public string conversionRate { get; set; }
		public string depositaccountId { get; set; }
		public int state { get; set; }
		public string serviceId { get; set; }
		public string paymentcardId { get; set; }
		public string expirationDate { get; set; }
		public string movementTypeId { get; set; }
		public string transactionId { get; set; }
		public bool isInternal { get; set; }
		public string agent { get; set; }
		public string ip { get; set; }
		public string reasonId { get; set; }
		public string reasonDes { get; set; }
		public string paymentEntityStatus { get; set; }
		public string paymentEntityBalance { get; set; }
		public string errorReason { get; set; }
		public string notificationUrl { get; set; }
		public string riskFlag { get; set; }
		public string riskScore { get; set; }
		public string createdAt { get; set; }
		public string updatedAt { get; set; }
	}
}
