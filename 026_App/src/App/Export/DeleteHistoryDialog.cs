/*
 * Dialog that asks for a cut-off date and three options for deleting history, and remembers the
 * chosen date in a configuration entry. The constructor loads the Glade layout and parses any
 * saved entry into Date. InitializeForm wires the date picker, and InitializeFormStrings fills the
 * translated labels and shows the saved value. On OK the license and the date are checked, the
 * checkbox states are copied into public fields and the date is saved. After an Ok response,
 * callers read Date, KeepNotPaymentDoc, RecalculateAveragePrice and ExcludeStockTaking.
 */
using Gtk;
using System;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Licensing;
using Warehouse.Component;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace App.Export
{
	public class DeleteHistoryDialog: DialogBase
	{
		// remember the last chosen date so that it is offered again next time
		//
		ConfigEntry lastDH;

		/// <summary>
		/// Chosen cut-off date; DateTime.MinValue means none has been picked or parsed yet, and OK
		/// rejects that value.
		/// </summary>
		public DateTime Date;
		public bool KeepNotPaymentDoc;
		public bool RecalculateAveragePrice;
		public bool ExcludeStockTaking;
		/// <summary>
		/// Configuration key for the stored date; SaveDeleteHistoryEntry uses it when no entry
		/// exists yet.
		/// </summary>
		public static string LAST_DELETE_HISTORY = "Last_DeleteHistory";

		#region Components
		#pragma warning disable CS0649 // Field is never assigned to, and will always have its default value null
		#pragma warning disable 169
		[Builder.Object] protected Dialog dlgDeleteHistory;
		[Builder.Object] protected Label lblDate;
		[Builder.Object] protected Entry txtDate;
		[Builder.Object] protected Button btnPickDate;
		[Builder.Object] protected Button btnOK;
		[Builder.Object] protected Button btnCancel;
		[Builder.Object] protected CheckButton chkKeepNotPaymentDoc;
		[Builder.Object] protected CheckButton chkRecalculateAveragePrice;
		[Builder.Object] protected CheckButton chkExcludeStockTaking;
		#endregion

        public DeleteHistoryDialog()
		{
			// build the form
			//
			ComponentHelper.LoadLocalGlade(this, DialogXmlId, DialogXmlGladeFile);

			// try to get the last chosen date
			//
			lastDH = ConfigEntry.GetByName(LAST_DELETE_HISTORY, 1);
			// Only a non-empty stored value is parsed. A value that fails to parse is ignored and
			// Date stays MinValue, so the user must pick a date before OK succeeds.
			if (lastDH != null && !string.IsNullOrEmpty(lastDH.Value))
			{
				// parse the last chosen date
				//
				try
				{
					Date = BusinessDomain.GetDateValue(lastDH.Value);
				}
				catch (Exception) {}
			}

			// set the button icons
			//
			btnOK.SetChildImage(FormHelper.LoadImage("save-24.png", 24, 24));
			btnCancel.SetChildImage(FormHelper.LoadImage("close-24.png", 24, 24));

            dlgDeleteHistory.Title = Translator.GetString("Delete history");
			// initialize the form
			//
			base.Initialize();
			dlgDeleteHistory.SetSizeRequest(300, 120);
		}

		public override Dialog DialogControl
		{
			get { return this.dlgDeleteHistory; }
		}

		protected override void InitializeForm()
		{
			// attach the handlers
			//
			btnPickDate.Clicked += delegate(object o, EventArgs args) {
				// create the date selection dialog
				//
				ChooseDate dlgDate = (this.Date == DateTime.MinValue ? new ChooseDate() : new ChooseDate(this.Date));
				// The picker opens on the current Date when there is one. On Ok, both the text box
				// and Date are updated, so the value OK checks matches what is shown.
				if (dlgDate.Run() == (Int32)Gtk.ResponseType.Ok)
				{
					// store the new date
					//
					txtDate.Text = BusinessDomain.GetFormattedDate(dlgDate.Selection.Date);
                    this.Date = dlgDate.Selection.Date;
				}
			};

			// initialize the parent
			//
			base.InitializeForm();

			// translate the dialog interface
			//
			InitializeFormStrings();
		}

		protected override void InitializeFormStrings()
		{
			dlgDeleteHistory.Title = Translator.GetString("Delete history");
			lblDate.Text = Translator.GetString("Date");
            chkKeepNotPaymentDoc.SetChildLabelText(Translator.GetString("Keep not payment documents"));
            chkRecalculateAveragePrice.SetChildLabelText(Translator.GetString("Recalculate average price"));
            chkExcludeStockTaking.SetChildLabelText(Translator.GetString("Exclude stock taking documents"));
            btnOK.SetChildLabelText(Translator.GetString("OK"));
			btnCancel.SetChildLabelText(Translator.GetString("Cancel"));

			// set the controls to proper values
			//
			txtDate.IsEditable = false;

			// populate the last values
			//
			if (lastDH != null)
			{
				// The stored text is shown exactly as saved; txtDate is read-only, so only the
				// date picker can change it afterwards.
				txtDate.Text = lastDH.Value;
			}
		}

		protected void btnOK_Clicked(object o, EventArgs args)
		{
			//
			// Data validation
            //
            BackOfficeLicenseConsumer license = new BackOfficeLicenseConsumer();
            // An expired license closes the dialog with Cancel, so the caller sees no deletion
            // request.
            if (license.Status == LicenseConsumerStatus.Expired)
            {
                MessageError.ShowDialog(Translator.GetString("Software license expired. Action not allowed."), ErrorSeverity.Error, null, MessageButtons.OK);
                dlgDeleteHistory.Respond(ResponseType.Cancel);
                return;
            }

            // A missing date keeps the dialog open so the user can still pick one.
            if (this.Date == DateTime.MinValue)
            {
                MessageError.ShowDialog(Translator.GetString("Date field is empty. Please select a date."), ErrorSeverity.Error, null, MessageButtons.OK);
                return;
            }

            // The checkbox states are copied only on a valid OK, so after Cancel these fields keep
            // their default of false.
            RecalculateAveragePrice = chkRecalculateAveragePrice.Active;
            KeepNotPaymentDoc = chkKeepNotPaymentDoc.Active;
            ExcludeStockTaking = chkExcludeStockTaking.Active;

			// store the new date for a valid selection
			//
			SaveDeleteHistoryEntry(this.lastDH, this.Date);

			// done, close the dialog
			//
			dlgDeleteHistory.Respond(ResponseType.Ok);
		}

		protected void btnCancel_Clicked(object o, EventArgs args)
		{
			dlgDeleteHistory.Respond(ResponseType.Cancel);
		}

        //
		// Utils
		//
		public static void SaveDeleteHistoryEntry(ConfigEntry lastDH, DateTime date)
		{
			// Reuses the loaded entry when there is one, otherwise creates a new entry under
			// LAST_DELETE_HISTORY. Either way, the date is written in BusinessDomain's formatted
			// form for user id 1 and committed, which is the text the constructor parses on the
			// next opening.
			ConfigEntry cfgEntry = null;
			if (lastDH == null)
			{
				// create a new instance of config entry
				//
				cfgEntry = new ConfigEntry();
				cfgEntry.Key = LAST_DELETE_HISTORY;
			}
			else
			{
				cfgEntry = lastDH;
			}

			// store the chosen date
			//
			cfgEntry.UserId = 1;
            cfgEntry.Value = BusinessDomain.GetFormattedDate(date);
			cfgEntry.CommitChanges();
        }
	}
}
