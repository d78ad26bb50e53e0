/*
 * Lets the user edit a TropipayConfig in a Gtk dialog loaded from an embedded Glade layout.
 * Loading the layout also copies the config into the widgets and wires the currency and payment
 * type pickers. Those pickers update the config as soon as a choice is confirmed. OK copies the
 * enabled flag, both keys and the currency named on the button, then responds Ok. Cancel only
 * responds. Persisting the result is left to the caller through TropipayConfig.CommitChanges.
 */
using System;
using Gtk;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data;
using Warehouse.Component;

namespace App.PaymentGateway
{
    public class TropipaySettingsDialog : DialogBase
    {
		/// <summary>
		/// Edited in place; the caller sees every change made through this dialog.
		/// </summary>
		private readonly TropipayConfig config;

		[Builder.Object] protected Dialog dlgTropipaySettings = null;
		[Builder.Object] protected CheckButton chkEnable = null;
		[Builder.Object] protected Label lblPaymentTypeUsed = null;
		[Builder.Object] protected Label lblClientId = null;
		[Builder.Object] protected Label lblPercent = null;
		[Builder.Object] protected Label lblClientSecret = null;
		[Builder.Object] protected Button btnPaymentTypeUsed = null;
		[Builder.Object] protected Entry txtClientId = null; //ClientId
		[Builder.Object] protected Entry txtClientSecret = null; //ClientSecret
		[Builder.Object] protected Button btnCurrency = null;
		[Builder.Object] protected Button btnOK = null;
		[Builder.Object] protected Button btnCancel = null;
        
        public TropipaySettingsDialog(TropipayConfig config)
        {
            this.config = config;
			// Reads config, so it runs only after the field is assigned.
			LoadGlade();
        }

		public override Dialog DialogControl
        {
            get { return dlgTropipaySettings; }
        }

        private void LoadGlade()
        {
			ComponentHelper.LoadLocalGlade(this, "Warehouse.EPaymentCuba", "ValtaTro.ePaymentCuba.Dialogs.EditTropipaySettings.glade");
			btnOK.SetChildImage(FormHelper.LoadImage("Warehouse.GUI.Images.ok24.png", 24, 24));
			btnCancel.SetChildImage(FormHelper.LoadImage("Warehouse.GUI.Images.cancel24.png", 24, 24));

			// Sets translated titles and labels before config values are copied into the widgets.
			InitializeFormStrings();

			btnPaymentTypeUsed.Clicked += btnPaymentTypeUsed_Clicked;

			txtClientId.Text = config.ClientId;
			txtClientSecret.Text = config.ClientSecret;
			chkEnable.Active = config.Enable;
			// The button shows the currency name, and the OK handler later turns that name back
			// into an id.
			btnCurrency.Label = Currency.GetById(config.Currency).Name;
			btnCurrency.Clicked += btnCurrency_Clicked;
			
			// Payment type id 0 leaves the button with its layout label.
			if (config.PaymentTypeId > 0)
			{
				btnPaymentTypeUsed.Label = PaymentType.Cache.GetById(config.PaymentTypeId).Name;
			}
		}

		void btnCurrency_Clicked(object sender, EventArgs e)
		{
			using (ChooseEditCurrency dlg = new ChooseEditCurrency(true))
			{
				ResponseType result = (ResponseType)dlg.Run();
				// Cancel or closing the chooser keeps the previous currency.
				if (result != ResponseType.Ok)
					return;

				// Takes the first selected item without checking the count; an Ok with an empty
				// selection would throw.
				config.Currency = dlg.SelectedItems[0].Id;
				btnCurrency.Label = dlg.SelectedItems[0].Name;
			}
		}

		void btnPaymentTypeUsed_Clicked(object sender, EventArgs e)
		{

			ChooseEditPaymentType dlg = new ChooseEditPaymentType(true, Configuration.CurrentDefaultWarehouseId);
			ResponseType result = (ResponseType)dlg.Run();
			if (result == ResponseType.Ok)
			{
				// An Ok with nothing selected changes neither the config nor the label.
				if (dlg.SelectedItems.Length > 0)
				{
					PaymentType pt = dlg.SelectedItems[0];
					config.PaymentTypeId = pt.Id;
					btnPaymentTypeUsed.Label = pt.Name;
				}
			}
		}

		protected override void InitializeFormStrings()
		{
			dlgTropipaySettings.Title = Translator.GetString("Tropipay Settings");
			btnOK.SetChildLabelText(Translator.GetString("_OK"));
			btnCancel.SetChildLabelText(Translator.GetString("_Cancel"));

			chkEnable.Label = Translator.GetString("Enable");
			lblPaymentTypeUsed.Text = Translator.GetString("Payment Type Received:");
			// Names the text entry that fills ClientId; the next label names the one that fills
			// ClientSecret.
			lblClientId.Text = Translator.GetString("Tropipay Public Key (clientId/Public Key):");
			lblClientSecret.Text = Translator.GetString("Tropipay Private Key (clientSecret/Private Key):");
			lblPercent.Text = Translator.GetString("%");
		}

		/// <summary>
		/// Not attached in LoadGlade; the attribute marks a handler reached without a direct
		/// reference in this code.
		/// </summary>
		[UsedImplicitly]
        private void btnOK_Clicked(object sender, EventArgs e)
        {
			config.Enable = chkEnable.Active;
			config.ClientId = txtClientId.Text;
			config.ClientSecret = txtClientSecret.Text;
			// The currency id comes from the button text, which holds the name set at load time or
			// by the picker.
			config.Currency = Currency.GetByName(btnCurrency.Label).Id;

			dlgTropipaySettings.Respond(ResponseType.Ok);
        }

		[UsedImplicitly]
		protected void btnCancel_Clicked(object o, EventArgs args)
		{
			// Picker changes written earlier stay in config even after Cancel.
			dlgTropipaySettings.Respond(ResponseType.Cancel);
		}
    }
}
