/*
 * Shows a GTK settings dialog for a LegacyTransfermovilConfig whose layout comes from a Glade
 * resource. The widgets are filled from the config passed to the constructor, and OK and Cancel
 * answer the dialog with Ok or Cancel. The currency and payment-type buttons open chooser dialogs
 * and write the chosen id into the config at once. The enable flag, client id, client secret and
 * currency are copied from the widgets only when OK is pressed. Picker choices therefore stay on
 * the object even if the dialog is cancelled, and no method here calls CommitChanges.
 */
using Gtk;
using System;
using Warehouse.Business;
using Warehouse.Presentation;
using Warehouse.Business.Entities;
using Warehouse.Component;
using Warehouse.Presentation.Dialogs;
using ResourceKeys = Api.ResourceKeys;


namespace App.PaymentGateway
{
    /// <summary>
    /// Dialog for Transfermovil settings
    /// </summary>
    public class LegacyTransfermovilSettingsDialog : Warehouse.Presentation.Dialogs.DialogBase
    {

        /// <summary>
        /// Holds the caller's reference, so every edit made by this dialog is visible to whoever
        /// passed the object in.
        /// </summary>
        private readonly LegacyTransfermovilConfig config;
        
        /// <summary>
        /// The main dialog for Transfermovil payments.
        /// </summary>
        [Gtk.Builder.ObjectAttribute] protected global::Gtk.Dialog dlgTransfermovilSettings;
        /// <summary>
        /// The CheckButton that specify if the payment method is activated or not.
        /// </summary>
        [Gtk.Builder.ObjectAttribute] protected global::Gtk.CheckButton chkEnable;
        /// <summary>
        /// The Label for the PaymentType used for Transfermovil Payments.
        /// </summary>
        [Gtk.Builder.ObjectAttribute] protected global::Gtk.Label lblPaymentTypeUsed;
        /// <summary>
        /// The Label for the client ID.
        /// </summary>
        [Gtk.Builder.ObjectAttribute] protected global::Gtk.Label lblClientId;
        /// <summary>
        /// The Label for the Client Secret.
        /// </summary>
        [Gtk.Builder.ObjectAttribute] protected global::Gtk.Label lblClientSecret;
        [Gtk.Builder.ObjectAttribute] protected global::Gtk.Label lblPercent;
        /// <summary>
        /// The Btn for the Payment Type Used.
        /// </summary>
        [Gtk.Builder.ObjectAttribute] protected global::Gtk.Button btnPaymentTypeUsed;
        /// <summary>
        /// The entry for the Client ID.
        /// </summary>
        [Gtk.Builder.ObjectAttribute] protected global::Gtk.Entry txtClientId;
        /// <summary>
        /// The entry for the Client Secret.
        /// </summary>
        [Gtk.Builder.ObjectAttribute] protected global::Gtk.Entry txtClientSecret;
        /// <summary>
        /// The Btn for the Transfermovil's currency.
        /// </summary>
        [Gtk.Builder.ObjectAttribute] protected global::Gtk.Button btnCurrency;
        /// <summary>
        /// The OK btn
        /// </summary>
        [Gtk.Builder.ObjectAttribute] protected global::Gtk.Button btnOK;
        /// <summary>
        /// The Cancel btn.
        /// </summary>
        [Gtk.Builder.ObjectAttribute] protected global::Gtk.Button btnCancel;

        /// <summary>
        /// Create a instance of the dialog
        /// </summary>
        public LegacyTransfermovilSettingsDialog(LegacyTransfermovilConfig configuration)
        {
            config = configuration;
            // Initialize reads config, so the assignment has to come first.
            Initialize();
        }

        /// <summary>
        /// Hands DialogBase the dialog bound from the layout; the field is only set once Initialize
        /// has loaded it.
        /// </summary>
        public override global::Gtk.Dialog DialogControl  {
            get {
                return dlgTransfermovilSettings;
            }
        }

