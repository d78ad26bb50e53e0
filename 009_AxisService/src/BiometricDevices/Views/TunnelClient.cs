using System;
using System.Threading;
using Guard.Client.Core;

namespace BiometricDevices.Views
{
	/// <summary>
	/// The web server's tunnel to the remote gateway: runs one <see cref="Guard.Client.Core.TunnelClient"/> and
	/// keeps its last status for the status bar.
	/// </summary>
	public static class TunnelClient
	{
		public enum TunnelState
		{
			Stopped,
			Connecting,
			Connected,
			Rejected
		}

		private static CancellationTokenSource running;

		public static event EventHandler StateChanged;

		/// <summary>The public hostname registered with the gateway; null when no tunnel runs.</summary>
		public static string Hostname { get; private set; }

		public static TunnelState Current { get; private set; }

		/// <summary>The public address when connected, else the reason of the last failure.</summary>
		public static string Detail { get; private set; }

		internal static void Start (string serverUrl, string hostname, string apiKey, Uri localTarget)
		{
			Stop ();
			Guard.Client.Core.TunnelClient client;
			try {
				client = new Guard.Client.Core.TunnelClient (new TunnelClientOptions {
					ServerUri = TunnelServerUri.Build (serverUrl), Hostname = hostname, ApiKey = apiKey, LocalTarget = localTarget });
			} catch (Exception ex) when (ex is UriFormatException || ex is ArgumentException) {
				Hostname = hostname;
				Set (TunnelState.Rejected, ex.Message);
				return;
			}
			CancellationTokenSource cts = new CancellationTokenSource ();
			running = cts;
			Hostname = hostname;
			client.StatusChanged += status => {
				if (running == cts)
					OnStatus (status);
			};
			Set (TunnelState.Connecting, null);
			_ = client.RunAsync (cts.Token);
		}

		internal static void Stop ()
		{
			CancellationTokenSource cts = running;
			running = null;
			cts?.Cancel ();
			Hostname = null;
			Set (TunnelState.Stopped, null);
		}

		private static void OnStatus (TunnelStatus status)
		{
			switch (status) {
				case TunnelStatus.Connected connected:
					Set (TunnelState.Connected, connected.PublicAddress);
					break;
				case TunnelStatus.Rejected rejected:
					Set (TunnelState.Rejected, rejected.Reason);
					break;
				case TunnelStatus.ConnectionLost lost:
					Set (TunnelState.Connecting, lost.Reason);
					break;
				case TunnelStatus.Connecting:
					Set (TunnelState.Connecting, null);
					break;
			}
		}

		private static void Set (TunnelState state, string detail)
		{
			Current = state;
			Detail = detail;
			StateChanged?.Invoke (null, EventArgs.Empty);
		}
	}
}
