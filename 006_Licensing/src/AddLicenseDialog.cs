/*
 * Collects a five-part license key for activation and shows the machine code the key must match.
 * The widgets come from an embedded Glade layout, and the save and cancel buttons end the dialog
 * with Ok or Cancel. Typing a complete numeric first part can fill the other four parts from a
 * dashed key on the clipboard. Otherwise each numeric part of five or more characters moves focus
 * to the next field. Ok answers only after LicenseManager.TryActivate accepts the key, so a caller
 * that gets Ok knows activation succeeded.
 */
using System;
using Gtk;
using Warehouse.Component;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Business;


namespace Licensing
{
	public class AddLicenseDialog : DialogBase
	{
		[Builder.Object]
		protected Dialog dlgAddLicense;
		[Builder.Object]
		protected Button btnCancel;
		[Builder.Object]
		protected Button btnOK;
		[Builder.Object]
		protected Entry entryCopyCode;
		[Builder.Object]
		protected Entry entryKey1;
		[Builder.Object]
		protected Entry entryKey2;
		[Builder.Object]
		protected Entry entryKey3;
		[Builder.Object]
		protected Entry entryKey4;
		[Builder.Object]
		protected Entry entryKey5;
		[Builder.Object]
		protected Label labelCode;
		[Builder.Object]
		protected Label labelKey;

		public AddLicenseDialog() 
		{
			Initialize();
		}

		public override Dialog DialogControl { get { return dlgAddLicense; } }
		protected override bool SaveDialogSettings { get { return false; } }

		protected override void InitializeForm()
		{
				// Loading the layout binds the Builder.Object fields, so it must run before any
				// line below that touches a widget.
				Warehouse.Component.ComponentHelper.LoadLocalGlade(this, "Component.License.License.AddLicense.glade", "dlgAddLicense");
                dlgAddLicense.Title = Translator.GetString("Add License");
                btnOK.SetChildImage(FormHelper.LoadImage("Actions.save.png", 24, 24));
                btnOK.Clicked += btnOk_Clicked;
                btnCancel.Clicked += btnCancel_Clicked;
                btnCancel.SetChildImage(FormHelper.LoadImage("Actions.dialog_close.png", 24, 24));
                base.InitializeForm();
				InitializeFormStrings();
                // Fills the machine code once at startup. The Changed handlers are attached after
                // this, so setting up the form does not trigger the focus logic.
                SetCopyCode(null,null);
                entryKey1.Changed += entryKey1_Changed;
                entryKey2.Changed += entryKey2_Changed;
                entryKey3.Changed += entryKey3_Changed;
                entryKey4.Changed += entryKey4_Changed;
			}

