/*
 * Connects the point of sale to a remote external-orders API. GeneratePaymentLink converts the
 * sale total to USD and posts an order. It keeps the returned order in currentOrder, publishes the
 * amount and short URL on the device manager, and stamps a fresh reference into each detail's Lot.
 * VerifyPayment then asks for that stored order by id, so it depends on a prior successful
 * GeneratePaymentLink on the same instance. Both calls reset the default headers to carry the
 * configured API key.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using ValtaTro.Addins;
using ValtaTro.ePayment.SelveTor;
using Newtonsoft.Json;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Presentation;

namespace ValtaTro.ePayment;

[Extension("/Warehouse/Payments/ePayment")]
public class SelveTorManager : EPaymentManager
{
    private HttpClient client;
    private string clientUrl;
    private readonly SelveTorXmlConfig config = SelveTorXmlConfig.GetConfig();
    /// <summary>
    /// GeneratePaymentLink sets this from the response, and VerifyPayment reads its Id. It stays
    /// null until a link has been generated on this instance.
    /// </summary>
    private SelveTorOrderData currentOrder;

    public SelveTorManager()
    {
    }

    // The HTTP client of the URL set now: made on first use, and again after the URL changes in settings.
    private HttpClient _httpClient
    {
        get
        {
            if (client != null && clientUrl == config.BaseUrl) return client;
            client = CloudHttp.CreateClient(clientUrl = config.BaseUrl);
            client.DefaultRequestHeaders.Add("Accept", "application/json");
            client.DefaultRequestHeaders.Add("User-Agent", "HttpRequestsSample");
            return client;
        }
    }

    public string Name => "SelveTor";
    public bool Enable
    {
        get => config.Enable;
        set => config.Enable = value;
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

    public override async Task<bool> GeneratePaymentLink(Dictionary<string, object> dic)
    {
        var paymentRequest = new SelveTorInvoiceRequest();
        var reference = Guid.NewGuid().ToString();
        // The caller must put a Sale under the "sale" key. A missing key throws
        // KeyNotFoundException.
        Sale sale = (Sale)dic["sale"];
        var usDollar = Currency.GetByName("USD");
        if (usDollar == null) throw new InvalidOperationException(Translator.GetString("The currency USD not found."));
        if (usDollar.ExchangeRate <= 0) throw new InvalidOperationException(Translator.GetString("The currency USD has no exchange rate."));
        var partner = Partner.GetById(sale.PartnerId);

        // Dividing by the rate treats it as local units per USD. For example, a total of 3650 at
        // rate 36.5 gives 100. The two checks above keep the divisor positive.
        paymentRequest.Amount = sale.TotalPlusVAT / usDollar.ExchangeRate;
        paymentRequest.Currency = usDollar.Name;
        paymentRequest.Description = "";
        paymentRequest.ExternalReference = reference;
        paymentRequest.CustomerName = partner.Name;
        paymentRequest.CustomerEmail = partner.Email;
        paymentRequest.CustomerPhone = partner.Telephone;
        // Clear also drops the Accept and User-Agent headers added when the client was built, so
        // afterwards only the API key remains as a default header.
        _httpClient.DefaultRequestHeaders.Clear();
        _httpClient.DefaultRequestHeaders.Add("X-API-Key", config.ApiKey);

        var content = new StringContent(JsonConvert.SerializeObject(paymentRequest), Encoding.UTF8, "application/json");

        var response = await _httpClient.PostAsync($"/api/catalog/{config.Catalog}/external-orders", content);
        var responseBody = Task.Run(async () => await response.Content.ReadAsStringAsync()).Result;
        // The body is read before the status check. A non-success status still throws
        // HttpRequestException, which the caller's catch reports.
        response.EnsureSuccessStatusCode();
        var paymentResponse = JsonConvert.DeserializeObject<SelveTorOrderResponse>(responseBody);
        currentOrder = paymentResponse.Order;
        // QrUrlNote receives the USD amount as text and QrUrl the returned short URL. Both are
        // stored on the shared device manager, not returned.
        BusinessDomain.DeviceManager.QrUrlNote = paymentRequest.Amount.ToString();
        BusinessDomain.DeviceManager.QrUrl = paymentResponse.ShortUrl;
        // The "order" key must exist but may hold null. A restaurant order given here gets the
        // same reference on its details and is committed. The sale details below are only changed
        // in memory.
        if (dic["order"] != null)
        {
            var order = (RestaurantOrder)dic["order"];
            foreach (var detail in order.Details) detail.Lot = reference;
            order.Commit();
        }

        foreach (var detail in sale.Details) detail.Lot = reference;

        return true;
    }

    public override async Task<bool> VerifyPayment(Dictionary<string, object> dic)
    {
        _httpClient.DefaultRequestHeaders.Clear();
        _httpClient.DefaultRequestHeaders.Add("X-API-Key", config.ApiKey);
        try
        {
            // The order id comes from currentOrder, not from the dictionary passed in.
            var response = await _httpClient.GetAsync($"/api/catalog/{config.Catalog}/external-orders/{currentOrder.Id}");

            var responseBody = Task.Run(async () => await response.Content.ReadAsStringAsync()).Result;
                
            var paymentResponse = JsonConvert.DeserializeObject<SelveTorOrderStatusResponse>(responseBody);
                
            // Only the Confirmed status counts as paid. Any other status returns false, so the
            // caller keeps polling.
            return paymentResponse.Status == SelveTorStatus.Confirmed;
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public override Gtk.ResponseType ShowSettingsDialog()
    {
        using (var dlg = new SelveTorSettingsDialog(config))
        {
            return dlg.Run();
        }
    }

    public override void CommitChanges()
    {
        config.CommitChanges();
    }
}
