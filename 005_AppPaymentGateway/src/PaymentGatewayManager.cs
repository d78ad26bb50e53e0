/*
 * Connects the point of sale to an online payment gateway over HTTP: GeneratePaymentLink turns a
 * Sale into a payment-link request, and VerifyPayment later asks the gateway whether a given
 * reference has been paid. Both share one HttpClient and one cached access token. Each call signs
 * in through Authenticate when no token is held, and signs in again and repeats its request once
 * when the gateway answers 401. Settings come from a config object loaded when the manager is
 * built, edited through ShowSettingsDialog and saved by CommitChanges.
 */
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Presentation;
using System;
using System.Collections.Generic;
using Warehouse.Business.Operations;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using static Warehouse.Business.BusinessDomain;


namespace App.PaymentGateway
{
	public class PaymentGatewayManager : EPaymentManager
	{
		/// <summary>
		/// Loaded once per manager instance; Enable and the settings dialog act on this same
		/// object, and nothing reaches storage until CommitChanges.
		/// </summary>
		private readonly TropipayConfig config = TropipayConfig.Load();
		private readonly HttpClient _httpClient;
		/// <summary>
		/// Cached across calls and replaced only by Authenticate. expires_in is never consulted, so
		/// the token is renewed only when it is missing or a request comes back 401.
		/// </summary>
		private TokenResponse2 tokenResponse;

		/// <summary>
		/// Builds the client once with two default headers. The Authorization header is set later,
		/// per request, on this shared client, so it then goes with every request the client sends.
		/// </summary>
		public PaymentGatewayManager()
		{
			this.apiURL = Api.ResourceKeys.a();
			_httpClient = CloudHttp.CreateClient(apiURL);
			_httpClient.DefaultRequestHeaders.Add(Api.ResourceKeys.B(), Api.ResourceKeys.b());
			_httpClient.DefaultRequestHeaders.Add(Api.ResourceKeys.C(), Api.ResourceKeys.c());
		}

		public string Name => Api.ResourceKeys.D();

		public bool Enable
		{
			get { return config.Enable; }
			// Changes only the in-memory config; the value outlives this object only after
			// CommitChanges.
			set { config.Enable = value; }
		}

		public override string GetName()
		{
			return Name;
		}

		public override long GetPaymentTypeUsed()
		{
			return config.PaymentTypeId;
		}

		public override bool IsEnable()
		{
			return config.Enable;
		}

		/// <summary>
		/// Needs a Sale and a RestaurantOrder in dic under the keys read below; a missing key
		/// throws KeyNotFoundException and a wrong type throws InvalidCastException. Returns false
		/// only when no token can be obtained, and HTTP failures throw.
		/// </summary>
		public override async Task<bool> GeneratePaymentLink(Dictionary<string, object> dic)
		{
			// Sign in when no token is cached; a token the gateway rejects is renewed below. A
			// second check follows because sign-in can return an empty token.
			if (tokenResponse == null || string.IsNullOrEmpty(tokenResponse.access_token))
				await Authenticate();

			if (tokenResponse == null || string.IsNullOrEmpty(tokenResponse.access_token))
				return false;

			PaymentLinkRequest request = new PaymentLinkRequest();
			// Appending the tick count makes each call's reference differ; a call 1 ms after
			// another gets a value 10,000 ticks larger.
			request.reference = Api.ResourceKeys.aK() + DateTime.Now.Ticks;
			var sale = (Sale)dic[Api.ResourceKeys.o()];
			var quoteRate = Currency.GetById(this.config.Currency).ExchangeRate;
			// Converts the sale total into the configured currency and then into hundredths,
			// truncating toward zero: a total of 250 at an exchange rate of 125 gives 2 and so
			// 200, and 10.009 at rate 1 gives about 1000.9 and so 1000.
			request.amount = (long)(sale.TotalPlusVAT / quoteRate * 100);
			request.concept = Api.ResourceKeys.ak();
			request.favorite = false;
			request.description = Api.ResourceKeys.ak();
			request.currency = Api.ResourceKeys.aL();
			request.singleUse = true;
			request.reasonId = 4;
			request.expirationDays = 1;
			request.lang = Api.ResourceKeys.al();
			request.serviceDate = DateTime.Now.ToString(Api.ResourceKeys.aM());
			request.directPayment = false;
			request.urlSuccess = Api.ResourceKeys.am();
			request.urlFailed = Api.ResourceKeys.am();
			request.urlNotification = Api.ResourceKeys.am();

			// Configurar encabezados de la solicitud GenerateQR
			this._httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(Api.ResourceKeys.aN(), tokenResponse.access_token);

			// Serializar el objeto request a JSON
			var jsonContent = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, Api.ResourceKeys.b());

