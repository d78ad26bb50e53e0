/*
 * Takes card payments for a sale through a remote gateway over JSON HTTP. When a payment is
 * validated, PaymentValidator4 finds the manager for the chosen payment type and asks the cashier
 * for card number and PIN in CardPinDialog. It then has AlawaoPaymentManager post a debit or
 * reversal and blocks until the GatewayResponse arrives. The manager reads its enable flag,
 * payment type and currency from an AlawaoConfig loaded when it is created. The settings dialog
 * edits that same object in place, and CommitChanges persists it. The remaining classes are plain
 * shapes for JSON bodies and replies.
 */
using System;
using System.Threading.Tasks;
using Warehouse.Presentation;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Component;
using Warehouse.Data;
using Warehouse.Data.DataBinding;
using Warehouse.Presentation.Dialogs;
using Grid = Gtk.Grid;
using Label = Gtk.Label;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using Api;
using App.PaymentGateway.Cards;

namespace App.PaymentGateway;

/// <summary>
/// Request body for a payment link; the lowercase property names are kept as written so they
/// serialize as the matching JSON keys.
/// </summary>
public class PaymentLinkRequest2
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

/// <summary>
/// Customer details shape; countryId is numeric and every other field is free text.
/// </summary>
public class CustomerData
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
/// Reply shape for a payment link, carrying server-set fields such as id, state and timestamps,
/// plus qrImage and the URLs, all as strings except the numeric and flag fields.
/// </summary>
public class PaymentLink2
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
/// One page of transaction records: count plus the rows list, which stays null if the JSON omits
/// it, since it has no initializer.
/// </summary>
public class TransactionPage
{
    public long count { get; set; }

    public List<TransactionRecord> rows { get; set; }
}

/// <summary>
/// Single transaction as returned by the gateway. Most numeric-looking values, such as
/// originalCurrencyAmount or riskScore, are strings and so are not parsed on deserialization, while
/// amount is a double and state an int.
/// </summary>
public class TransactionRecord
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

/// <summary>
/// Modal prompt for card number and PIN; callers Run it and, on Ok, read the two entries through
/// GetCardNumber and GetCardPin.
/// </summary>
public class CardPinDialog : DialogBase
{
    /// <summary>
    /// Widgets are bound from the Glade resource by field name, so these names must match the
    /// object ids in that resource.
    /// </summary>
    [Builder.ObjectAttribute]
    protected Dialog dlgAlawaoClientData;

    [Builder.ObjectAttribute]
    protected Label lblCard;
    [Builder.ObjectAttribute]
    protected Label lblCardPin;
    [Builder.ObjectAttribute]
    protected Entry txtCard;
    [Builder.ObjectAttribute]
    protected Entry txCardPin;
    [Builder.ObjectAttribute]
    protected Button btnOK;
    [Builder.ObjectAttribute]
    protected Button btnCancel;

    #region  Constructors
    public CardPinDialog()
    {
        LoadControls();
    }
    #endregion

    public override Dialog DialogControl => dlgAlawaoClientData;

    private void LoadControls()
    {
        // Glade must load first: every widget field is null until it runs, and the icon and string
        // setup below dereferences them.
        this.LoadLocalGlade(ResourceKeys.CLIENT_DATA_DIALOG, ResourceKeys.CLIENT_DATA_RESOURCES);

        btnOK.SetChildImage(FormHelper.LoadImage(ResourceKeys.OK_ICON, 24, 24));
        btnCancel.SetChildImage(FormHelper.LoadImage(ResourceKeys.CANCEL_ICON, 24, 24));
        InitializeFormStrings();
    }

    [UsedImplicitly]
    void btnOK_Clicked(object sender, EventArgs e)
    {

        // Ok ends Run with ResponseType.Ok. The entries are not checked here, so the caller
        // handles empty input.
        dlgAlawaoClientData.Respond(ResponseType.Ok);
    }

    protected override void InitializeFormStrings()
    {
        dlgAlawaoClientData.Title = Translator.GetString(ResourceKeys.CLIENT_DATA_TITLE, null);
        btnOK.SetChildLabelText(Translator.GetString(ResourceKeys.OK, null));
        btnCancel.SetChildLabelText(Translator.GetString(ResourceKeys.CANCEL, null));

        lblCard.Text = Translator.GetString(ResourceKeys.NUMERO_TARJETA, null);
        lblCardPin.Text = Translator.GetString(ResourceKeys.PINTARJETA, null);
    }

    [UsedImplicitly]
    protected void btnCancel_Clicked(object o, EventArgs args)
    {
        dlgAlawaoClientData.Respond(ResponseType.Cancel);
    }

