/*
 * Shows an error-report dialog: it loads the application's error log into a text view and lets the
 * user add a description and contact details. It then sends everything to the feedback web
 * service. Form setup loads the widgets from an embedded Glade definition, sizes the window to the
 * screen and wires the Send and Close handlers. The constructor fills the log view after
 * Initialize. Sending packs the fields into a bug record with the log Base64-encoded. An empty
 * service result counts as success: the log file is deleted and the dialog closes.
 */
using System;
using System.Text;
using Gdk;
using Gtk;
using Warehouse.Business;
using Warehouse.Component;
using Warehouse.Data;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation;

namespace Feedback 
{
    public class FeedbackDialog : DialogBase
	{
        [Builder.Object] protected Dialog dlgFeedback;
		[Builder.Object] protected Frame frmDescription;
		[Builder.Object] protected Button btnSend;
		[Builder.Object] protected Button btnClose;
		[Builder.Object] protected Label lblMessage;
		[Builder.Object] protected Label lblEmail;
		[Builder.Object] protected Label lblPhone;
		[Builder.Object] protected Label lblName;
		[Builder.Object] protected Label lblDescriptionGroup;
		[Builder.Object] protected Label lblReport;
		[Builder.Object] protected Label lblReportDetails;
        [Builder.Object] protected Box vbxErrLog;
        [Builder.Object] protected Box hboxEmail;
		[Builder.Object] protected TextView txtErrorContent;
		[Builder.Object] protected TextView txtDescription;
		[Builder.Object] protected Entry txtEmail;
		[Builder.Object] protected Entry txtPhone;
		[Builder.Object] protected Entry txtName;
		[Builder.Object] protected Box algIcon;

        public override Dialog DialogControl { get { return dlgFeedback; } }
        protected override bool SaveDialogSettings { get { return false; } }

		public FeedbackDialog()
		{
            Initialize();
			
            TextIter iter;

            // Any failure here, such as a missing or unreadable log file, is caught and ignored,
            // which leaves the log view empty.
            try
            {
                System.IO.FileStream fvc = System.IO.File.OpenRead(ErrorHandling.ErrLogFileName);
                txtErrorContent.Buffer.Text = System.IO.File.ReadAllText(ErrorHandling.ErrLogFileName);
                // Gets the start of the last line. For a three-line log that is line index 2, so
                // scrolling to the mark brings the end of the log into view.
                txtErrorContent.Buffer.GetIterAtLine(out iter, txtErrorContent.Buffer.LineCount - 1);
                var mk = txtErrorContent.Buffer.CreateMark ("eot", iter, false);
                txtErrorContent.ScrollToMark(mk, 0.0, false, 0.0, 0.0); 
                fvc.Close();
            }

            catch (Exception ex) {}
		}

		protected override void InitializeForm() {
            //
            // Load the form from the corresponding Glade file
            //
            ComponentHelper.LoadLocalGlade(this, "Feedback.FeedbackDialog.ui", "dlgFeedback");

			// Size the dialog to the available monitor: it's an error report with
			// an editable description area, so on small screens it would overflow
			// off-screen. Cap to the screen (and it's resizable).
			var geo = ScreenInfo.Geometry;
			// On a 1920x1080 screen this gives 1100x940. On an 800x480 screen it gives 800x400,
			// because the height never drops below 400.
			DialogControl.SetDefaultSize(Math.Min(geo.Width, 1100), Math.Max(400, geo.Height - 140));
            
            //
            // Initialize the form's strings
            //
            dlgFeedback.Title = Translator.GetString("Error Reporting");

            //
            // Set the button images and clicked events
            //
            btnSend.SetChildImage(FormHelper.LoadLocalImage("Feedback.Resources.Ok.png", 24, 24));
            btnClose.SetChildImage(FormHelper.LoadLocalImage("Feedback.Resources.Cancel.png", 24, 24));

            // Send and Close are the only handlers wired here. The dialog's response comes from
            // them, not from Glade response IDs.
            this.btnSend.Clicked += new global::System.EventHandler(this.btnSend_Clicked);
            btnSend.Hide();

            this.btnClose.Clicked += new global::System.EventHandler(this.btnClose_Clicked);

            var img = FormHelper.LoadLocalImage("Feedback.Resources.Warning.png", 24, 24);
            img.Show ();
            algIcon.Add(img);
            algIcon.Show ();

            base.InitializeForm();
            
            //
            // Load form strings
            //
            InitializeFormStrings();

            //
            // Subscribe to the dialog's Realized event
            //
            dlgFeedback.Realized += new EventHandler(dlgFeedback_Realized);

            vbxErrLog.Visible = true;
            vbxErrLog.Show();

            // Only the error-log text area scrolls, and it gets all remaining
            // vertical space in the window.
            if (txtErrorContent.Parent is ScrolledWindow logScroll) logScroll.Vexpand = true;
            // Runs after the strings and handlers are set, so every child widget is shown with its
            // final text.
            dlgFeedback.ShowAll();
        }

