using Gtk;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>
	/// A window with a message and a progress bar, shown while a long job runs on the thread of the user
	/// interface (the job calls <see cref="PresentationDomain.ProcessUIEvents"/>); closing it is the
	/// job's to notice (<see cref="Window.CloseRequest"/>).
	/// </summary>
	public class MessageProgress : DialogBase
	{
		private readonly string title;
		private readonly string message;
		private Dialog dlgMessageProgress;
		private ProgressBar prgProgress;

		public MessageProgress (string title, string icon, string message = null)
		{
			this.title = title;
			this.message = message;
			Initialize ();
		}

		public override Dialog DialogControl => dlgMessageProgress;

		protected override bool SaveDialogSettings => false;

		protected override void InitializeForm ()
		{
			dlgMessageProgress = new Dialog { Title = title ?? string.Empty, DefaultWidth = 420, Resizable = false };
			Box box = new Box (Orientation.Vertical, 8) { MarginTop = 12, MarginBottom = 12, MarginStart = 12, MarginEnd = 12 };
			if (!string.IsNullOrEmpty (message))
				box.Append (new Label (message) { Wrap = true, Xalign = 0 });
			prgProgress = new ProgressBar { ShowText = true };
			box.Append (prgProgress);
			dlgMessageProgress.ContentArea.Append (box);
			base.InitializeForm ();
		}

		/// <summary>The part done, 0 to 100.</summary>
		public double Progress
		{
			get => prgProgress.Fraction * 100;
			set => prgProgress.Fraction = System.Math.Clamp (value, 0, 100) / 100;
		}

		public string ProgressText
		{
			get => prgProgress.Text;
			set => prgProgress.Text = value;
		}

		public void Show ()
		{
			PushModalDialog (dlgMessageProgress);
			dlgMessageProgress.Show ();
		}

		public void Hide ()
		{
			PopModalDialog (dlgMessageProgress);
			dlgMessageProgress.Hide ();
		}

		public override void Dispose ()
		{
			PopModalDialog (dlgMessageProgress);
			base.Dispose ();
		}
	}
}
