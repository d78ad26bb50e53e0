using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using BiometricDevices.Views;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Warehouse.Business;

namespace AxisService
{
	/// <summary>
	/// The program's web server (Kestrel): the waiter app's API and, when a remote gateway is set, the tunnel
	/// that relays it from the internet. It runs as the settings say (<see cref="SettingsHolder"/>).
	/// </summary>
	public static class AxisWebServer
	{
		private static readonly SemaphoreSlim gate = new SemaphoreSlim (1, 1);
		private static WebApplication app;
		private static string appliedKey;
		private static string boundAddress;

		public static event EventHandler StateChanged;

		public static bool IsRunning => app != null;

		public static int Port { get; private set; }

		/// <summary>Why the server did not start; null when it runs or was stopped on purpose.</summary>
		public static string Error { get; private set; }

		/// <summary>
		/// The addresses the server answers at: each of this machine's IPv4 addresses when it listens on all of
		/// them, else the one it listens on.
		/// </summary>
		public static List<string> Addresses (int port)
		{
			IEnumerable<IPAddress> ips = boundAddress == IPAddress.Any.ToString ()
				? NetworkInterface.GetAllNetworkInterfaces ()
					.Where (n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
					.SelectMany (n => n.GetIPProperties ().UnicastAddresses).Select (a => a.Address)
					.Where (a => a.AddressFamily == AddressFamily.InterNetwork)
					.Append (IPAddress.Loopback)
				: new [] { IPAddress.Parse (boundAddress ?? IPAddress.Loopback.ToString ()) };
			return ips.Select (ip => $"http://{ip}:{port}/").ToList ();
		}

		/// <summary>Starts, restarts or stops the server and its tunnel to match the settings.</summary>
		public static async Task ApplyConfigurationAsync ()
		{
			SettingsHolder settings = SettingsHolder.Current ();
			string key = settings.GatewayEnabled
				? string.Join ("|", settings.BindAddress, settings.WebPort, settings.TunnelServerUrl, settings.TunnelHostname, settings.TunnelApiKey)
				: null;
			await gate.WaitAsync ();
			try {
				if (key == appliedKey && (key == null || IsRunning))
					return;
				await StopCoreAsync ();
				appliedKey = key;
				Error = null;
				if (key != null)
					await StartAsync (settings);
			} finally {
				gate.Release ();
			}
			StateChanged?.Invoke (null, EventArgs.Empty);
		}

		public static void Stop ()
		{
			gate.Wait ();
			try {
				StopCoreAsync ().GetAwaiter ().GetResult ();
				appliedKey = null;
			} finally {
				gate.Release ();
			}
			StateChanged?.Invoke (null, EventArgs.Empty);
		}

		private static async Task StartAsync (SettingsHolder settings)
		{
			try {
				IPAddress address = IPAddress.Parse (settings.BindAddress);
				WebApplicationBuilder builder = WebApplication.CreateSlimBuilder ();
				builder.Logging.SetMinimumLevel (LogLevel.Warning);
				builder.WebHost.ConfigureKestrel (k => k.Listen (address, settings.WebPort));
				builder.Services.AddAuthentication (AxisWebSession.Scheme)
					.AddScheme<AuthenticationSchemeOptions, AxisWebSession.BasicHandler> (AxisWebSession.Scheme, null);
				builder.Services.AddAuthorization ();
				WebApplication web = builder.Build ();
				web.UseRouting ();
				web.Use (PublicZone.Filter);
				web.UseAuthentication ();
				web.UseAuthorization ();
				WaiterWebRoutes.Map (web);
				HotelIcalRoutes.Map (web);
				BiometricRoutes.Map (web);
				await web.StartAsync ();
				app = web;
				boundAddress = address.ToString ();
				Port = new Uri (web.Urls.First ()).Port;
			} catch (Exception ex) {
				ErrorHandling.LogException (ex);
				Error = ex.Message;
				return;
			}
			if (!string.IsNullOrEmpty (settings.TunnelServerUrl) && !string.IsNullOrEmpty (settings.TunnelHostname))
				TunnelClient.Start (settings.TunnelServerUrl, settings.TunnelHostname, settings.TunnelApiKey ?? string.Empty,
					new Uri ($"http://{(boundAddress == IPAddress.Any.ToString () ? IPAddress.Loopback.ToString () : boundAddress)}:{Port}/"));
		}

		private static async Task StopCoreAsync ()
		{
			TunnelClient.Stop ();
			if (app == null)
				return;
			WebApplication web = app;
			app = null;
			await web.StopAsync ();
			await web.DisposeAsync ();
		}
	}
}
