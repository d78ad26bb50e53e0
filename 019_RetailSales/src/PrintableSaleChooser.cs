/*
 * Offers a sale chooser that keeps only sales waiting for transport. When the retail profile
 * enables partial customer receipts, it also adds a button that prints a partial customer invoice
 * for the selected sale. The button handler loads the sale's details and passes the sale to the
 * device manager for finalizing, repeating the attempt as long as the hardware error handler asks
 * for a retry.
 */
using App.Text;

using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Component;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;


namespace Retail.Sales
{
	public class PrintableSaleChooser : SaleChooser
	{
		public PrintableSaleChooser() : base()
		{
			// The button is created only when this profile setting is on; otherwise the chooser
			// looks the same as its base.
			if(Workstation.RetailProfile.PrintPartialCustomerReceipts)
			{
				var buttonPartialPrint = new Warehouse.Presentation.Widgets.PictureButton();
				buttonPartialPrint.Show();
				buttonPartialPrint.SetImage(FormHelper.LoadImage(TextTable.GetString190(), 24, 24));
				buttonPartialPrint.SetText(Translator.GetString(TextTable.GetString191()));
				buttonPartialPrint.Clicked += (object sender, System.EventArgs e) =>
				{
					// A default response has Retry false, so the loop ends after one successful
					// attempt.
					HardwareErrorResponse response = default;
					if (this.SelectedItem != null)
					{
						do
						{
							// Retry is reset before each attempt, so an item availability warning
							// ends the loop instead of repeating the previous hardware response.
							response.Retry = false;
                            this.SelectedItem.LoadDetails();
							
							try
							{
								var finalizeOptions = new FinalizeOperationOptions
								{
									Sale = (Sale) this.SelectedItem,
									CustomerOrderSale = (Sale) this.SelectedItem,
									SkipPrintingNotes = true,
									CustomerOrderTitle = Translator.GetString(TextTable.GetString192()),
									Action = FinalizeAction.PartiallyPrintCustomerInvoice
								};
								BusinessDomain.DeviceManager.FinalizeOperation(finalizeOptions);
							}
							catch (HardwareErrorException ex)
							{
								response = BusinessDomain.DeviceManager.HandleHardwareError(ex);
							}
							catch (InsufficientItemAvailabilityException ex)
							{
								MessageError.ShowDialog(string.Format(Translator.GetString(TextTable.GetString157()), ex.ItemName), ErrorSeverity.Warning, ex);
							}
						} while (response.Retry);
					}

				};
				vbxAdditionalButtons.PackStart(buttonPartialPrint, true, true, 0);
			}
		}

		/// <summary>
		/// Replaces the base rule rather than extending it: only transport-waiting sales are kept,
		/// and the base location check is not applied.
		/// </summary>
		protected override bool IsSelectable(Sale sale)
		{
			if (sale.State != State.WaitingForTransport)
			{
				return false;
			}
			return (AccessRights.RecentAccessPrivilege(AccessRights.SeeOperationsFromAnotherUsers, false, false)
				? sale.UserId == BusinessDomain.LoggedUser.Id
				: true);
		}
	}
}
