/*
 * Modal editor for ExchangeRateXmlConfig, laid out like the Bitcoin settings dialog but with only
 * the enable flag, currency and payment type. The payment type label and button are hidden, though
 * they are still filled and wired. OK writes the widget values into the caller's config object
 * without saving it; Cancel leaves it unchanged.
 */
using System;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Component;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace ValtaTro.ePayment.ExchangeRate;

public class ExchangeRateSettingsDialog : DialogBase
{
    private readonly ExchangeRateXmlConfig config;
    /// <summary>
    /// Null until the picker returns OK with a selection; while null, OK leaves the stored
    /// PaymentTypeId as it is.
    /// </summary>
    private PaymentType? selectedPaymentType;
    [Builder.Object] protected Dialog? dlgExchangeRateSettings;
    [Builder.Object] protected CheckButton? chkEnable;
    [Builder.Object] protected Label? lblPaymentTypeUsed;
    [Builder.Object] protected Label? lblCurrency;
    [Builder.Object] protected Button? btnPaymentTypeUsed;
    [Builder.Object] protected Button? btnCurrency;
    [Builder.Object] protected Button? btnOK;
    [Builder.Object] protected Button? btnCancel;

    public ExchangeRateSettingsDialog(ExchangeRateXmlConfig conf)
    {
        config = conf;
        InitializeForm();
    }


    public override Dialog? DialogControl => dlgExchangeRateSettings;

    void InitializeForm()
    {
        this.LoadLocalGlade("ValtaTro.ePayment.ExchangeRate.ExchangeRateSettingsDialog.ui", "dlgExchangeRateSettings");
        // The null-forgiving operators rely on LoadLocalGlade having bound every Builder.Object
        // field; a widget missing from the UI definition would throw at its first member access.
        btnOK!.SetChildImage(FormHelper.LoadImage("Ok.png", 24, 24));
        btnCancel!.SetChildImage(FormHelper.LoadImage("Cancel.png", 24, 24));
        InitializeFormStrings();
        btnPaymentTypeUsed!.Clicked += BtnPaymentTypeUsedOnClicked;
        btnPaymentTypeUsed.Hide();
        // The button label carries the currency name, and btnOK_Clicked maps it back to an id by
        // that name.
        btnCurrency!.Label = Currency.GetById(config.Currency).Name;
        btnCurrency.Clicked += BtnCurrencyOnClicked;

        chkEnable!.Active = config.Enable;
        if (config.PaymentTypeId > 0)
        {
            btnPaymentTypeUsed.Label = PaymentType.Cache.GetById(config.PaymentTypeId).Name;
        }
    }

    void BtnCurrencyOnClicked(object? sender, EventArgs e)
    {
        using var cex = new ChooseEditCurrency(true);
        if (cex.Run() != ResponseType.Ok)
            return;
        btnCurrency!.Label = cex.SelectedItems[0].Name;
    }

    void BtnPaymentTypeUsedOnClicked(object? sender, EventArgs e)
    {
        using var cex = new ChooseEditPaymentType(true, "");
        if (cex.Run() == ResponseType.Ok && cex.SelectedItems.Length > 0)
        {
            var pt = cex.SelectedItems[0];
            selectedPaymentType = pt;
            btnPaymentTypeUsed!.Label = pt.Name;
        }
    }


    protected override void InitializeFormStrings()
    {
        dlgExchangeRateSettings!.Title = Translator.GetString("Edit eWallet");
        btnOK!.SetChildLabelText(Translator.GetString("OK"));
        btnCancel!.SetChildLabelText(Translator.GetString("Cancel"));
        chkEnable!.Label = Translator.GetString("Enable");
        lblPaymentTypeUsed!.Text = Translator.GetString("Payment type used:");
        // Hidden right after its text is set, together with btnPaymentTypeUsed in InitializeForm,
        // so the payment type cannot be changed from this dialog.
        lblPaymentTypeUsed.Hide();
        lblCurrency!.Text = Translator.GetString("Currency:") ;
    }

    [UsedImplicitly]
    void btnOK_Clicked(object? sender, EventArgs e)
    {
        // Enable and Currency are always assigned, so every OK marks the config dirty even with no
        // change.
        config.Enable = chkEnable!.Active;
        config.Currency = Currency.GetByName(btnCurrency!.Label).Id;
        if (selectedPaymentType != null)
            config.PaymentTypeId = selectedPaymentType.Id;
        dlgExchangeRateSettings!.Respond(ResponseType.Ok);
    }

    [UsedImplicitly]
    protected void btnCancel_Clicked(object? o, EventArgs args) => dlgExchangeRateSettings!.Respond(ResponseType.Cancel);
}
