using System;
using System.Globalization;
using Gtk;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>A small window over the current one telling that a long job runs, and how far it is (0 to 100).</summary>
	public class MessageProgress : IDisposable
	{
		private readonly Window window;
		private readonly Label lblProgress = new Label (string.Empty);
		private double progress;

		public MessageProgress (string title, string icon)
		{
			window = new Window { Title = title ?? string.Empty, Modal = true, Resizable = false, TransientFor = DialogBase.TopWindow };
			Box box = new Box (Orientation.Vertical, 8) { MarginTop = 16, MarginBottom = 16, MarginStart = 24, MarginEnd = 24 };
			box.Append (new Label (title ?? string.Empty));
			box.Append (lblProgress);
			window.Child = box;
		}

		public double Progress
		{
			get => progress;
			set {
				progress = Math.Clamp (value, 0, 100);
				lblProgress.SetText (progress.ToString ("0", CultureInfo.CurrentCulture) + " %");
			}
		}

		public void Show ()
		{
			window.Present ();
		}

		public void Dispose ()
		{
			window.Destroy ();
		}
	}
}