        private void Initialize()
        {
            // The Builder-marked widget fields are used right after this call, so loading the
            // layout must come before anything else here.
            ComponentHelper.LoadLocalGlade(
                this,
                ResourceKeys.s(),
                ResourceKeys.T()
            );
            
            btnOK.SetChildImage(FormHelper.LoadImage(ResourceKeys.g(), 24, 24));
            btnCancel.SetChildImage(FormHelper.LoadImage(ResourceKeys.H(), 24, 24));

            InitializeFormStrings();
            btnPaymentTypeUsed.Clicked += btnPaymentTypeUsed_Clicked;
            
            txtClientId.Text = config.ClientId;
            txtClientSecret.Text = config.ClientSecret;
            // Shows the currency by name; btnOK_Clicked later turns this label back into an id
            // with Currency.GetByName.
            btnCurrency.Label = Currency.GetById(config.Currency).Name;
            btnCurrency.Clicked += btnCurrency_Clicked;
            chkEnable.Active = config.Enable;

            // A PaymentTypeId of 0, the field default, leaves the button with its layout label;
            // only a positive id is looked up in the payment type cache.
            if(config.PaymentTypeId > 0)
            {
                btnPaymentTypeUsed.Label = PaymentType.Cache.GetById(config.PaymentTypeId).Name;
            }
        }
        private void btnCurrency_Clicked(object sender, EventArgs args)
        {
            // The using block disposes the chooser on every path, including the early return when
            // the answer is not Ok. On Ok, the first selected item supplies both the stored id and
            // the button label.
            using (var chooseEditCurrency = new ChooseEditCurrency(true))
            {
                if ((int) chooseEditCurrency.Run() != (int) Gtk.ResponseType.Ok)
                    return;
                config.Currency = chooseEditCurrency.SelectedItems[0].Id;
                btnCurrency.Label = chooseEditCurrency.SelectedItems[0].Name;
            }
        }

        private void btnPaymentTypeUsed_Clicked(object sender, EventArgs args)
        {
            // Follows the same pattern as the currency picker, with an extra check so that an Ok
            // with nothing selected changes nothing.
            using (var choosePaymentType = new ChooseEditPaymentType())
            {
            
            if ((int)choosePaymentType.Run() != (int)Gtk.ResponseType.Ok)
                return;

            if(choosePaymentType.SelectedItems.Length == 0)
                return;

            var paymentType = choosePaymentType.SelectedItems[0];
            
            config.PaymentTypeId = paymentType.Id;
            btnPaymentTypeUsed.Label = paymentType.Name;
            }
        }
        
        protected override void InitializeFormStrings()
        {
            // Each visible text is a translated resource string and overwrites whatever the layout
            // held.
            dlgTransfermovilSettings.Title = Warehouse.Business.Translator.GetString (ResourceKeys.t());

            btnOK.SetChildLabelText(Warehouse.Business.Translator.GetString (ResourceKeys.i()));
            btnCancel.SetChildLabelText(Warehouse.Business.Translator.GetString (ResourceKeys.J()));

            chkEnable.Label = Warehouse.Business.Translator.GetString (ResourceKeys.j());
            lblPaymentTypeUsed.Text = Warehouse.Business.Translator.GetString (ResourceKeys.U());
            lblClientId.Text = Warehouse.Business.Translator.GetString (ResourceKeys.u());
            lblClientSecret.Text = Warehouse.Business.Translator.GetString (ResourceKeys.V());
            lblPercent.Text = Warehouse.Business.Translator.GetString (ResourceKeys.l());
        }

        
        /// <summary>
        /// No code in this class subscribes this handler; the UsedImplicitly mark shows it is
        /// reached without a direct call.
        /// </summary>
        [Warehouse.Business.UsedImplicitly]
        private void btnOK_Clicked (object sender, System.EventArgs e)
        {
            config.Enable = chkEnable.Active;
            config.ClientId = txtClientId.Text;
            config.ClientSecret = txtClientSecret.Text;
            // The currency id is looked up again from the button label. For example, with id 1 the
            // label shows GetById(1).Name, and OK stores the id that GetByName finds for that
            // name. PaymentTypeId is not set here because the picker already wrote it.
            config.Currency = Currency.GetByName(btnCurrency.Label).Id;

            dlgTransfermovilSettings.Respond (Gtk.ResponseType.Ok);
        }


        [Warehouse.Business.UsedImplicitly]
        protected void btnCancel_Clicked (object o, System.EventArgs args)  {
            // Answers Cancel without touching config.
            dlgTransfermovilSettings.Respond (Gtk.ResponseType.Cancel);
        }
    }
}
