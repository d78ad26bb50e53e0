using System;
using Gtk;
using Warehouse.Business;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>
	/// A window showing how far a task has got (0 to 100) and what it does now. Set from the GUI
	/// thread, the new value is drawn at once, so a task running there still shows its progress.
	/// </summary>
	public class MessageProgress : Message
	{
		private ProgressBar progressBar;
		private Label lblProgress;

		public MessageProgress (string title, string dialogIcon, string message = null)
			: base (title, dialogIcon, message ?? string.Empty, null)
		{
			Buttons = MessageButtons.None;
		}

		protected override void InitializeForm ()
		{
			base.InitializeForm ();
			progressBar = new ProgressBar { Hexpand = true };
			lblProgress = new Label { Xalign = 0 };
			vboContents.Append (progressBar);
			vboContents.Append (lblProgress);
		}

		public double Progress
		{
			get => progressBar.Fraction * 100;
			set
			{
				progressBar.Fraction = Math.Max (0, Math.Min (100, value)) / 100;
				Refresh ();
			}
		}

		public string ProgressText
		{
			get => lblProgress.Text;
			set
			{
				lblProgress.SetText (value ?? string.Empty);
				Refresh ();
			}
		}

		public void Show ()
		{
			PushModalDialog (dlgMessage);
			dlgMessage.Present ();
			Refresh ();
		}

		public void Hide ()
		{
			PopModalDialog (dlgMessage);
			dlgMessage.Hide ();
		}

		private void Refresh ()
		{
			if (dlgMessage.Visible)
				GLib.MainContext.IterateAll ();
		}

		public override void Dispose ()
		{
			Hide ();
			base.Dispose ();
		}
	}
}
