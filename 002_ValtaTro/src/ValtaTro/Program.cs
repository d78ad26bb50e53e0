/*
 * Starts the application by registering code-page encodings and turning command-line flags into
 * static settings. It then sets product details and installs the workflow manager, and finally
 * either generates add-in scan data and exits or launches the user interface.
 */
using Mono.Options;
using System;
using System.IO;
using System.Text;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Data;
using Warehouse.Presentation;

namespace ValtaTro
{
	public class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

			OptionSet options = new OptionSet();
			options.Add("PortMon|portmon", "Device Port Monitor", v => DriverHelper.DEBUG_DEVICES = v != null);
			options.Add("Saloon|Spa", "Saloon Spa Mode", v => DataHelper.SpaSaloonMode = v != null);
			options.Add("config1|config2|config3|config4|config5|config6|config7|config8|config9", "Change configuration file", v => StoragePaths.ConfigFileSufix = v);

			// Parse only runs the callbacks above, so --gen-scandata and its directory are ignored
			// here and checked separately below.
			options.Parse(args);

			DataHelper.ProductName = "ValtaTro";
			DataHelper.CompanyPhone = "+1 555 0100";
			DataHelper.ProductSupportEmail = "support@vendor.example";
			DataHelper.CompanyName = "Example Software";
			DataHelper.CompanyAddress = "100 Example Street, Suite 1, Example City";
			DataHelper.CompanyWebSite = "https://vendor.example";
			DataHelper.HelpUrl = "https://doc.vendor.example/pos/";

			BusinessDomain.WorkflowManager = new WorkflowManager();


			int dirIdx = Array.IndexOf(args, "--gen-scandata");
			if (dirIdx >= 0)
			{
				BusinessDomain.GenerateAddinScanData(
					dirIdx + 1 < args.Length && Directory.Exists(args[dirIdx + 1]) ? args[dirIdx + 1] : null);
				return;
			}

			PresentationDomain.Run(new Resources.ResourceHandler(), "#0d72b9");
		}
	}
}