    /// <summary>
    /// Raw entry text, untrimmed, and possibly empty.
    /// </summary>
    public string GetCardNumber()
    {
        return txtCard.Text;
    }

    public string GetCardPin()
    {
        return txCardPin.Text;
    }
}

/// <summary>
/// Gateway client for card debits and reversals that also exposes its settings through the
/// EPaymentManager contract.
/// </summary>
public class AlawaoPaymentManager : EPaymentManager
{

    private readonly HttpClient httpClient;

    public string Name =>
        ResourceKeys.ALAWAO;

    /// <summary>
    /// Loaded once per instance at construction. The settings dialog mutates this same object, so
    /// Enable and PaymentTypeId reflect edits before CommitChanges saves them.
    /// </summary>
    private readonly AlawaoConfig config = AlawaoConfig.LoadOrCreate();
    private readonly string apiuser = ResourceKeys.APIUSER;
    private readonly string apitoken = ResourceKeys.APITOKEN;
    public AlawaoPaymentManager()
    {
        apiURL = ResourceKeys.BASE_URL;
        // The client is built on the base address, so the relative DEBIT_URL in both post calls
        // resolves against it.
        httpClient = CloudHttp.CreateClient(apiURL);

        // Default headers go on every request this client sends, debit and reversal alike.
        httpClient.DefaultRequestHeaders.Add(ResourceKeys.ACCEPT_TYPE, ResourceKeys.APPLICATION_JSON_VALUE);
        httpClient.DefaultRequestHeaders.Add(ResourceKeys.CONTENT_TYPE, ResourceKeys.CONTENT_TYPE_VALUE);
    }

    public bool Enable
    {
        get => config.Enable;
        set => config.Enable = value;
    }

    public override string GetName() => Name;

    /// <summary>
    /// Validators match managers by this id; zero means no payment type has been chosen in settings
    /// yet.
    /// </summary>
    public override long GetPaymentTypeUsed() => config.PaymentTypeId;

    public override bool IsEnable() => config.Enable;

    /// <summary>
    /// Completes immediately with true without any HTTP call; VerifyPayment below behaves the same
    /// way.
    /// </summary>
    public override Task<bool> GeneratePaymentLink(Dictionary<string, object> dataDictionary)
    {
        return Task.FromResult(true);
    }

    public override Task<bool> VerifyPayment(Dictionary<string, object> dataDictionary)
    {
        return Task.FromResult(true);
    }

    public override ResponseType ShowSettingsDialog()
    {
        using AlawaoSettingsDialog dialog = new AlawaoSettingsDialog(config);
        return dialog.Run();
    }

    public override void CommitChanges() => config.CommitChanges();

    /// <summary>
    /// Posts a debit for the whole sale and returns the parsed gateway reply; the caller decides
    /// from its code whether it succeeded.
    /// </summary>
    public async Task<GatewayResponse> SendPaymentAsync(Warehouse.Business.Operations.Sale sale, string card, string cardpin)
    {

        // The amount is sent in the currency named by the CUP key, so if that currency is missing,
        // the method throws before any request is built.
        Currency curr = Currency.Cache.GetByName(ResourceKeys.CUP);
        if (curr == null)
        {
            throw new Exception(Translator.GetString(ResourceKeys.NOT_CURRENCY_ERROR, null));
        }

        // transactionid is the trimmed company code followed by the current tick count: code "ST1"
        // at 12345 ticks gives "ST112345". amount divides the sale total with VAT by the currency
        // rate and rounds it by the sale's price type, so a total of 100 at rate 4 sends 25.
        CardPaymentRequest ntransaction = new CardPaymentRequest
        {
            apiuser = apiuser,
            apitoken = apitoken,
            cardnumber = card,
            cardpin = cardpin,
            transactionid = BusinessDomain.CurrentCompany.Code.Trim() + DateTime.Now.Ticks.ToString(),
            amount = Currency.Round(sale.TotalPlusVAT / curr.ExchangeRate, sale.TotalsPriceType),
            merchantid = BusinessDomain.CurrentCompany.Code.Trim(),
            agentid = BusinessDomain.LoggedUser.Id.ToString()
        };

        var jsonO = new StringContent(JsonConvert.SerializeObject(ntransaction), System.Text.Encoding.UTF8, ResourceKeys.APPLICATION_JSON_VALUE);

        HttpResponseMessage response = await httpClient.PostAsync(ResourceKeys.DEBIT_URL, jsonO);

        string content = await response.Content.ReadAsStringAsync();

        // The HTTP status is not checked; success is judged only from code in the parsed body.
        GatewayResponse result = JsonConvert.DeserializeObject<GatewayResponse>(content);
        
        if (result.code.Equals(ResourceKeys.SUCCESS_CODE))
        {
            // On success, both ids are appended to the sale's note, so the local and gateway
            // transaction numbers stay with the sale record.
            sale.Note = sale.Note + ResourceKeys.TRANSACTION_LOCAL + ntransaction.transactionid + ResourceKeys.TRANSACTION_ALW + result.alwtransactionid;
        }

        return result;
    }

