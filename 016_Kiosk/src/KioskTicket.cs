using Gtk;

namespace Kiosk
{
	/// <summary>The kiosk's notice that an order is being prepared, shown over the main window until dismissed.</summary>
	public static class KioskTicket
	{
		/// <summary>The notice on show; null when none is.</summary>
		public static Widget PreparingToast { get; set; }

		/// <summary>Takes the notice away, when one is on show.</summary>
		public static void DismissPreparingToast ()
		{
			if (PreparingToast == null)
				return;
			PreparingToast.Hide ();
			PreparingToast = null;
		}
	}
}
