using System;
using ValtaTro.Addins;
using Gdk;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Operations;
using Warehouse.Business.RsGe;
using Warehouse.Data;
using Warehouse.Presentation;

namespace ValtaTro.RsGe
{
	// A checkbox in the sale form's payment area; the waybill form opens after the sale saves.
	[Extension("/Warehouse/Presentation/PaymentWidget")]
	public class RsGePaymentWidget : IPaymentWidget
	{
		// The checkbox last shown and the operation it was shown for; RsGeLauncher.AskForUpload takes
		// its value once a matching operation (same partner, location and amount) has been committed.
		static Operation pendingOperation;
		/// <summary>
		/// Only the latest checkbox is kept; opening another sale form replaces it.
		/// </summary>
		static CheckButton pendingCheck;

		Operation operation;

		public bool Enable
		{
			get { return true; }
		}

		public void Initialize(Operation op)
		{
			operation = op;
		}

		public Widget MainWidget
		{
			get {
				try {
					// Only for sales, and only when the connection is set up - a switch that could
					// never do anything would be misleading.
					if (operation == null || operation.OperationType != OperationType.Sale ||
						!RsGeConfig.Current.HasCredentials())
						return null;

					var box = new Box(Orientation.Horizontal, 6);
					box.Append(FormHelper.LoadImage("Export.png", 20, 20));
					var check = new CheckButton {
						Label = Translator.GetString("Send to RS.GE"),
						Name = "chkRsGeSend",
						Active = RsGeConfig.Current.AutoSales && WaybillBuilder.GetBuyerTin(operation.PartnerId).Length > 0,
						TooltipText = Translator.GetString("After saving the sale, the RS.GE waybill form opens")
					};
					box.Append(check);

					pendingOperation = operation;
					pendingCheck = check;
					return box;
				} catch (Exception ex) {
					ErrorHandling.LogException(ex);
					return null;
				}
			}
		}

		// Returns and clears the chosen value when the committed operation matches the one the
		// checkbox was shown for.
		public static bool TakeChoice(Operation operation)
		{
			if (operation == null || pendingOperation == null)
				return false;

			// The committed operation may be a different object, so partner, location and total
			// within half a tetri also count as a match.
			bool same = ReferenceEquals(operation, pendingOperation)
				|| (operation.PartnerId == pendingOperation.PartnerId
					&& operation.LocationId == pendingOperation.LocationId
					&& Math.Abs(operation.TotalPlusVAT - pendingOperation.TotalPlusVAT) < 0.005);
			if (!same)
				return false;

			bool active = pendingCheck?.Active == true;
			// Cleared once taken, so one tick leads to at most one upload prompt.
			pendingOperation = null;
			pendingCheck = null;
			return active;
		}

		public EventHandler<OperationSavedEventArgs> GetAfterOperationSavedHandler()
		{
			// RsGeLauncher prompts for the upload itself from Operation.Committed.
			return (sender, args) => {
			};
		}
	}
}