    /// <summary>Gives back a card debit: the same request as the debit, as a reversal (CardStatusRequest).</summary>
    public async Task<GatewayResponse> ReverseTransaction(Warehouse.Business.Operations.Sale sale, string card, string cardpin)
    {
        // Same currency lookup and amount rule as the debit, with a freshly built transactionid,
        // so the reversal carries its own id rather than the debit's.
        Currency curr = Currency.Cache.GetByName(ResourceKeys.CUP) ?? throw new Exception(Translator.GetString(ResourceKeys.NOT_CURRENCY_ERROR, null));
        CardStatusRequest reverse = new CardStatusRequest
        {
            apiuser = apiuser, apitoken = apitoken, cardnumber = card, cardpin = cardpin,
            transactionid = BusinessDomain.CurrentCompany.Code.Trim() + DateTime.Now.Ticks.ToString(),
            amount = Currency.Round(sale.TotalPlusVAT / curr.ExchangeRate, sale.TotalsPriceType),
            merchantid = BusinessDomain.CurrentCompany.Code.Trim(),
            agentid = BusinessDomain.LoggedUser.Id.ToString()
        };
        // Posts to the same path as the debit; the body differs only through the transactiontype
        // and description preset by CardStatusRequest.
        HttpResponseMessage response = await httpClient.PostAsync(ResourceKeys.DEBIT_URL, new StringContent(JsonConvert.SerializeObject(reverse), System.Text.Encoding.UTF8, ResourceKeys.APPLICATION_JSON_VALUE));
        // Unlike the debit, this leaves the sale's note unchanged.
        return JsonConvert.DeserializeObject<GatewayResponse>(await response.Content.ReadAsStringAsync());
    }
}

/// <summary>
/// Charges or reverses a card during payment entry. Returns false after any error, cancel or
/// gateway refusal, and true otherwise.
/// </summary>
public class PaymentValidator4 : IPaymentValidator
{
    public bool Validate(EditNewPaymentBase payWindow, BindList<Payment> payments, double totalAmount, double amount, long paymentTypeIdReceived)
    {
        // Only the first manager whose payment type matches is acted on, because every path in the
        // loop body returns; with no match the method returns true.
        foreach (EPaymentManager manager in PresentationDomain.ePaymentsManagers.Where(item => (item.GetPaymentTypeUsed() == paymentTypeIdReceived)))
        {
            if (!manager.IsEnable())
                return true;
            // Exact type test: only AlawaoPaymentManager itself goes on to card entry, and any
            // other enabled manager passes at once.
            if (manager.GetType() != typeof(AlawaoPaymentManager))                
                return true;

            // Card charging needs the payment list to hold a single entry; two or more show an
            // error and reject.
            if (payments.Count > 1)
            {
                MessageError.ShowDialog(Translator.GetString(ResourceKeys.NOT_PAY_MORE_ONE_ERROR), ErrorSeverity.Error, null, MessageButtons.Ok);

                return false;
            }

            CardPinDialog dialogResult = new CardPinDialog();
            var response = dialogResult.Run();
            // Cancel, or closing the dialog, rejects without a message.
            if (response != ResponseType.Ok)
            {
                return false;
            }

            if (string.IsNullOrEmpty(dialogResult.GetCardNumber()) || string.IsNullOrEmpty(dialogResult.GetCardPin()))
            {
                MessageError.ShowDialog(Translator.GetString(ResourceKeys.CORRECT_CARD_ERROR), ErrorSeverity.Error, null, MessageButtons.Ok);
                return false;
            }

            // The exact type check above makes this cast succeed.
            AlawaoPaymentManager manager1 = (AlawaoPaymentManager)manager;

            GatewayResponse resp = null;
            try
            {
                // An operation of exactly type Sale is debited, and any other operation type goes
                // to ReverseTransaction. Task.Run moves the async call off the calling thread, and
                // Result blocks until the reply arrives, since Validate is synchronous.
                if (typeof(Warehouse.Business.Operations.Sale) == payWindow.Operation.GetType())
                    resp = System.Threading.Tasks.Task.Run(async () => await manager1.SendPaymentAsync((payWindow.Operation as Warehouse.Business.Operations.Sale), dialogResult.GetCardNumber(), dialogResult.GetCardPin())).Result;
                else
                    resp = System.Threading.Tasks.Task.Run(() => (manager1.ReverseTransaction(payWindow.Operation as Warehouse.Business.Operations.Sale, dialogResult.GetCardNumber(), dialogResult.GetCardPin()))).Result;
            }
            catch (Exception e)
            {
                // Result wraps failures in an AggregateException, so the real cause sits in
                // InnerException; without one, the rejection shows no message.
                if (e.InnerException != null)
                {
                    MessageError.ShowDialog(Translator.GetString(ResourceKeys.ERROR)+e.InnerException.Message, ErrorSeverity.Error, null, MessageButtons.Ok);

                }
                return false;
            }

            // A reply whose code equals SUCCESS_CODE accepts the payment; any other code shows the
            // gateway's message and rejects.
            if (resp.code.Equals(ResourceKeys.SUCCESS_CODE))
            {
                return true;
            }
            else
            {
                MessageError.ShowDialog(Translator.GetString(ResourceKeys.ERROR)+resp.message, ErrorSeverity.Error, null, MessageButtons.Ok);
                return false;
            }
        }
        return true;
    }
}

