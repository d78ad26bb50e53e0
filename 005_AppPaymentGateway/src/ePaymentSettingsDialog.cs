/*
 * A Gtk dialog, built from a glade file, that edits a gateway config held in memory. Build fills
 * the widgets from the config. The payment-type button opens a picker and keeps its choice in a
 * field. OK copies every value back into the config and ends Run with Ok; Cancel changes nothing.
 * The caller still has to call CommitChanges to save.
 */
using System;
using Warehouse.Business;
using Warehouse.Component;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation;
using Warehouse.Business.Entities;

namespace App.PaymentGateway
{
    public class EPaymentSettingsDialog : DialogBase
    {
        /// <summary>
        /// The same instance the manager uses, so values set on OK reach the manager at once.
        /// </summary>
        private readonly EPaymentConfig config;
        /// <summary>
        /// Stays null unless the picker returns a choice; then OK keeps the stored payment type id.
        /// </summary>
        private PaymentType selectedPaymentType;

        /// <summary>
        /// Filled from the loaded glade file by field name through the Gtk.Builder.Object
        /// attribute.
        /// </summary>
        [Gtk.Builder.Object]
        protected Gtk.Dialog dlgeBioroSettings;
        [Gtk.Builder.Object]
        protected Gtk.CheckButton chkEnable;
        [Gtk.Builder.Object]
        protected Gtk.Label lblPaymentTypeUsed;
        [Gtk.Builder.Object]
        protected Gtk.Label lblClientId;
        [Gtk.Builder.Object]
        protected Gtk.Label lblClientSecret;
        [Gtk.Builder.Object]
        protected Gtk.Button btnPaymentTypeUsed;
        [Gtk.Builder.Object]
        protected Gtk.Entry txtClientId;
        [Gtk.Builder.Object]
        protected Gtk.Entry txtClientSecret;
        [Gtk.Builder.Object]
        protected Gtk.Button btnOK;
        [Gtk.Builder.Object]
        protected Gtk.Button btnCancel;

        public EPaymentSettingsDialog(EPaymentConfig config)
        {
            this.config = config;
            // Runs in the constructor, so the widgets exist before the caller runs the dialog.
            this.Build();
        }

        public override Gtk.Dialog DialogControl
        {
            get
            {
                return this.dlgeBioroSettings;
            }
        }

        private void Build()
        {
            // Must come first: before it, every widget field is null.
            ComponentHelper.LoadLocalGlade(this, Api.ResourceKeys.Get_ePaymentCubaDlgSettingsName(),
                Api.ResourceKeys.Get_ePaymentCubaDlgGladePath());

            btnOK.SetChildImage(FormHelper.LoadImage(Api.ResourceKeys.GetAcceptIcon(), 24, 24));
            btnCancel.SetChildImage(FormHelper.LoadImage(Api.ResourceKeys.GetCancelIcon(), 24, 24));

            this.InitializeFormStrings();

            btnPaymentTypeUsed.Clicked += BtnBankPaymentTypeEdit_Clicked;
            txtClientId.Text = config.ClientId;
            txtClientSecret.Text = config.ClientSecret;
            chkEnable.Active = config.Enable;

            // With no type chosen (0), the button keeps the label it has in the glade file.
            if (config.PaymentTypeId > 0)
            {
                btnPaymentTypeUsed.Label = PaymentType.Cache.GetById(config.PaymentTypeId).Name;
            }
        }
        /// <summary>
        /// The payment type chosen is written to config on OK, so Cancel leaves it as it was.
        /// </summary>
        private void BtnBankPaymentTypeEdit_Clicked(object sender, EventArgs e)
        {
            using ChooseEditPaymentType select = new ChooseEditPaymentType();
            // Cancel or an empty selection keeps the earlier choice; only the first selected item
            // is used.
            if (select.Run() == Gtk.ResponseType.Ok && select.SelectedItems.Length > 0)
            {
                PaymentType p = select.SelectedItems[0];
                selectedPaymentType = p;
                btnPaymentTypeUsed.Label = p.Name;
            }

        }

        protected override void InitializeFormStrings()
        {
            dlgeBioroSettings.Title = Translator.GetString(Api.ResourceKeys.Get_ePaymentCubaDlgSettingsTitle());
            btnOK.SetChildLabelText(Translator.GetString(Api.ResourceKeys.Get_BtnOk()));
            btnCancel.SetChildLabelText(Translator.GetString(Api.ResourceKeys.Get_BtnCancel()));
            chkEnable.Label = Translator.GetString(Api.ResourceKeys.Get_ePaymentCubaEnable());
            lblPaymentTypeUsed.Text = Translator.GetString(Api.ResourceKeys.Get_ePaymentCubaLblPaymentTypeUsed());
            lblClientId.Text = Translator.GetString(Api.ResourceKeys.Get_ePaymentCubaLblClientId());
            lblClientSecret.Text = Translator.GetString(Api.ResourceKeys.Get_ePaymentCubaLblClientSecret());
        }

        /// <summary>
        /// Nothing in this class subscribes this handler; the attribute marks it as called
        /// implicitly.
        /// </summary>
        [Warehouse.Business.UsedImplicitly]
        private void btnOK_Clicked(object sender, EventArgs e)
        {
            // Every field is assigned, so each OK marks the config dirty, even when nothing
            // changed.
            config.Enable = chkEnable.Active;
            config.ClientId = txtClientId.Text;
            config.ClientSecret = txtClientSecret.Text;
            if (selectedPaymentType != null)
                config.PaymentTypeId = selectedPaymentType.Id;
            // Ends Run with Ok, which ShowSettingsDialog passes back to its caller.
            dlgeBioroSettings.Respond(Gtk.ResponseType.Ok);
        }

        [Warehouse.Business.UsedImplicitly]
        protected void btnCancel_Clicked(object o, EventArgs args)
        {
            dlgeBioroSettings.Respond(Gtk.ResponseType.Cancel);
        }
    }

}
