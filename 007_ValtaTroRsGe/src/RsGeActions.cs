/*
 * Turns waybill rows into status text and runs the user actions on an RS.GE waybill: sending,
 * cancelling and opening the PDF. Each action first calls CheckConfigured, which warns the user
 * and stops when no credentials are set. Send and Cancel queue a request through RsGeService, then
 * have RsGeLauncher run it at once with the caller's refresh delegate. ShowPdf downloads on a
 * background task and reports errors back on the UI thread.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Warehouse.Business;
using Warehouse.Business.RsGe;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace ValtaTro.RsGe
{
    /// <summary>
    /// Actions shared by the buttons on the transaction windows and the RS.GE
    /// waybills journal: sending a document, cancelling its waybill and
    /// opening the printable waybill.
    /// </summary>
    public static class RsGeActions
    {
        public static string Title
        {
            get { return Translator.GetString("RS.GE waybills"); }
        }

        /// <summary>
        /// Human readable state of a waybill row.
        /// </summary>
        public static string StateText(RsGeWaybill row)
        {
            if (row == null)
                return Translator.GetString("No waybill");

            // The checks run in priority order. A failed row reads Error whatever its action or
            // state, and a pending cancel wins over the purchase and state texts below.
            if (row.Failed)
                return Translator.GetString("Error");

            if (row.Action == RsGeAction.Cancel)
                return Translator.GetString("Cancelling");

            // Purchase rows show only two texts: any state other than Closed, including Saved or
            // Cancelled, reads To confirm.
            if (row.OperationType == OperationType.Purchase)
                return row.State != RsGeState.Closed ? Translator.GetString("To confirm") : Translator.GetString("Confirmed");

            // A row whose action is neither Send nor Cancel reads Pending regardless of its state,
            // as does an unknown state below.
            if (row.Action != RsGeAction.Send)
                return Translator.GetString("Pending");

            switch (row.State)
            {
                case RsGeState.Saved:
                    return Translator.GetString("Saved");
                case RsGeState.Active:
                    return Translator.GetString("Active");
                case RsGeState.Closed:
                    return Translator.GetString("Closed");
                case RsGeState.Cancelled:
                    return Translator.GetString("Cancelled");
                default:
                    return Translator.GetString("Pending");
            }
        }

        /// <summary>
        /// Checks that the service credentials are configured, asking the
        /// user to configure them otherwise.
        /// </summary>
        public static bool CheckConfigured()
        {
            if (RsGeConfig.Current.HasCredentials())
                return true;

            Message.ShowDialog(Title, null,
                Translator.GetString("Enter the RS.GE service user and password first, in the RS.GE tab of the settings."),
                "Warning.png", MessageButtons.OK);
            return false;
        }

        /// <summary>
        /// Sends the operation to RS.GE - a saved waybill is activated, any
        /// other is created from the operation. The result appears in the
        /// waybills journal.
        /// </summary>
        public static bool Send(OperationType operationType, long acct, long locationId, long partnerId, Action refresh)
        {
            if (!CheckConfigured())
                return false;

            RsGeWaybill waybill = RsGeWaybill.Get(operationType, acct);
            // This is the retry path: a failed row, or a Send row held as Saved, is queued again
            // directly without reopening the upload dialog. The && binds tighter than ||, so the
            // Saved branch needs both Saved and Send.
            if (waybill != null && (waybill.Failed || waybill.State == RsGeState.Saved && waybill.Action == RsGeAction.Send))
            {
                RsGeWaybillDetails details = RsGeWaybillDetails.Load(operationType, acct);
                // Saved details get Activate set before the request is queued. Missing details, or
                // details already set to activate, are left untouched.
                if (details != null && !details.Activate)
                {
                    details.Activate = true;
                    details.Save(operationType, acct);
                }

                RsGeService.RequestSend(operationType, acct, locationId);
                RsGeLauncher.RunNow(refresh);
                return true;
            }

            // Every other case goes through the upload dialog. When it returns false, nothing is
            // refreshed.
            if (!RsGeUploadDialog.ShowFor(operationType, acct))
                return false;

            if (refresh != null)
                refresh();
            return true;
        }

        /// <summary>
        /// Cancels the waybill of the row; the document itself is not changed.
        /// </summary>
        public static bool Cancel(RsGeWaybill row, Action refresh)
        {
            // A null row is rejected before the configuration check, so no warning is shown for
            // it.
            if (row == null || !CheckConfigured())
                return false;

            Gtk.ResponseType response = Message.ShowDialog(Title, null,
                string.Format(Translator.GetString("Cancel the RS.GE waybill of {0}? The document itself is not changed."),
                    WaybillBuilder.DocumentName(row.OperationType, row.Acct)),
                "Question.png", MessageButtons.YesNo);
            if (response != Gtk.ResponseType.Yes)
                return false;

            // The cancel is queued only after an explicit Yes; any other response returns false.
            RsGeService.RequestCancel(row);
            RsGeLauncher.RunNow(refresh);
            return true;
        }

        /// <summary>
        /// Downloads the printable waybill and opens it with the system.
        /// </summary>
        public static void ShowPdf(RsGeWaybill row)
        {
            if (row == null || row.WaybillId <= 0 || !CheckConfigured())
                return;

            // The client, id and file name are captured before the task starts, so the background
            // code never reads the row. For example, an empty number and id 42 give RSGE-42.pdf in
            // the temp folder, and a later download overwrites it.
            RsGeClient client = RsGeConfig.Current.CreateClient();
            long waybillId = row.WaybillId;
            string fileName = "RSGE-" + (string.IsNullOrEmpty(row.WaybillNumber) ? waybillId.ToString() : row.WaybillNumber) + ".pdf";

            Task.Run(async () =>
            {
                try
                {
                    byte[] content = await client.GetPdfAsync(waybillId, CancellationToken.None);
                    // An empty body becomes an RsGeException, so it reaches the dialog without
                    // being logged.
                    if (content.Length == 0)
                        throw new RsGeException(0, Translator.GetString("RS.GE returned an empty document."));

                    string path = Path.Combine(Path.GetTempPath(), fileName);
                    File.WriteAllBytes(path, content);
                    OpenFile(path);
                }
                catch (Exception ex)
                {
                    // Service errors go straight to the user; other exceptions are logged first.
                    // The dialog goes through PresentationDomain.Invoke because this code runs on
                    // a pool thread.
                    if (!(ex is RsGeException))
                        ErrorHandling.LogException(ex, ErrorSeverity.Warning);
                    PresentationDomain.Invoke(delegate { Message.ShowDialog(Title, null, ex.Message, "Warning.png", MessageButtons.OK); }, false, false);
                }
            });
        }

        /// <summary>
        /// Uses ArgumentList, so a path with spaces is passed as one argument without quoting.
        /// </summary>
        private static void OpenFile(string file)
        {
            ProcessStartInfo startInfo;
            switch (PlatformHelper.Platform)
            {
                case PlatformTypes.Windows:
                    startInfo = new ProcessStartInfo(file) { UseShellExecute = true };
                    break;
                case PlatformTypes.MacOs:
                    startInfo = new ProcessStartInfo("open");
                    startInfo.ArgumentList.Add(file);
                    break;
                default:
                    startInfo = new ProcessStartInfo("xdg-open");
                    startInfo.ArgumentList.Add(file);
                    break;
            }

            Process.Start(startInfo);
        }
    }
}