			// Hacer la solicitud POST
			var response = await _httpClient.PostAsync(Api.ResourceKeys.an(), jsonContent);
			// Only one retry: the token is renewed and the request is sent again with new content.
			// A second 401 reaches EnsureSuccessStatusCode, which throws HttpRequestException.
			if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
			{
				await Authenticate();
				this._httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(Api.ResourceKeys.aN(), tokenResponse.access_token);
				response = await _httpClient.PostAsync(Api.ResourceKeys.an(), new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, Api.ResourceKeys.b()));
			}
			// The body is read before the status check, and a non-success status still throws on
			// the next line before anything is parsed.
			string content = Task.Run(async () => { return await response.Content.ReadAsStringAsync(); }).Result;
			response.EnsureSuccessStatusCode();
			PaymentLink createResponse = JsonConvert.DeserializeObject<PaymentLink>(content);

			// Overwrites the previous link's values in DeviceManager's static properties.
			DeviceManager.QrUrlNote = createResponse.concept;
			DeviceManager.QrUrl = createResponse.shortUrl;

			var rOrder = (RestaurantOrder)dic[Api.ResourceKeys.Q()];

			// Every detail gets the same reference as its Lot, and Commit persists it.
			// PaymentValidator later passes the first detail's Lot of the operation it checks to
			// VerifyPayment.
			foreach (var detail in rOrder.Details)
				detail.Lot = request.reference;

			rOrder.Commit();

			return true;
		}

		/// <summary>
		/// Needs the lot in dic under the key read below. Returns true as soon as any returned
		/// transaction has state 2 or 5, and false when none does or the list is empty; token and
		/// HTTP failures behave as in GeneratePaymentLink.
		/// </summary>
		public override async Task<bool> VerifyPayment(Dictionary<string, object> dic)
		{
			if (tokenResponse == null || string.IsNullOrEmpty(tokenResponse.access_token))
				await Authenticate();

			if (tokenResponse == null || string.IsNullOrEmpty(tokenResponse.access_token))
				return false;

			var lot = dic[Api.ResourceKeys.ao()];
			try
			{
				// Configurar encabezados de la solicitud VerifyPayment
				this._httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(Api.ResourceKeys.aN(), tokenResponse.access_token);

				// Hacer la solicitud GET
				var response = await _httpClient.GetAsync(Api.ResourceKeys.aP() + lot);
				if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
				{
					await Authenticate();
					this._httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(Api.ResourceKeys.aN(), tokenResponse.access_token);
					response = await _httpClient.GetAsync(Api.ResourceKeys.aP() + lot);
				}
				response.EnsureSuccessStatusCode();
				string content = Task.Run(async () => { return await response.Content.ReadAsStringAsync(); }).Result;
				var list = JsonConvert.DeserializeObject<PageResult>(content).rows;
				foreach (var row in list)
				{
					if (row.state == 2 || row.state == 5)
						return true;
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}

			return false;
		}

		/// <summary>
		/// Posts the client credentials from config, then stores the parsed reply in tokenResponse
		/// and also returns it. A non-success reply throws, so the callers' second token check only
		/// catches a successful reply without an access_token.
		/// </summary>
		private async Task<TokenResponse2> Authenticate()
		{
			var jsonContent = new StringContent(JsonConvert.SerializeObject(new TokenRequest { client_id = config.ClientId, client_secret = config.ClientSecret }), Encoding.UTF8, Api.ResourceKeys.b());
			var response = await _httpClient.PostAsync(Api.ResourceKeys.aO(), jsonContent);
			response.EnsureSuccessStatusCode();
			var content = await response.Content.ReadAsStringAsync();
			this.tokenResponse = JsonConvert.DeserializeObject<TokenResponse2>(content);
			return tokenResponse;
		}

		public override Gtk.ResponseType ShowSettingsDialog()
		{
			// The dialog receives the live config, so any edits it makes apply to this manager at
			// once. The using block disposes the dialog after Run returns.
			using (TropipaySettingsDialog dialog = new TropipaySettingsDialog(config))
			{
				return dialog.Run();
			}
		}

		public override void CommitChanges()
		{
			config.CommitChanges();
		}
	}
}
