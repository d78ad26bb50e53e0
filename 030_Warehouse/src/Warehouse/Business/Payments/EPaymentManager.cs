using System.Collections.Generic;
using System.Threading.Tasks;
using Gtk;
using Warehouse.Business;

namespace Warehouse.Presentation
{
	/// <summary>
	/// An electronic payment (a payment link, a wallet's QR code) bound to one payment type. The add-ins
	/// register them at <see cref="AddinPath"/>; <see cref="PresentationDomain.ePaymentsManagers"/> holds
	/// them. The payment dialogs pass the dictionary keys "sale", "order" (a restaurant order or null)
	/// and, to verify, "id" (the lot the link left on the lines).
	/// </summary>
	public abstract class EPaymentManager
	{
		public const string AddinPath = "/Warehouse/Payments/ePayment";

		/// <summary>The gateway's base address: a URL, or the name of the setting holding it (see <see cref="CloudHttp"/>).</summary>
		protected string apiURL;

		public abstract string GetName ();

		public abstract long GetPaymentTypeUsed ();

		public abstract bool IsEnable ();

		/// <summary>"Yes" or "No": the settings page's column.</summary>
		public string EnableText => Translator.GetString (IsEnable () ? "Yes" : "No");

		/// <summary>Makes the link of the sale, leaves it in DeviceManager.QrUrl and its lot on the lines.</summary>
		public abstract Task<bool> GeneratePaymentLink (Dictionary<string, object> dic);

		/// <summary>Whether the link of the lot ("id") is paid.</summary>
		public abstract Task<bool> VerifyPayment (Dictionary<string, object> dic);

		public abstract ResponseType ShowSettingsDialog ();

		public abstract void CommitChanges ();

		/// <summary>Whether the sales screens offer a menu entry of the manager.</summary>
		public virtual bool HasOptionMenu () => false;

		public virtual string OptionMenuName () => GetName ();

		public virtual void ShowOptionMenuClick ()
		{
		}

		/// <summary>
		/// Whether the restaurant screen offers printing the payment link of an order (its lot on the order's
		/// lines, which the validators read when the order is paid): every enabled manager unless it says not.
		/// </summary>
		public virtual bool ShowButtonPrint () => true;
	}
}
