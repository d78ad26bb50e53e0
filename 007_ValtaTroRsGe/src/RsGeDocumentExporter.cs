/*
 * Adds an entry to the document exchange list that writes no file. For a printed receipt, it reads
 * the document number and opens the RS.GE upload dialog for that sale or transfer. IsAvailable
 * hides the entry when there is no data provider or no credentials. The file, open and email flags
 * are all false, so no file name or mail settings are needed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ValtaTro.Addins;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.RsGe;
using Warehouse.Component;
using Warehouse.Component.Documenting;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace ValtaTro.RsGe
{
    /// <summary>
    /// Sends the document behind the printed form over to RS.GE. It has no
    /// file output of its own; the result is kept in the RS.GE waybills
    /// journal.
    /// </summary>
    [Extension("/Warehouse/Component/DocumentExchange")]
    public class RsGeDocumentExporter : IDocumentExporter
    {
        public string ExchangeType => Translator.GetString("Export to RS.GE");

        /// <summary>
        /// A single empty mask matches the empty default extension, since nothing is written to
        /// disk.
        /// </summary>
        public string[] FileMasks => new[] { string.Empty };

        public string DefaultFileExtension => string.Empty;

        public bool IsAvailable
        {
            get
            {
                try
                {
                    // Any exception while reading the configuration makes the exporter unavailable
                    // instead of propagating.
                    return BusinessDomain.DataAccessProvider != null && RsGeConfig.Current.HasCredentials();
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public bool UsesFile => false;

        public bool AllowFileOpen => false;

        public bool UsesEmail => false;

        public bool UsesEmailSubject => false;

        public object GetCustomWidget(DataTable data)
        {
            return null;
        }

        public bool SupportsType(Type type)
        {
            return type != null && (typeof(SaleReceipt).IsAssignableFrom(type) || typeof(TransferReceipt).IsAssignableFrom(type));
        }

        public void Export(string file, bool toFile, bool openFile, string email, string emailSubject, string title, IList<Form> document, bool portrait, bool recalculateForm, PrintSettings printSettings, MarginsI margins)
        {
            // Only the first form's source object is inspected. A null or empty list gives null,
            // and the export returns without doing anything.
            object source = document != null && document.Count > 0 ? ((FormObject)document[0]).SourceObject : null;

            // Only the document behind the printed form is sent; internal
            // printouts of other objects are ignored.
            if (!(source is Receipt receipt) || !long.TryParse(receipt.DocumentNumber, out long acct) || acct <= 0)
                return;

            // At this point the document number has parsed as a positive long, for example "1024"
            // gives acct 1024. Only TransferReceipt maps to Transfer, so every other receipt is
            // sent as a sale.
            OperationType operationType = source is TransferReceipt ? OperationType.Transfer : OperationType.Sale;

            // The confirmation appears only when the upload dialog reports success; otherwise the
            // export ends silently.
            if (RsGeUploadDialog.ShowFor(operationType, acct))
                Message.ShowDialog(RsGeActions.Title, null,
                    Translator.GetString("The waybill is being sent to RS.GE; its number appears in Edit > Documents > RS.GE waybills."),
                    "Info.png", MessageButtons.OK);
        }
    }
}
