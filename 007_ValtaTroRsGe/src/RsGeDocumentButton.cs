using System;
using Warehouse.Business;
using Warehouse.Business.Operations;
using Warehouse.Business.RsGe;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.Widgets;

namespace ValtaTro.RsGe
{
    /// <summary>
    /// Adds the "RS.GE" button to the buttons area of the sale and transfer
    /// selection dialogs. The button looks the selection up at press time.
    /// </summary>
    public static class RsGeDocumentButton
    {
        public static void OnChooseOperationOpened(object sender, System.EventArgs e)
        {
            try
            {
                // Errors are logged and swallowed so a failure here never stops the host dialog
                // from opening.
                if (sender is ChooseSale saleDialog)
                    AddButton(saleDialog, () => saleDialog.SelectedItem is Sale sale
                        ? (OperationType.Sale, sale.Id, sale.LocationId, sale.PartnerId)
                        : (OperationType.Sale, 0L, 0L, 0L));

                else if (sender is ChooseTransfer transferDialog)
                    AddButton(transferDialog, () => transferDialog.SelectedItem is Transfer transfer
                        ? (OperationType.Transfer, transfer.Id, transfer.SourceLocationId, 0L)
                        : (OperationType.Transfer, 0L, 0L, 0L));
            }
            catch (Exception ex)
            {
                ErrorHandling.LogException(ex, ErrorSeverity.Warning);
            }
        }

        private static void AddButton(Choose dialog, Func<(OperationType type, long acct, long locationId, long partnerId)> selected)
        {
            PictureButton button = new PictureButton { Name = "btnRsGe" };
            button.SetImage(FormHelper.LoadImage("Export.png", 24, 24));
            button.SetText("RS.GE");
            button.TooltipText = Translator.GetString("The RS.GE waybill of the selected document");
            button.Clicked += delegate (object o, EventArgs args)
            {
                (OperationType type, long acct, long locationId, long partnerId) row = selected();
                if (row.acct <= 0)
                    return;

                ShowDocument(row.type, row.acct, row.locationId, row.partnerId);
            };

            dialog.AdditionalButtons.PackStart(button, false, true, 0);
            button.Show();
        }

        /// <summary>
        /// Chooses the available RS.GE actions for a just opened document.
        /// </summary>
        public static void ShowDocument(OperationType type, long acct, long locationId, long partnerId)
        {
            RsGeWaybill row = RsGeWaybill.Get(type, acct);

            string text = WaybillBuilder.DocumentName(type, acct);
            text += "\n" + Translator.GetString("Status:") + " " + RsGeActions.StateText(row);
            if (!string.IsNullOrEmpty(row?.WaybillNumber))
                text += "\n" + Translator.GetString("Waybill No.:") + " " + row.WaybillNumber;
            if (!string.IsNullOrEmpty(row?.LastError))
                text += "\n\n" + row.LastError;

            // Sending is offered when there is no row, after a failed send, or when a Send row is
            // saved, cancelled or of unknown state.
            bool canSend = row == null ||
                (row.Failed && row.Action != RsGeAction.Cancel) ||
                row.Action == RsGeAction.Send && (row.State == RsGeState.Unknown || row.State == RsGeState.Cancelled || row.State == RsGeState.Saved);
            // Cancel needs a waybill that exists on the service and no cancel already pending,
            // unless that cancel failed: then it is offered again.
            bool canCancel = row != null && (row.Action != RsGeAction.Cancel || row.Failed) && (row.State == RsGeState.Saved || row.State == RsGeState.Active || row.State == RsGeState.Closed);
            // A cancelled waybill has no PDF to open.
            bool canShowPdf = row != null && row.WaybillId > 0 && row.State != RsGeState.Cancelled;

            using (RsGeChoiceDialog dialog = new RsGeChoiceDialog(RsGeActions.Title, text))
            {
                if (canSend)
                {
                    // A failed row shows "Retry"; it takes the same send path.
                    dialog.AddChoice(row?.Failed == true ? Translator.GetString("Retry") : Translator.GetString("Send"),
                        delegate { return RsGeActions.Send(type, acct, locationId, partnerId, null); });
                }
                if (canCancel)
                    dialog.AddChoice(Translator.GetString("Cancel waybill"), delegate { return RsGeActions.Cancel(row, null); });
                if (canShowPdf)
                    dialog.AddChoice("PDF", delegate { RsGeActions.ShowPdf(row); });

                dialog.Run();
            }
        }
    }
}
