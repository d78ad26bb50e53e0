using System;
using App.Text;
using Gtk;
using Warehouse.Business;
using Warehouse.Presentation;
using Warehouse.Presentation.OS;
using ValtaTro.Addins;

namespace BiometricDevices.Views
{
	[Extension(Path = "/Warehouse/Presentation/StatusWidget")]
	public class StatusWidget : IStatusWidget
	{
		// τα δικά μας widgets
		private Box hboxStatus;

		private Label lblStatus;
		private Label lblRemote;

		/// Σειρά στο status bar (0 = πιο αριστερά).
		public int Order
		{
			get { return 0; }
		}

		public Widget Widget
		{
			get
			{
				// Every read of Widget builds a new box and labels, and the fields then point to
				// the newest ones.
				this.BuildWidget();
				return hboxStatus;
			}
		}

		protected void BuildWidget()
		{
			hboxStatus = new Box(Orientation.Horizontal, 4);

			var img = FormHelper.LoadImage(StringTable.CachedText265(), 16, 16);
			hboxStatus.PackStartClassic(img, false, false, 2);

			lblStatus = new Label { Xalign = 0 };
			hboxStatus.PackStartClassic(lblStatus, false, false, 2);

			lblRemote = new Label { Xalign = 0 };
			hboxStatus.PackStartClassic(lblRemote, false, false, 2);

			// Ανά επανεκκίνηση του host πιθανόν να νέο αντικείμενο
			if (stateHandler != null)
				AxisService.AxisWebServer.StateChanged -= stateHandler;
			stateHandler = OnServerStateChanged;
			AxisService.AxisWebServer.StateChanged += stateHandler;

			if (tunnelHandler != null)
				TunnelClient.StateChanged -= tunnelHandler;
			tunnelHandler = OnTunnelStateChanged;
			TunnelClient.StateChanged += tunnelHandler;

			RefreshState();
		}

		public void Refresh()
		{
			// The stop hooks are static and attached only once for the whole process, however many
			// times Refresh runs.
			if (!hooked)
			{
				hooked = true;
				PresentationDomain.Quitting += (o, e) => AxisService.AxisWebServer.Stop();
				BusinessDomain.Deinitialized += (o, e) => AxisService.AxisWebServer.Stop();
			}

			// The call is not awaited, so RefreshState may show the old state; StateChanged then
			// triggers a later refresh.
			AxisService.AxisWebServer.ApplyConfigurationAsync();
			RefreshState();
		}

		private static bool hooked;
		private static EventHandler stateHandler;
		private static EventHandler tunnelHandler;
		private void RefreshState()
		{
			// The widget may not have been created yet; Refresh() can be
			// called before Widget is ever accessed.
			if (hboxStatus == null)
				return;

			if (!AxisService.SettingsHolder.Current().GatewayEnabled)
			{
				// Ο χρήστης απενεργοποίησε το gateway — κρύβει το status
				// widget.
				hboxStatus.Hide();
				return;
			}

			if (AxisService.AxisWebServer.IsRunning)
			{
				// Μόνο τη LAN διεύθυνση στο status bar — η remote διεύθυνση
				// (όταν συνδεδεμένο το tunnel) φαίνεται ξεχωριστά στο label
				// δεξιά, ώστε να είναι ευκρινή ποια URL είναι η remote.
				var urls = AxisService.AxisWebServer.Addresses(AxisService.AxisWebServer.Port);
				// Only the first address goes in the label, with the fixed prefix and any trailing
				// slash removed; the tooltip lists every address.
				lblStatus.Text = urls[0].Replace(StringTable.CachedText270(), string.Empty).TrimEnd('/');
				hboxStatus.TooltipText = Translator.GetString(StringTable.CachedText271())
				                         + StringTable.CachedText166() + string.Join(StringTable.CachedText166(), System.Linq.Enumerable.Select(urls, u => u + StringTable.CachedText334()));
			}
			else if (AxisService.AxisWebServer.Error != null)
			{
				lblStatus.Text = Translator.GetString(StringTable.CachedText272());
				hboxStatus.TooltipText = AxisService.AxisWebServer.Error;
			}
			else
			{
				lblStatus.Text = Translator.GetString(StringTable.CachedText273());
				hboxStatus.TooltipText = null;
			}

			RefreshRemoteIndicator();

			// ShowAll makes every child visible, so lblRemote visibility has to be set afterwards
			// or an empty label would show.
			hboxStatus.ShowAll();
			lblRemote.Visible = !string.IsNullOrEmpty(lblRemote.Text);
		}

		/// Επανεμφανίζει την ένδειξη σύνδεσης με το offsite gateway: κείμενο
		/// με το hostname ή την κατάσταση του tunnel, και tooltip. Κενό όταν
		/// ο AxisService δεν τρέχει ή δεν υπάρχει hostname.
		private void RefreshRemoteIndicator()
		{
			string host = TunnelClient.Hostname;

			// Leaving the text empty here also keeps the tooltip free of remote details.
			if (!AxisService.AxisWebServer.IsRunning || string.IsNullOrEmpty(host))
			{
				lblRemote.Text = string.Empty;
				return;
			}

			string status;
			switch (TunnelClient.Current)
			{
				case TunnelClient.TunnelState.Connected:
					lblRemote.Text = StringTable.CachedText274() + host;
					status = Translator.GetString(StringTable.CachedText169());
					break;
				case TunnelClient.TunnelState.Rejected:
					lblRemote.Text = StringTable.CachedText274() + Translator.GetString(StringTable.CachedText275());
					status = Translator.GetString(StringTable.CachedText172());
					break;
				default:
					lblRemote.Text = StringTable.CachedText274() + Translator.GetString(StringTable.CachedText276());
					status = Translator.GetString(StringTable.CachedText171());
					break;
			}
			// This appends to the tooltip RefreshState just set, so it must run after that tooltip
			// is assigned and not on its own.
			hboxStatus.TooltipText += StringTable.CachedText185() + Translator.GetString(StringTable.CachedText163()) + StringTable.CachedText164() + host
			                          + StringTable.CachedText189() + status
			                          + (string.IsNullOrEmpty(TunnelClient.Detail)
			                              ? string.Empty
			                              : StringTable.CachedText166() + TunnelClient.Detail);
		}

		private void OnServerStateChanged(object o, EventArgs e)
		{
			// Το event μπορεί να έχει ανέβει από BG worker thread.
			PresentationDomain.Invoke(RefreshState);
		}

		private void OnTunnelStateChanged(object o, EventArgs e)
		{
			PresentationDomain.Invoke(RefreshState);
		}
	}
}
