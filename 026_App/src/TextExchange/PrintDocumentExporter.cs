/*
 * Exports a list of forms as print documents into a file through the GTK print operation's export
 * action, then can open the file and email it. After a license check, each form gets its own
 * GtkFormPrintDocument configured from the shared print settings, the optional margins and the
 * target filename. Opening and emailing happen once, after every form has been run.
 */
namespace TextExchange
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data;
	using App.Export;
	using App.Text;
	using Warehouse.Business;
	using Warehouse.Business.Entities;
	using Warehouse.Business.Licensing;
	using Warehouse.Component;
	using Warehouse.Component.Documenting;
	using Warehouse.Component.Printing;
	using Warehouse.Presentation;
	using Warehouse.Presentation.Dialogs;
	using Warehouse.Data;
	using Gdk;
	using Gtk;
	using RadioAction = Gtk.RadioAction;
	using Action = System.Action;
	using AboutDialog = Warehouse.Presentation.Dialogs.AboutDialog;
	using Application = Gtk.Application;
	
	[ValtaTro.Addins.Extension("/Warehouse/Component/DocumentExchange")]
	public class PrintDocumentExporter : DataExchangerBase, IDocumentExporter, IDataExchanger
	{
		public override string DefaultFileExtension
		{
			get
			{
				return StringTable.GetString586();
			}
		}
		
		public override string ExchangeType
		{
			get
			{
				return Translator.GetString(StringTable.GetString587());
			}
		}

		public override string[] FileMasks => [StringTable.GetString588()];

		public void Export(
			string filename,
			bool toFile,
			bool openFile,
			string destination,
			string subject,
			string message,
			IList<Form> forms,
			bool userEdit,
			bool noInteraction,
			PrintSettings settings,
			MarginsI margins
		)
		{
			// An unlicensed community install gets a notice naming the product, and nothing is
			// exported, opened or sent.
			var license = new BackOfficeLicenseConsumer();
			if (license.Status == LicenseConsumerStatus.UnlicensedCommunity)
			{
				MessageError.ShowDialog(
					string.Format(Translator.GetString(StringTable.GetString589()), DataHelper.ProductName),
					ErrorSeverity.Notice,
					null,
					MessageButtons.OK
				);
				return;
			}
			foreach (var form in forms)
			{	
				GtkFormPrintDocument doc = new GtkFormPrintDocument(form);
				string printer = null;
				// Default settings are created once when none are given; every form then applies
				// the same settings.
				if (settings == null) {					
					settings = new PrintSettings();
					settings.ToFile(filename);
				}

				// Each document receives its own result of Copy, while the page setup below reads
				// the shared settings directly.
				doc.PrintSettings = settings.Copy();

				if (!string.IsNullOrWhiteSpace(settings.Printer)) {
					printer = settings.Printer;
				}
				doc.DefaultPageSetup.Orientation = settings.Orientation;
				// The paper size is applied only when it is custom; otherwise the document keeps
				// its default paper size.
				if (settings.PaperSize != null && settings.PaperSize.IsCustom)
				{
					doc.DefaultPageSetup.PaperSize = settings.PaperSize;
				}

				// Without margins the document keeps its default margins.
				if (margins != null)
				{
					doc.SetDefaultMargins(
						margins.Top,
						margins.Bottom,
						margins.Left,
						margins.Right,
						margins.UnitType
					);
				}

				doc.ExportFilename = filename;
				// printer is null unless the settings carried a non-blank printer name.
				doc.SetPrinterSettings(printer);
				doc.Run(PrintOperationAction.Export, ComponentHelper.TopWindow);
			}

			if (openFile)
			{
				ComponentHelper.OpenUrlInBrowser(filename);
			}

			// Email is sent only for a non-blank destination, with the exported file as the single
			// attachment.
			if(!string.IsNullOrWhiteSpace(destination))
				SendExportByEmail(destination, subject, subject, new string[] { filename });
		}
	}
}
