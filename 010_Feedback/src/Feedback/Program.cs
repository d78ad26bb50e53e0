/*
 * Runs the feedback dialog as a standalone program. It reads product, company and error-log
 * settings from positional command-line pairs, then sets up presentation, configuration,
 * translation and resource lookup before showing the dialog.
 */
using System;
using Warehouse.Business.MOTranslator;
using Warehouse.Presentation;
using Warehouse.Business;
using Warehouse.Data;
using Debug = System.Diagnostics.Debug;

namespace Feedback
{
	public static class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
            // Each flag is checked only at a fixed position, with its value right after it. "-p A
            // -pf B" sets name A and full name B, but "-pf B" alone keeps the defaults because
            // args[0] is not "-p".
            if (args.Length > 1 && args[0] == "-p")
                DataHelper.ProductName = args[1];
            else
                DataHelper.ProductName = "ValtaTro";

            if (args.Length > 3 && args[2] == "-pf")
                DataHelper.ProductFullName = args[3];
            else
                DataHelper.ProductFullName = "";

            if (args.Length > 5 && args[4] == "-c")
                DataHelper.CompanyName = args[5];
            else
                DataHelper.CompanyName = "SyneVik";

            DataHelper.CompanyAddress = "100 Example Street, Example City";
            DataHelper.CompanyWebSite = "https://www.company.example";
            DataHelper.ProductSupportEmail = "info@company.example";

            PresentationDomain.PreInit();

            ExeConfigurationHolder drBackOfficeHolder = new ExeConfigurationHolder();

            // The seventh and eighth arguments choose the error-log file name, which defaults to
            // errlog.xml.
            if (args.Length > 7 && args[6] == "-c")
                drBackOfficeHolder.ErrorLogFileName = args[7];
            else
                drBackOfficeHolder.ErrorLogFileName = "errlog.xml";

            // The dialog's Send handler later reads the service URL from this configuration.
            BusinessDomain.AppConfiguration = drBackOfficeHolder;
            Translator.Init(new MOTranslationProvider());

            // The dialog's form setup uses Translator and FormHelper, so both are initialised
            // before the dialog is created.
            FormHelper.Init(new FeedBackResourceHandler());

			FeedbackDialog dlg = new FeedbackDialog();
            // Sets a minimum width of 900 pixels; -1 leaves the height unconstrained.
            dlg.DialogControl.SetSizeRequest(900, -1);
			
            dlg.Run();
		}
	}
}
