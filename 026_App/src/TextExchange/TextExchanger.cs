/*
 * Exports a DataExchangeSet as a delimited UTF-8 text file, then optionally opens it and emails it
 * through the base class. Every header and data field is wrapped in double quotes and followed by
 * the string from GetSeparator, so subclasses change the delimiter by overriding that single
 * method. An existing file at the target path is overwritten on each export.
 */
using System;
using System.IO;
using System.Data;
using System.Text;

using App.Export;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Component;
using Warehouse.Business.Licensing;

namespace TextExchange
{
    [ValtaTro.Addins.Extension("/Warehouse/Business/Exchange")]
    /// <summary>
    /// Separated values format exporter
    /// </summary>
    public class TextExchanger : DataExchangerBase
    {
        public override string ExchangeType
        {
            get { return Translator.GetString("Comma Separated Values File (*.csv)"); }
        }

        public override string[] FileMasks
        {
            get { return [ "*.csv" ]; }
        }

        public override string DefaultFileExtension
        {
            get { return "csv"; }
        }

        public override bool IsAvailable
        {
            get
            {
                return true;
            }
        }

        public override bool UsesFile
        {
            get { return true; }
        }

        public override bool AllowFileOpen
        {
            get { return true; }
        }

        public override bool UsesEmail
        {
            get { return true; }
        }

        public override bool UsesEmailSubject
        {
            get { return true; }
        }

        public override object GetCustomWidget(DataTable defaultSettings)
        {
            return null;
        }

        public override bool SupportsType(Type entityType)
        {
            return true;
        }

        /// <summary>
        /// The default separator is a semicolon; the variant classes in ExchangeVariants override
        /// it.
        /// </summary>
        public virtual string GetSeparator()
        {
            return ";";
        }

        public override void Export(string exportFile, bool deleteExchangeSource, bool openInUI, string to, string subject, DataExchangeSet set)
        {
            // An expired license stops the export before the file is created.
            BackOfficeLicenseConsumer license = new BackOfficeLicenseConsumer();
            if (license.Status == LicenseConsumerStatus.Expired)
            {
                MessageError.ShowDialog(Translator.GetString("Software license expired. Action not allowed."), ErrorSeverity.Error, null, MessageButtons.OK);
                return;
            }

            int columns = set.Contents.Columns.Count;
            // Passing false for append overwrites any existing file, and AutoFlush writes each
            // line out as soon as it is written.
            StreamWriter sw = new StreamWriter(exportFile, false, Encoding.UTF8);
            sw.AutoFlush = true;

            // header
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < columns; i++)
            {
                String columnCaption = set.Contents.Columns[i].Caption;
                // Only Caption is written, and each field is followed by the separator. For
                // example, captions A and B with the default separator give "A";"B"; on the header
                // line.
                sb.AppendFormat("\"{0}\"{1}", columnCaption, GetSeparator());
            }
            sw.WriteLine(sb);

            // data, full detail transfer
            foreach (DataRow rz in set.Contents.Rows)
            {
                sb = new StringBuilder();
                for (int i = 0; i < columns; i++)
                {
                    // Values go through AppendFormat, so null and DBNull produce empty quotes and
                    // other values appear in their default string form.
                    sb.AppendFormat("\"{0}\"{1}", rz[i], GetSeparator());
                }
                sw.WriteLine(sb);
            }

            // finish
            sw.Close();

            // display
            if (openInUI)
            {
                ComponentHelper.OpenUrlInBrowser(exportFile);
            }

            // Email is sent only when recipients are given, and the subject doubles as the message
            // body.
            if (!string.IsNullOrWhiteSpace(to))
            {
                SendExportByEmail(to, subject, subject, [ exportFile ]);
            }
        }
    }
}