/// <summary>
/// Settings editor that writes straight into the AlawaoConfig it is given; nothing is saved until
/// the manager's CommitChanges runs, and Cancel does not revert choices the pickers already wrote.
/// </summary>
public class AlawaoSettingsDialog : DialogBase
{
    private readonly AlawaoConfig config;

    [Builder.ObjectAttribute]
    protected Dialog dlgAlawaoSettings;

    [Builder.ObjectAttribute]
    protected CheckButton chkEnable;

    [Builder.ObjectAttribute]
    protected Label lblPaymentTypeUsed;

    [Builder.ObjectAttribute]
    protected Label lblCurrency;

    [Builder.ObjectAttribute]
    protected Button btnPaymentTypeUsed;

    [Builder.ObjectAttribute]
    protected Button btnCurrency;

    [Builder.ObjectAttribute]
    protected Button btnOK;

    [Builder.ObjectAttribute]
    protected Button btnCancel;

    public AlawaoSettingsDialog(AlawaoConfig config)
    {
        this.config = config;
        LoadControls();
    }

    public override Dialog DialogControl => this.dlgAlawaoSettings;

    private void LoadControls()
    {
        this.LoadLocalGlade(ResourceKeys.SETTINGS_DIALOG, ResourceKeys.SETTINGS_RESOURCES);

        btnOK.SetChildImage(FormHelper.LoadImage(ResourceKeys.OK_ICON, 24, 24));
        btnCancel.SetChildImage(FormHelper.LoadImage(ResourceKeys.CANCEL_ICON, 24, 24));
        InitializeFormStrings();

        btnPaymentTypeUsed.Clicked += ShowPaymentType;
        // The label starts as the configured currency's name. btnOK_Clicked later maps this label
        // back to an id, so the label and a currency name must agree.
        btnCurrency.Label =Currency.GetById(config.Currency).Name;
        btnCurrency.Clicked += ShowCurrency;

        chkEnable.Active = config.Enable;

        // Zero or less means no payment type has been chosen yet, so the button keeps its Glade
        // label.
        if (config.PaymentTypeId > 0)
        {
           btnPaymentTypeUsed.Label = PaymentType.Cache.GetById(config.PaymentTypeId).Name;
        }
    }

    private void ShowCurrency(object sender, EventArgs e)
    {
        using (ChooseEditCurrency currency = new ChooseEditCurrency(true))
        {
            if (currency.Run() != ResponseType.Ok)
                return;

            // Picking writes to config at once, before Ok or Cancel is pressed.
            this.config.Currency = currency.SelectedItems[0].Id;
            this.btnCurrency.Label = currency.SelectedItems[0].Name;
        }
    }

    private void ShowPaymentType(object sender, EventArgs e)
    {
        ChooseEditPaymentType choosePaymentTypeDialog = new ChooseEditPaymentType(true, ResourceKeys.PAYMENT_TYPE_CLASS_ID);
        if (choosePaymentTypeDialog.Run() == ResponseType.Ok)
        {
            // Ok with no selection leaves config unchanged.
            if (choosePaymentTypeDialog.SelectedItems.Length != 0)
            {
                PaymentType paymentType = choosePaymentTypeDialog.SelectedItems[0];
                config.PaymentTypeId = paymentType.Id;
                btnPaymentTypeUsed.Label = paymentType.Name;
            }
        }
    }

