/*
 * Creates payment links for sales through an HTTP payment gateway, then checks whether they were
 * paid. Both public calls first get an OAuth-style access token with the client id and secret from
 * the config. GeneratePaymentLink posts a single-use link request for the sale's total and stores
 * the link's short URL on the device manager. It also writes a fresh reference (the lot) to every
 * sale line and to the restaurant order lines, if there is an order. VerifyPayment later looks up
 * payments by that lot, so it needs a link to have been made first. The token, the config and one
 * HttpClient, whose default headers carry the authorization, are shared by all calls.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Business.Operations;
using Warehouse.Data;
using Warehouse.Presentation;

namespace App.PaymentGateway
{
    [Extension("/Warehouse/Payments/ePayment")]
    public class CloudEPaymentManager : EPaymentManager
    {
        /// <summary>
        /// Loaded once, when the manager is built; the settings dialog edits this same instance, so
        /// its changes are seen at once, but they are only saved by CommitChanges.
        /// </summary>
        private readonly EPaymentConfig config = EPaymentConfig.Load();
        /// <summary>
        /// One client serves every request, so headers set on DefaultRequestHeaders go with every
        /// later request, the token request included.
        /// </summary>
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Null until the first GetTokenAsync, and set back to null when the gateway answers 401.
        /// </summary>
        private TokenResponse tokenResponse;
        public CloudEPaymentManager()
        {

            apiURL = Api.ResourceKeys.Getep_ecuba_url();
            _httpClient = CloudHttp.CreateClient(apiURL);
            _httpClient.DefaultRequestHeaders.Add(Api.ResourceKeys.GetContentType(), Api.ResourceKeys.GetMediaType());
            _httpClient.DefaultRequestHeaders.Add(Api.ResourceKeys.GetAccept(), Api.ResourceKeys.GetAcceptMediaType());
        }
        public string Name
        {
            get { return Api.ResourceKeys.Get_ePaymentCubaName(); }
        }

        /// <summary>
        /// The setter marks the config dirty but does not save it.
        /// </summary>
        public bool Enable
        {
            set { config.Enable = value; }
            get { return config.Enable; }
        }

        public override string GetName()
        {
            return Name;
        }

        /// <summary>
        /// Stays 0 until a payment type is picked in the settings; the validator picks managers by
        /// matching this id.
        /// </summary>
        public override long GetPaymentTypeUsed()
        {
            return config.PaymentTypeId;
        }

        public override bool IsEnable()
        {
            return config.Enable;
        }

        /// <summary>
        /// The dictionary must hold the sale and the restaurant-order key, or the indexers throw;
        /// the order may be null. Returns false only when no token can be had; a failed HTTP call
        /// throws.
        /// </summary>
        public override async Task<bool> GeneratePaymentLink(Dictionary<string, object> dic)
        {

            // A token is fetched once and reused; a token the server rejects is cleared, so this
            // call fails with an error status and the next call fetches a new one.
            if (tokenResponse == null || string.IsNullOrEmpty(tokenResponse.access_token))
                await GetTokenAsync();

            // Covers a token response that parsed but has no access_token.
            if (tokenResponse == null || string.IsNullOrEmpty(tokenResponse.access_token))
            return false;

            var data = new PaymentLinkRequest2();
            // Appends the current tick count as digits, so links made in different ticks get
            // different references.
            var lot = Api.ResourceKeys.GetePaymentCubaLot() + DateTime.Now.Ticks;
            var sale = (Sale)dic[Api.ResourceKeys.Get_Sale()];
            // Sent in hundredths: a total of 15.5 becomes 1550, and the cast drops any fraction
            // beyond that.
            data.amount = (long)(sale.TotalPlusVAT * 100);
            data.concept = Api.ResourceKeys.Get_Sale_Reference();
            data.favorite = false;
            data.description = Api.ResourceKeys.Get_Sale_Reference();
            data.currency = Api.ResourceKeys.GetePaymentCubaCurrency();
            data.singleUse = true;
            data.reasonId = 4;
            data.expirationDays = 1;
            data.lang = Api.ResourceKeys.GetePaymentCubaLang();
            data.serviceDate = DateTime.Now.ToString(Api.ResourceKeys.GetePaymentCubaServiceDateFormat());
            data.directPayment = false;
            data.reference = lot;
            data.urlSuccess = Api.ResourceKeys.Get_ePaymentCubaReturnUrl();
            data.urlFailed = Api.ResourceKeys.Get_ePaymentCubaReturnUrl();
            data.urlNotification = Api.ResourceKeys.Get_ePaymentCubaReturnUrl();

            PaymentLink2 paymentLink;
            try
            {
                // Set on the shared default headers, so it stays on for later requests until it is
                // overwritten.
                _httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(Api.ResourceKeys.GetePaymentCubaAuthorizationType(), tokenResponse.access_token);

                var json = Newtonsoft.Json.JsonConvert.SerializeObject(data);
                var content = new StringContent(json, Encoding.UTF8, Api.ResourceKeys.GetMediaType());
                HttpResponseMessage response = await _httpClient.PostAsync(Api.ResourceKeys.Getep_ecuba_link_endpoint(), content);
                // The token is cleared before EnsureSuccessStatusCode throws, so the next call
                // fetches a new one.
                if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    tokenResponse = null;
                string result = Task.Run(async () => await response.Content.ReadAsStringAsync()).Result;
                response.EnsureSuccessStatusCode();

                paymentLink = Newtonsoft.Json.JsonConvert.DeserializeObject<PaymentLink2>(result);
            }
            catch (Exception e)
            {
                throw e;
            }

            // Reached only after a successful response has been parsed.
            BusinessDomain.DeviceManager.QrUrl = paymentLink.shortUrl;
            // The validator reads the lot from the sale's lines; a retail sale comes without an order.
            foreach (SaleDetail detail in sale.Details)
                detail.Lot = lot;
            // When the value is null, as the validator passes it, the pattern fails and true is
            // returned; sale lines are not committed here.
            if (dic[Api.ResourceKeys.GetRestaurantOrder()] is not RestaurantOrder order)
                return true;
            foreach (RestaurantOrderDetail restaurantOrderDetail in order.Details)
            {
                restaurantOrderDetail.Lot = lot;
            }
            // Saves the lot on the order lines.
            order.Commit();
            return true;

        }

        /// <summary>
        /// Needs the lot under the link-reference key. Returns true as soon as any payment row for
        /// it has state 2 or 5, and false when no row does or no token can be had.
        /// </summary>
        public override async Task<bool> VerifyPayment(Dictionary<string, object> dic)
        {
            if (tokenResponse == null || string.IsNullOrEmpty(tokenResponse.access_token))
                await GetTokenAsync();

            if (tokenResponse == null || string.IsNullOrEmpty(tokenResponse.access_token))
                return false;

            var lot = dic[Api.ResourceKeys.GeneratePaymentLinkReference()];

            try
            {

                _httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(Api.ResourceKeys.GetePaymentCubaAuthorizationType(), tokenResponse.access_token);
                // The lot is appended as-is to the endpoint path.
                HttpResponseMessage response = await _httpClient.GetAsync(Api.ResourceKeys.Getep_ecuba_payments_endpoint() + lot);
                if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    tokenResponse = null;
                string result = Task.Run(async () => await response.Content.ReadAsStringAsync()).Result;
                // No success check here: an error body that does not parse into rows throws inside
                // the try.
                var paymentList = Newtonsoft.Json.JsonConvert.DeserializeObject<TransactionPage>(result);
                // Empty rows give false.
                foreach (var item in paymentList.rows)
                {
                    if (item.state == 2 || item.state == 5)
                    {
                        return true;
                    }

                }
                return false;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// grant_type comes preset from TokenRequest2, so only the credentials are filled here. A
        /// non-success status throws and leaves the cached token as it was.
        /// </summary>
        private async Task<TokenResponse> GetTokenAsync()
        {
            var data = new TokenRequest2();
            data.client_id = config.ClientId;
            data.client_secret = config.ClientSecret;

            var json = Newtonsoft.Json.JsonConvert.SerializeObject(data);
            var content = new StringContent(json, Encoding.UTF8, Api.ResourceKeys.GetMediaType());

            HttpResponseMessage response = await _httpClient.PostAsync(Api.ResourceKeys.Getep_ecuba_token_endpoint(), content);
            response.EnsureSuccessStatusCode();
            string responseString = await response.Content.ReadAsStringAsync();
            tokenResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<TokenResponse>(responseString);
            return tokenResponse;
        }



        /// <summary>
        /// The dialog writes to config only on OK; nothing is saved until CommitChanges.
        /// </summary>
        public override Gtk.ResponseType ShowSettingsDialog()
        {
            using (var emf = new EPaymentSettingsDialog(config))
                return emf.Run();

        }

        public override void CommitChanges()
        {
            config.CommitChanges();
        }
    }



}
