using System.Collections.Generic;
using Gtk;
using Warehouse.Business.Labels;

namespace LabelPrinting
{
    /// <summary>
    /// Prints or exports a <see cref="LabelDefinition"/> over a set of records
    /// through GTK's print machinery.
    /// </summary>
    public static class LabelPrinter
    {
        /// <summary>
        /// Runs a print operation and returns the layout warnings, so the host
        /// can surface them.
        /// </summary>
        public static System.Collections.Generic.IReadOnlyList<LabelPrintWarning> Print(
            LabelDefinition definition,
            LabelSheetOptions options,
            System.Collections.Generic.IReadOnlyList<System.Collections.Generic.IDictionary<string, string>> source,
            Gtk.PrintOperationAction action = Gtk.PrintOperationAction.PrintDialog,
            IImageLoader imageLoader = null)
        {
            // A LabelImageLoader is created only when the caller supplies no loader.
            using (var op = new LabelPrintOperation(definition, options, source,
                imageLoader ?? new LabelImageLoader()))
            {
                // Whether this shows a dialog, prints straight away or previews depends on action.
                // The warnings are returned in every case.
                op.RunOperation(action);
                // Warnings are read before the operation is disposed at the end of the using
                // block.
                return op.Warnings;
            }
        }

        /// <summary>
        /// Exports the same paginated output the print path uses to a file.
        /// </summary>
        public static System.Collections.Generic.IReadOnlyList<LabelPrintWarning> PrintToFile(
            LabelDefinition definition,
            LabelSheetOptions options,
            System.Collections.Generic.IReadOnlyList<System.Collections.Generic.IDictionary<string, string>> source,
            string filename,
            IImageLoader imageLoader = null)
        {
            using (var op = new LabelPrintOperation(definition, options, source,
                imageLoader ?? new LabelImageLoader()))
            {
                // Must be set before RunOperation, because the Export action writes to this file
                // without showing a dialog.
                op.ExportFilename = filename;
                op.RunOperation(Gtk.PrintOperationAction.Export);
                return op.Warnings;
            }
        }
    }
}