    protected override void InitializeFormStrings()
    {
        dlgAlawaoSettings.Title = Translator.GetString(ResourceKeys.SETTINGS, null);
        btnOK.SetChildLabelText(Translator.GetString(ResourceKeys.OK, null));
        btnCancel.SetChildLabelText(Translator.GetString(ResourceKeys.CANCEL, null));

        chkEnable.Label = Translator.GetString(ResourceKeys.ENABLE, null);
        lblPaymentTypeUsed.Text = Translator.GetString(ResourceKeys.PAYMENT_TYPE_USED, null);
        lblCurrency.Text = Translator.GetString(ResourceKeys.CURRENCY, null);
    }

    [UsedImplicitly]
    void btnOK_Clicked(object sender, EventArgs e)
    {
        config.Enable = chkEnable.Active;
        // Looks the currency up by the button's label text, which is the name shown after load or
        // after picking.
        config.Currency = Currency.GetByName(btnCurrency.Label).Id;

        dlgAlawaoSettings.Respond(ResponseType.Ok);
    }

    [UsedImplicitly]
    protected void btnCancel_Clicked(object o, EventArgs args)
    {
        dlgAlawaoSettings.Respond(ResponseType.Cancel);
    }

}

/// <summary>
/// Settings record whose EntitiesFile and FileLock return null; storage goes through CustomConfig
/// under a category, a profile and a payment-type class id.
/// </summary>
public class AlawaoConfig : XmlEntityBase<AlawaoConfig>
{
    private bool enable;
    private long paymentTypeId;

    public static string PROFILE = ResourceKeys.ALAWAO;
    public static string CATEGORY_NAME = ResourceKeys.CONFIG_CATEGORY;


    protected override string EntitiesFile
    {
        get { return null; }
    }

    protected override AlawaoConfig[] EntityCache { get; set; }

    protected override System.Threading.Mutex FileLock
    {
        get { return null; }
    }

    #region Methods

    /// <summary>
    /// Returns the first stored record for this category and profile. When none exists or the
    /// lookup throws, it returns a new default record: disabled, with no payment type and currency
    /// 1.
    /// </summary>
    public static AlawaoConfig LoadOrCreate()
    {
        try
        {
            AlawaoConfig[] items = Warehouse.Business.Entities.CustomConfig.Get<AlawaoConfig>(AlawaoConfig.CATEGORY_NAME, AlawaoConfig.PROFILE, ResourceKeys.PAYMENT_TYPE_CLASS_ID);
            if (items.Length != 0)
                return items[0];
        }
        catch
        {
            return new AlawaoConfig();
        }
        
        return new AlawaoConfig();
    }

    public override AlawaoConfig CommitChanges()
    {
        // Saves this single record under the same keys LoadOrCreate reads, so a later load finds
        // it.
        CustomConfig.CommitChanges(new[] { this }, CATEGORY_NAME, PROFILE, ResourceKeys.PAYMENT_TYPE_CLASS_ID);

        return this;
    }
    #endregion

    #region Properties

    [DbColumn("Enable")]
    public bool Enable
    {
        get { return enable; ; }
        set
        {
            enable = value;
            // Each setter marks the record dirty, even when the value is unchanged.
            isDirty = true;
        }
    }

    [DbColumn("PaymentTypeId")]
    public long PaymentTypeId
    {
        get { return paymentTypeId; ; }
        set
        {
            paymentTypeId = value;
            isDirty = true;
        }
    }

    /// <summary>
    /// Defaults to currency id 1 until a stored value or the settings dialog replaces it.
    /// </summary>
    private long currency = 1;
    [DbColumn("Currency")]
    public long Currency
    {
        get { return currency; ; }
        set
        {
            currency = value;
            isDirty = true;
        }
    }

    #endregion
}

/// <summary>
/// Fields shared by debit and reversal bodies. Json.NET writes these property names, and the
/// subclasses' public transactiontype field, as JSON keys exactly as spelled.
/// </summary>
public class CardRequestBase
{
    public string apiuser { get; set; }
    public string apitoken { get; set; }
    public string cardnumber { get; set; }
    public string cardpin { get; set; }
    public double amount { get; set; }
    public string description { get; set; }
    public string transactionid { get; set; }
    public string merchantid { get; set; }
    public string agentid { get; set; }
}

/// <summary>
/// Gateway reply: code is compared with SUCCESS_CODE to decide success, and message is shown to the
/// cashier on failure.
/// </summary>
public class GatewayResponse
{
    public string transactionstamp { get; set; }

    public string alwtransactionid { get; set; }

    public double amount { get; set; }

    public double prevbalance { get; set; }

    public double currentbalance { get; set; }

    public string code { get; set; }

    public string message { get; set; }
}
