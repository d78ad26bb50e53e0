/*
 * Shows a modal dialog with the web server's settings from SettingsHolder.Current. On OK it writes
 * the edited values back into that same settings object, and nothing is saved to storage here.
 * Invalid port or mode input leaves the old value in place.
 */
using System.Globalization;
using AxisService;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Restaurant.Waiter;

namespace BiometricDevices.Views
{
	/// <summary>
	/// The main menu's web service item: a dialog for the web server's settings (on or off, where it listens,
	/// how waiters order, the remote gateway). The caller applies and saves them.
	/// </summary>
	public class AddonServiceMenuItem
	{
		public void Run ()
		{
			SettingsHolder settings = SettingsHolder.Current ();
			Dialog dialog = new Dialog { Title = Translator.GetString ("Web service"), Modal = true, Resizable = false };
			Grid grid = new Grid { ColumnSpacing = 8, RowSpacing = 6, MarginTop = 12, MarginBottom = 12, MarginStart = 12, MarginEnd = 12 };
			CheckButton chkEnabled = new CheckButton { Label = Translator.GetString ("Run the web server"), Active = settings.GatewayEnabled };
			Entry txtAddress = new Entry { Text = settings.BindAddress ?? string.Empty, Hexpand = true };
			Entry txtPort = new Entry { Text = settings.WebPort.ToString (CultureInfo.InvariantCulture) };
			ComboBoxText cboMode = new ComboBoxText ();
			// Each entry's id is the mode's integer value as invariant text, so ActiveId can be
			// set from the stored integer and parsed back into it.
			cboMode.Append (((int) WaiterOrderingMode.Office).ToString (CultureInfo.InvariantCulture), Translator.GetString ("Each waiter serves own tables"));
			cboMode.Append (((int) WaiterOrderingMode.Table).ToString (CultureInfo.InvariantCulture), Translator.GetString ("Every waiter serves every table"));
			// If the stored mode matches neither id, no entry is selected.
			cboMode.ActiveId = settings.WaiterOrderingMode.ToString (CultureInfo.InvariantCulture);
			Entry txtServer = new Entry { Text = settings.TunnelServerUrl ?? string.Empty };
			Entry txtHostname = new Entry { Text = settings.TunnelHostname ?? string.Empty };
			// The key is typed hidden.
			Entry txtApiKey = new Entry { Text = settings.TunnelApiKey ?? string.Empty, Visibility = false };

			grid.Attach (chkEnabled, 0, 0, 2, 1);
			// Rows start below the check box, with one label and one field per row.
			int row = 1;
			foreach ((string label, Widget widget) in new (string, Widget) [] {
				("Address", txtAddress), ("Port", txtPort), ("Waiter orders", cboMode),
				("Remote gateway", txtServer), ("Public hostname", txtHostname), ("Gateway key", txtApiKey) }) {
				grid.Attach (new Label (Translator.GetString (label)) { Xalign = 0 }, 0, row, 1, 1);
				grid.Attach (widget, 1, row++, 1, 1);
			}
			dialog.ContentArea.Append (grid);
			dialog.AddButton (Translator.GetString ("Cancel"), ResponseType.Cancel);
			dialog.AddButton (Translator.GetString ("OK"), ResponseType.Ok);

			ResponseType response = dialog.Run ();
			dialog.Destroy ();
			// Cancel, or closing the dialog, leaves every setting untouched.
			if (response != ResponseType.Ok)
				return;
			settings.GatewayEnabled = chkEnabled.Active;
			settings.BindAddress = txtAddress.Text.Trim ();
			// Only a whole number from 1 to 65535 replaces the port; anything else keeps the old
			// one.
			if (int.TryParse (txtPort.Text.Trim (), NumberStyles.Integer, CultureInfo.InvariantCulture, out int port) && port > 0 && port < 65536)
				settings.WebPort = port;
			// With no entry selected, ActiveId has nothing to parse and the mode stays as it was.
			if (int.TryParse (cboMode.ActiveId, out int mode))
				settings.WaiterOrderingMode = mode;
			// Empty text is stored as empty, not as null.
			settings.TunnelServerUrl = txtServer.Text.Trim ();
			settings.TunnelHostname = txtHostname.Text.Trim ();
			settings.TunnelApiKey = txtApiKey.Text.Trim ();
		}
	}
}
