/*
 * Supplies default behaviour for data exporters: every capability property reports that a file is
 * written, can be opened and can be emailed with a subject. Any entity type is accepted, no custom
 * settings widget is offered, and Export does nothing. Derived exporters override Export and the
 * descriptive properties, and call SendExportByEmail after writing their file. The email path runs
 * through DataHelper.FireAndForget, checks the recipient string, sends through EmailServer and
 * reports the outcome as a message event on BusinessDomain.
 */
using System;
using System.Data;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data;


namespace App.Export
{
	public class DataExchangerBase: IDataExporter, IDataExchanger
	{
		public virtual string ExchangeType
		{
            get { return Translator.GetString("Export"); }
		}

		/// <summary>
		/// A single "*" mask matches any file name; derived exporters narrow it, e.g.
		/// ExcelExchanger returns "*.xlsx".
		/// </summary>
		public virtual string[] FileMasks
		{
			get { return [ "*" ]; }
		}

		public virtual string DefaultFileExtension
		{
			get { return "Export"; }
		}

		public virtual bool IsAvailable
		{
			get
			{
				return true;
			}
		}

		public virtual bool UsesFile
		{
			get { return true; }
		}

		public virtual bool AllowFileOpen
		{
			get { return true; }
		}

		public virtual bool UsesEmail
		{
			get { return true; }
		}

		public virtual bool UsesEmailSubject
		{
			get { return true; }
		}

		/// <summary>
		/// Returning null means the exporter offers no extra settings widget.
		/// </summary>
		public virtual object GetCustomWidget(DataTable defaultSettings)
		{
			return null;
		}

		public virtual bool SupportsType(Type entityType)
		{
			return true;
		}

        /// <summary>
        /// The work is handed to DataHelper.FireAndForget, so the caller gets no result back. If
        /// the recipient string fails Validator.IsValidEmail, nothing is sent and no message is
        /// raised.
        /// </summary>
        public virtual void SendExportByEmail(string recipients, string subject, string body, string[] attachments)
        {
            DataHelper.FireAndForget(() =>
            {
                if (!Validator.IsValidEmail(recipients)) return;

                var result = EmailServer.SendEmail(recipients, subject, body, attachments);
                // Each listed EmailResult is turned into a translated message raised through
                // BusinessDomain.OnPriceRuleMessage; any other result value raises nothing.
                switch (result)
                {
                    case (EmailResult.Ok):
                        {
                            BusinessDomain.OnPriceRuleMessage(new PriceRuleMessageEventArgs(Translator.GetString("Report has been exported and sent."), ErrorSeverity.Exception));
                            break;
                        }
                    case (EmailResult.NoPassword):
                        {
                            BusinessDomain.OnPriceRuleMessage(new PriceRuleMessageEventArgs(Translator.GetString("Report has been exported, but password is not set in settings."), ErrorSeverity.Exception));
                            break;
                        }
                    case (EmailResult.NoUsername):
                        {
                            BusinessDomain.OnPriceRuleMessage(new PriceRuleMessageEventArgs(Translator.GetString("Report has been exported, but password is not set in settings."), ErrorSeverity.Exception));
                            break;
                        }
                    case (EmailResult.NoServer):
                        {
                            BusinessDomain.OnPriceRuleMessage(new PriceRuleMessageEventArgs(Translator.GetString("Report has been exported, but server is not set in settings."), ErrorSeverity.Exception));
                            break;
                        }
                }
            });
        }

        /// <summary>
        /// Empty by default, so an exporter that does not override it writes nothing.
        /// </summary>
        public virtual void Export(string exportFile, bool deleteExchangeSource, bool openInUI, string to, string subject, DataExchangeSet set)
		{
		}
	}
}
