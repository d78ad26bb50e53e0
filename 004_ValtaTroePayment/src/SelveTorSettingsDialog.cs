/*
 * Edits a SelveTorXmlConfig in a dialog loaded from an embedded UI definition. The constructor
 * fills the widgets from the config. The payment type button keeps its pick in
 * selectedPaymentType. Only the OK handler copies the entries, the check box and any picked type
 * back into the config. Saving happens later through the config's CommitChanges, and Cancel leaves
 * the config as it was.
 */
using System;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Component;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace ValtaTro.ePayment;

public class SelveTorSettingsDialog : DialogBase
{
    readonly SelveTorXmlConfig config;
    /// <summary>
    /// Null until a payment type is picked. On OK, null keeps the stored PaymentTypeId.
    /// </summary>
    PaymentType selectedPaymentType;

    public SelveTorSettingsDialog(SelveTorXmlConfig conf)
    {
        config = conf;
        // The config must be assigned first, because InitializeForm reads it to fill the widgets.
        InitializeForm();
    }
    [Gtk.Builder.Object] protected Gtk.Dialog dlgSelveTorSettings;
    [Gtk.Builder.Object] protected Gtk.CheckButton chkEnable;
    [Gtk.Builder.Object] protected Gtk.Label lblUrl;
    [Gtk.Builder.Object] protected Gtk.Label lblPaymentTypeUsed;
    [Gtk.Builder.Object] protected Gtk.Label lblApiKey;
    [Gtk.Builder.Object] protected Gtk.Label lblCatalog;
    [Gtk.Builder.Object] protected Gtk.Button btnPaymentTypeUsed;
    [Gtk.Builder.Object] protected Gtk.Entry txtUrl;
    [Gtk.Builder.Object] protected Gtk.Entry txtApiKey;
    [Gtk.Builder.Object] protected Gtk.Entry txtCatalog;
    [Gtk.Builder.Object] protected Gtk.Button btnOK;
    [Gtk.Builder.Object] protected Gtk.Button btnCancel;

    void InitializeForm()
    {
        // This must run before everything else here, since it binds the Builder fields that the
        // following lines use.
        ComponentHelper.LoadLocalGlade(this,
            "ValtaTro.ePayment.SelveTor.SelveTorSettingsDialog.ui", "dlgSelveTorSettings");
        btnOK.SetChildImage(FormHelper.LoadImage("Ok.png", 24, 24));
        btnCancel.SetChildImage(FormHelper.LoadImage("Cancel.png", 24, 24));
        InitializeFormStrings();
        btnPaymentTypeUsed.Clicked += BtnPaymentTypeUsedOnClicked;        
        txtUrl.Text = config.BaseUrl;
        txtApiKey.Text = config.ApiKey;
        txtCatalog.Text = config.Catalog;
        chkEnable.Active = config.Enable;
        // An id of zero means no type was stored, and the button keeps its label from the UI
        // definition.
        if (config.PaymentTypeId > 0) btnPaymentTypeUsed.Label = PaymentType.Cache.GetById(config.PaymentTypeId).Name;
    }
    
    void BtnCurrencyOnClicked(object sender, EventArgs e)
    {
        using (var dlg = new ChooseEditCurrency(true))
        {
            if (dlg.Run() != Gtk.ResponseType.Ok) return;
            config.Currency = dlg.SelectedItems[0].Id;
        }
    }

    void BtnPaymentTypeUsedOnClicked(object sender, EventArgs e)
    {
        using ChooseEditPaymentType dlg = new ChooseEditPaymentType(true);
        // Only OK with a selection changes the choice; it is written to the config on OK.
        if (dlg.Run() == Gtk.ResponseType.Ok && dlg.SelectedItems.Length > 0)
        {
            var payType = dlg.SelectedItems[0];
            selectedPaymentType = payType;
            btnPaymentTypeUsed.Label = payType.Name;
        }
    }
    
    protected override void InitializeFormStrings()
    {
        dlgSelveTorSettings.Title = Translator.GetString("Edit ePayment");
        btnOK.SetChildLabelText(Translator.GetString("OK"));
        btnCancel.SetChildLabelText(Translator.GetString("Cancel"));
        chkEnable.Label = Translator.GetString("Enable");
        lblUrl.Text = Translator.GetString("Url");
        lblPaymentTypeUsed.Text = Translator.GetString("Payment type used");
        lblApiKey.Text = Translator.GetString("Api Key");
        lblCatalog.Text = Translator.GetString("Catalog");

    }

    [UsedImplicitly]
    void btnOK_Clicked(object sender, EventArgs e)
    {
        // Each setter marks the config dirty even when the value is unchanged. Nothing is saved
        // here.
        config.Enable = chkEnable.Active;
        config.BaseUrl = txtUrl.Text;
        config.ApiKey = txtApiKey.Text;
        config.Catalog = txtCatalog.Text;
        if (selectedPaymentType != null)
            config.PaymentTypeId = selectedPaymentType.Id;
        // Respond ends the Run call in ShowSettingsDialog with Ok. The settings page takes that as
        // the signal to refresh its grid.
        dlgSelveTorSettings.Respond(Gtk.ResponseType.Ok);
    }

    [UsedImplicitly]
    protected void btnCancel_Clicked(object o, EventArgs args) => dlgSelveTorSettings.Respond(Gtk.ResponseType.Cancel);
    public override Gtk.Dialog DialogControl => dlgSelveTorSettings;
}
