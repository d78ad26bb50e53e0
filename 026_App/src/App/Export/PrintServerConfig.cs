/*
 * Holds the print-server settings as a configuration add-in. GetInstance returns the single
 * registered instance, which the dialog edits and the poller reads.
 */
using Warehouse.Business;
using ValtaTro.Addins;

namespace App.Export
{
	[Extension("/Warehouse/Business/Config")]
	internal sealed class PrintServerConfig : IConfigurationAddin
	{
		public static PrintServerConfig GetInstance()
		{
			// Very important to use proper type here!
			return (PrintServerConfig)BusinessDomain.AppConfiguration.Addins[new PrintServerConfig().GetType()];
		}

		[ConfigurationMember("false")]
		public bool PrintServerEnabled
		{
			get;
			set;
		}

		[ConfigurationMember("1")]
		public int PrintServerLogicalAddress
		{
			get;
			set;
		}

		/// <summary>
		/// The value 3 is the dialog's second interval choice, so a fresh setting shows as
		/// selected.
		/// </summary>
		[ConfigurationMember("3")]
		public int PrintServerPollInterval
		{
			get;
			set;
		}

		[ConfigurationMember("true")]
		public bool IgnoreFailedReceipts
		{
			get;
			set;
		}
	}
}
