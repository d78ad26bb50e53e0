using System;
using System.Collections.Generic;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Operations;

namespace Warehouse.Presentation.Dialogs
{
	public partial class Message
	{
		private readonly Dictionary<MessageButtons, string> buttonTexts = new Dictionary<MessageButtons, string> ();
		private readonly Dictionary<MessageButtons, Image> buttonImages = new Dictionary<MessageButtons, Image> ();

		/// <summary>The button says this instead of its own word (set before the buttons are).</summary>
		public void SetButtonText (MessageButtons button, string text)
		{
			buttonTexts [button] = text;
			Buttons = Buttons;
		}

		/// <summary>The button shows the image beside its word.</summary>
		public void SetButtonImage (MessageButtons button, Image image)
		{
			buttonImages [button] = image;
			Buttons = Buttons;
		}

		private string ButtonText (MessageButtons button, string text)
		{
			return buttonTexts != null && buttonTexts.TryGetValue (button, out string own) ? own : text;
		}

		private void SetButtonImage (MessageButtons button, Button btn)
		{
			if (buttonImages == null || !buttonImages.TryGetValue (button, out Image image) || image == null)
				return;
			image.Unparent ();
			Box box = new Box (Orientation.Horizontal, 6);
			box.Append (image);
			box.Append (new Label (btn.Label));
			btn.Child = box;
		}
	}

	/// <summary>A question answered Yes or No, with a box to remember the answer.</summary>
	public class MessageYesNoRemember : Message
	{
		private CheckButton chkRemember;

		public MessageYesNoRemember (string title, string dialogIcon, string message, string messageIcon)
			: base (title, dialogIcon, message, messageIcon)
		{
			Buttons = MessageButtons.YesNo;
		}

		/// <summary>The answer is to be kept for the next time.</summary>
		public bool RememberChoice => chkRemember?.Active ?? false;

		protected override void InitializeForm ()
		{
			base.InitializeForm ();
			chkRemember = new CheckButton { Label = Translator.GetString ("Remember my choice"), Name = "chkRemember" };
			vboContents.Append (chkRemember);
		}
	}

	public partial class EditNewPayment
	{
		/// <summary>Whether the user may choose if the change is given back.</summary>
		public bool ChangeIsReturnedSensitive { get; set; } = true;

		/// <summary>What was paid over the total is left as a tip.</summary>
		public bool ChangeIsTip => !ChangeIsReturned && ChangeValue > 0;

		/// <summary>The settings of the payments taken (the e-payments among them are processed on finishing).</summary>
		public PaymentSettings GetSettings ()
		{
			return new PaymentSettings ();
		}
	}
}

namespace Warehouse.Presentation
{
	/// <summary>
	/// What finishing a document does with its external (e-payment) payments: they are taken and checked by the
	/// payment validators when the payment is accepted (<see cref="Dialogs.EditNewPayment.Accept"/>), so there is
	/// nothing left to send before the document is saved or to tell after.
	/// </summary>
	public class PaymentSettings
	{
		public void ProcessExternalPayments (Operation operation)
		{
		}

		public void OnAfterOperationSaved (Operation operation)
		{
		}
	}

	public static partial class PresentationDomain
	{
		/// <summary>The user leaves: the login asks for the next one (the program closes when none logs in).</summary>
		public static void ChangeUser ()
		{
			if (MainForm == null)
				return;
			if (MainForm.Login ())
				MainForm.RefreshUser ();
			else
				Quit (true);
		}
	}

	public partial class FrmMain
	{
		/// <summary>Shows the user logged in now, with the menus the user may use, and the start page, as at the start.</summary>
		public void RefreshUser ()
		{
			lblUser.SetText (BusinessDomain.LoggedUser.Name);
			RefreshRestrictions ();
			InitializeStartupPage ();
		}
	}
}