        /// <summary>
        /// When part one has at least five characters and parses as an Int32, reads the clipboard
        /// asynchronously to fill parts two to five. A value beyond the Int32 range fails the
        /// parse, so nothing happens.
        /// </summary>
        private void entryKey1_Changed(object sender, EventArgs e)
        {
            try
            {
                var outParse = 0;
                if ((entryKey1.Text.Length >= 5) && (Int32.TryParse(entryKey1.Text, out outParse)))
                {
                    Gdk.Clipboard clip = entryKey1.Clipboard;
                    clip.ReadTextAsync(null, (o, args, data) =>
                    {
                        // A failed clipboard read is swallowed and leaves text null, which takes
                        // the plain branch that only moves focus to part two.
                        string text = null;
                        try
                        {
                            text = clip.ReadTextFinish(args);
                        }
                        catch (Exception)
                        {
                        }

                        if (string.IsNullOrWhiteSpace(text))
                        {
                            entryKey2.GrabFocus();
                            return;
                        }

                        // The first segment is skipped because part one already holds it. For
                        // "12345-23456-34567-45678-56789", parts two to five get 23456, 34567,
                        // 45678 and 56789. Each assignment fires the next field's Changed handler,
                        // so focus moves on from field to field and ends on part five.
                        var split = text.Split('-');
                        if ((split.Length == 5) &&
                            Int32.TryParse(split[1], out outParse) &&
                            Int32.TryParse(split[2], out outParse) &&
                            Int32.TryParse(split[3], out outParse) &&
                            Int32.TryParse(split[4], out outParse))
                        {
                            entryKey2.Text = split[1];
                            entryKey3.Text = split[2];
                            entryKey4.Text = split[3];
                            entryKey5.Text = split[4];
                        }
                        else
                        {
                            // Wrong segment count or a non-numeric segment: nothing is pasted and
                            // the user keeps typing in part two.
                            entryKey2.GrabFocus();
                        }
                    });
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Advances focus once the part is at least five characters and numeric; "12a45" stays put.
        /// Part five has no handler, so focus stops there.
        /// </summary>
        private void entryKey2_Changed(object sender, EventArgs e)
        {
            var outParse = 0;
            if ((entryKey2.Text.Length >= 5) && (Int32.TryParse(entryKey2.Text, out outParse)))
            {
                entryKey3.GrabFocus();
            }
        }

        private void entryKey3_Changed(object sender, EventArgs e)
        {
            var outParse = 0;
            if ((entryKey3.Text.Length >= 5) && (Int32.TryParse(entryKey3.Text, out outParse)))
            {
                entryKey4.GrabFocus();
            }
        }

        private void entryKey4_Changed(object sender, EventArgs e)
        {
            var outParse = 0;
            if ((entryKey4.Text.Length >= 5) && (Int32.TryParse(entryKey4.Text, out outParse)))
            {
                entryKey5.GrabFocus();
            }
        }

        protected override void InitializeFormStrings()
        {
			labelCode.SetText(Translator.GetString("Copy this Code: "));
			labelKey.SetText(Translator.GetString("Key: "));
			btnCancel.SetChildLabelText(Translator.GetString("Cancel"));
			btnOK.SetChildLabelText(Translator.GetString("OK"));
		}

        /// <summary>
        /// The machine code is shown as the first five values of GetLicenseCode joined with '-'. An
        /// array shorter than five throws here.
        /// </summary>
        private void SetCopyCode(object sender, EventArgs e)
        {
            string[] sernums = LicenseManager.GetLicenseCode();
            entryCopyCode.Text = sernums[0] + "-" + sernums[1] + "-" + sernums[2] + "-" + sernums[3] + "-" + sernums[4];
        }

		/// <summary>
		/// Every failure path, including an exception from TryActivate, shows the same "Invalid
		/// Key" message, re-reads the machine code and leaves the dialog open for another try.
		/// </summary>
		private void btnOk_Clicked(object sender, EventArgs e)
		{
			try
			{
                var keyInfo = new string[] { entryKey1.Text, entryKey2.Text, entryKey3.Text, entryKey4.Text, entryKey5.Text };
                // All five parts must be non-empty before the key is sent to TryActivate; no format
                // check is made here.
                if ((string.IsNullOrEmpty(keyInfo[0])) || (string.IsNullOrEmpty(keyInfo[1])) || (string.IsNullOrEmpty(keyInfo[2])) || (string.IsNullOrEmpty(keyInfo[3])) || (string.IsNullOrEmpty(keyInfo[4])))
                {
                    MessageError.ShowDialog(Translator.GetString("Invalid Key"), ErrorSeverity.Error, null, MessageButtons.Ok);
                    SetCopyCode(sender, e);
                    return;
                }

                if (!LicenseManager.TryActivate(keyInfo))
                {
                    MessageError.ShowDialog(Translator.GetString("Invalid Key"), ErrorSeverity.Error, null, MessageButtons.Ok);
                    SetCopyCode(sender, e);
                    return;
                }
            }
            catch (Exception)
            {
                MessageError.ShowDialog(Translator.GetString("Invalid Key"), ErrorSeverity.Error, null, MessageButtons.Ok);
                SetCopyCode(sender, e);
                return;
            }

            // Reached only when TryActivate returned true.
            dlgAddLicense.Respond(ResponseType.Ok);
        }
		
		/// <summary>
		/// Cancel answers without touching the license, so the caller's non-Ok branch skips any
		/// refresh.
		/// </summary>
		private void btnCancel_Clicked(object sender, EventArgs e)
		{
            dlgAddLicense.Respond(ResponseType.Cancel);
		}
	}
}
