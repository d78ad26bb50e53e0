using ValtaTro.Addins;
using Warehouse.Business;

namespace AxisService
{
	/// <summary>
	/// The web service's settings, kept with the program's configuration: whether it runs, where it listens,
	/// how waiters order, and the remote gateway (tunnel) it registers with.
	/// </summary>
	[Extension (ConfigurationHolder.AddinPath)]
	public class SettingsHolder : IConfigurationAddin
	{
		private static SettingsHolder fallback;

		[ConfigurationMember ("True")]
		public bool GatewayEnabled { get; set; }

		/// <summary>The address the web server listens on; 0.0.0.0 opens it to the local network.</summary>
		[ConfigurationMember ("127.0.0.1")]
		public string BindAddress { get; set; }

		[ConfigurationMember ("8085")]
		public int WebPort { get; set; }

		/// <summary>A <see cref="Warehouse.Business.Restaurant.Waiter.WaiterOrderingMode"/> value.</summary>
		[ConfigurationMember ("0")]
		public int WaiterOrderingMode { get; set; }

		[ConfigurationMember ("")]
		public string TunnelServerUrl { get; set; }

		[ConfigurationMember ("")]
		public string TunnelHostname { get; set; }

		[ConfigurationMember ("")]
		public string TunnelApiKey { get; set; }

		/// <summary>The settings in the program's configuration; defaults when the add-in was not loaded with it.</summary>
		public static SettingsHolder Current ()
		{
			if (BusinessDomain.AppConfiguration?.Addins.TryGetValue (typeof (SettingsHolder), out IConfigurationAddin addin) == true)
				return (SettingsHolder) addin;
			return fallback ??= new SettingsHolder { GatewayEnabled = true, BindAddress = "127.0.0.1", WebPort = 8085,
				TunnelServerUrl = string.Empty, TunnelHostname = string.Empty, TunnelApiKey = string.Empty };
		}
	}
}