        /// <summary>
        /// Ends the dialog with a Cancel response. The dialog's owner sees this as the result of
        /// Run.
        /// </summary>
        private void btnClose_Clicked(object sender, EventArgs e)
        {
            DialogControl.Respond(ResponseType.Cancel);
        }

        protected override void InitializeFormStrings()
        {
            //
            // Set string resources
            //
            lblDescriptionGroup.SetText(Translator.GetString("Tell us what is the problem and when it happens?"));
            lblDescriptionGroup.Show();

            // {0} is the product name, which the standalone program can set from the command line.
            lblReport.SetText(string.Format(Translator.GetString("An anonymous error report was created that you can send to help us improve {0}."), DataHelper.ProductName));
            lblReportDetails.SetText(Translator.GetString("Report details"));
            lblEmail.SetText(Translator.GetString("Your email:"));
            lblPhone.SetText(Translator.GetString("Phone:"));
            lblName.SetText(Translator.GetString("Name:"));
            // {1} is the translated "Send", the same text given to the Send button below, so the
            // message names the real button.
            lblMessage.SetText(string.Format(Translator.GetString("{0} has encountered an error! Click \"{1}\" to report the error."), DataHelper.ProductName, Translator.GetString("Send")));

            //
            // Set apply/cancel button strings
            //
            btnSend.SetChildLabelText(Translator.GetString("Send"));
            // The Close button is labelled "OK" rather than "Close".
            btnClose.SetChildLabelText(Translator.GetString("OK"));
        }

        void dlgFeedback_Realized(object sender, EventArgs e)
        {
            // Focus can only be grabbed once the window exists, so this waits for Realized. Send
            // then gets focus first.
            btnSend.GrabFocus();
        }

        void btnSend_Clicked(object sender, EventArgs e)
        {
            // Stays empty only when the service returns an empty result; that empty value is what
            // counts as success below.
            string result = "";

            try
            {
                bug newfeedback = new bug();

                // Type and ProductId are fixed at 1, and the culture sent is the two-letter
                // language code, such as "en".
                newfeedback.Culture = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
                newfeedback.Type = 1;
                newfeedback.ProductId = 1;
                newfeedback.Name = txtName.Text;
                newfeedback.Phone = txtPhone.Text;
                newfeedback.Email = txtEmail.Text;
                newfeedback.ProductVersion = BusinessDomain.ApplicationVersionString;
                newfeedback.Description = txtDescription.Buffer.Text; 
                // The log text is sent as UTF-8 bytes in Base64, so markup in the log cannot break
                // the SOAP envelope.
                newfeedback.ErrorLog = Convert.ToBase64String(Encoding.UTF8.GetBytes(txtErrorContent.Buffer.Text));

				// The service URL comes from the application configuration and replaces the
				// service's default URL.
				Warehouse_Feedback_Service feed = new Warehouse_Feedback_Service { Url = BusinessDomain.AppConfiguration.FeedbackServiceUrl };
                result = feed.InsertBugDetails(newfeedback);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // Any exception, whether a network, HTTP or SOAP fault, becomes a non-empty result
                // so the failure branch runs.
                result = "error";
            }

            if (string.IsNullOrWhiteSpace(result))
            {
                // The log file is deleted only after a successful send. On failure it stays on
                // disk.
                System.IO.File.Delete(ErrorHandling.ErrLogFileName);

                Message.ShowDialog(Translator.GetString("Feedback"), null, string.Format(Translator.GetString("An anonymous error report was sent, thank you for help us to improve {0}."), DataHelper.ProductName), "Ok.png", MessageButtons.OK);
                // Closes the dialog with the same Cancel response the Close button gives.
                DialogControl.Respond(ResponseType.Cancel);
            }
            else
            {
                // On failure the dialog stays open with its contents intact, so the user can press
                // Send again.
                Message.ShowDialog(Translator.GetString("Feedback"), null, Translator.GetString("Error sending feedback, please check your internet connection"), "Cancel.png", MessageButtons.OK);
            }
        }

	}
}
