/*
 * Builds a modal dialog that lists the device manager's saved device settings and edits one of
 * them at a time. Choosing a row in the device combo runs ShowDevice, which fills the name, the
 * enabled flag and the driver, then calls ShowDriver, which rebuilds the model list and the
 * settings grid from the chosen driver's attributes and connector. Two fields carry that state to
 * Read: device holds the entry shown, or null for a new one, and parameters holds each setting key
 * with its entry. Read turns the widgets into a fresh DeviceSettings, which Test, Save and Delete
 * use. Save and Delete write the manager's list and reload the combo, and the combo's Changed
 * handler shows the entry again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Gtk;
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Hardware;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>
	/// The devices of this program (Tools > Devices...): pick one or a new one, its driver from those
	/// registered, a model of the driver, the settings the driver asks for; test the connection, save, delete.
	/// </summary>
	public class ChooseEditDevice : DialogBase
	{
		private readonly Dialog dialog;
		private readonly DeviceManager manager;
		private readonly ComboBoxText cboDevice = new ComboBoxText ();
		private readonly Entry txtName = new Entry { Hexpand = true };
		private readonly CheckButton chkEnabled = new CheckButton ();
		private readonly ComboBoxText cboDriver = new ComboBoxText ();
		private readonly ComboBoxText cboModel = new ComboBoxText ();
		private readonly Box boxParameters = new Box (Orientation.Vertical, 0);
		/// <summary>
		/// One pair per setting row of the current driver, in grid order; ShowDriver clears and
		/// refills it, and Read copies each trimmed entry text under its key.
		/// </summary>
		private readonly List<(string key, Entry entry)> parameters = new List<(string, Entry)> ();
		/// <summary>
		/// The settings grid inside boxParameters, replaced whole on each ShowDriver call, so rows
		/// of the previous driver never stay behind.
		/// </summary>
		private Grid grdParameters;
		/// <summary>
		/// The saved entry being edited, taken by reference from manager.Devices; null means the
		/// "New device" row, which makes Save append and Delete do nothing.
		/// </summary>
		private DeviceSettings device;

		public ChooseEditDevice ()
		{
			manager = (DeviceManager) BusinessDomain.DeviceManager;
			dialog = new Dialog { Title = Translator.GetString ("Devices"), Modal = true };
			chkEnabled.Label = Translator.GetString ("Enabled");
			foreach (TypeExtensionNode node in manager.DriverTypes)
				cboDriver.Append (DeviceManager.DriverName (node.Type), node.Type.Name + " (" + node.Type.Assembly.GetName ().Name + ")");
			cboDevice.Changed += (o, e) => ShowDevice ();
			// A driver changed by hand passes null, so the grid shows the driver's own defaults
			// rather than any saved values.
			cboDriver.Changed += (o, e) => ShowDriver (null);

			Grid grid = new Grid { RowSpacing = 6, ColumnSpacing = 8, MarginStart = 12, MarginEnd = 12, MarginTop = 12 };
			int row = 0;
			// Each pair takes one row, with its label in column 0 and its widget in column 1; the
			// enabled check has an empty label, so it lines up under the entries.
			foreach ((string label, Widget widget) in new (string, Widget) [] {
				(Translator.GetString ("Device"), cboDevice), (Translator.GetString ("Name"), txtName), (string.Empty, chkEnabled),
				(Translator.GetString ("Driver"), cboDriver), (Translator.GetString ("Model"), cboModel) }) {
				grid.Attach (new Label (label) { Xalign = 0 }, 0, row, 1, 1);
				grid.Attach (widget, 1, row++, 1, 1);
			}
			// The parameters box spans both columns in the row after the model.
			grid.Attach (boxParameters, 0, row, 2, 1);
			dialog.ContentArea.Append (grid);

			Box buttons = new Box (Orientation.Horizontal, 6) { Halign = Align.End, MarginTop = 6, MarginBottom = 12, MarginEnd = 12 };
			// Only Close answers the dialog; Delete, Test and Save leave it open.
			foreach ((string label, Action action) in new (string, Action) [] {
				(Translator.GetString ("Delete"), Delete), (Translator.GetString ("Test"), Test), (Translator.GetString ("Save"), Save),
				(Translator.GetString ("Close"), () => dialog.Respond (ResponseType.Close)) }) {
				Button button = new Button { Label = label };
				button.Clicked += (o, e) => action ();
				buttons.Append (button);
			}
			dialog.ContentArea.Append (buttons);
			// Selecting row 0, "New device", fires Changed, so ShowDevice runs before Initialize.
			LoadDevices (0);
			Initialize ();
		}

		public override Dialog DialogControl => dialog;

		/// <summary>
		/// Row 0 is always "New device" and row i+1 is manager.Devices[i]; callers pass either 0 or
		/// a device index plus one.
		/// </summary>
		private void LoadDevices (int active)
		{
			cboDevice.RemoveAll ();
			cboDevice.AppendText (Translator.GetString ("New device"));
			foreach (DeviceSettings d in manager.Devices)
				cboDevice.AppendText (d.Name);
			cboDevice.Active = active;
		}

		private void ShowDevice ()
		{
			// Row 0 gives -1 and so a null device; an index past the list's end also gives null.
			int index = cboDevice.Active - 1;
			device = index >= 0 && index < manager.Devices.Count ? manager.Devices [index] : null;
			txtName.Text = device?.Name ?? string.Empty;
			// A new device starts enabled.
			chkEnabled.Active = device?.Enabled ?? true;
			// Setting ActiveId fires the driver's Changed handler, which builds the grid once with
			// defaults; the next line rebuilds it with the saved values.
			cboDriver.ActiveId = device?.Driver;
			ShowDriver (device);
		}

		/// <summary>
		/// The driver's models and settings: "Use" + a name (true) asks for that setting, "Default" + a name
		/// gives its first value, "Use" + a name set to false leaves it out, any other attribute is a setting
		/// of its own with its value; the port of the driver's connector (address and TCP port, or serial port
		/// and baud rate) is always asked for.
		/// </summary>
		private void ShowDriver (DeviceSettings shown)
		{
			cboModel.RemoveAll ();
			parameters.Clear ();
			// The old grid is removed before the new one is added, so only one set of rows is ever
			// shown.
			if (grdParameters != null)
				boxParameters.Remove (grdParameters);
			grdParameters = new Grid { RowSpacing = 6, ColumnSpacing = 8, MarginTop = 6 };
			boxParameters.Append (grdParameters);
			// With no driver the grid stays empty and no model is listed.
			if (cboDriver.ActiveId == null)
				return;
			DriverBase driver = manager.CreateDriver (cboDriver.ActiveId);
			foreach (DeviceInfo info in driver.GetSupportedDevices ())
				cboModel.AppendText (info.ToString ());
			cboModel.Active = 0;
			// values keeps each key in the order it first appears, which becomes the row order; a
			// later attribute with the same key replaces the value only when that value isn't
			// empty.
			var values = new List<KeyValuePair<string, string>> ();
			var attributes = driver.GetAttributes ();
			// "Use" + a name set to false: the driver doesn't ask for that setting.
			var unused = attributes.Where (a => a.Key.StartsWith (ConnectParametersCollection.UsePrefix, StringComparison.Ordinal) && false.Equals (a.Value))
				.Select (a => a.Key.Substring (ConnectParametersCollection.UsePrefix.Length)).ToList ();
			foreach (var attribute in attributes) {
				string key = attribute.Key;
				// A bool value is a flag, so its setting starts empty; any other value becomes its
				// text, e.g. the number 9100 becomes "9100".
				string value = attribute.Value is bool ? string.Empty : Convert.ToString (attribute.Value);
				// Some drivers spell the keys in capitals with underscores: USES_NETWORK_PORT, DEFAULT_NETWORK_PORT.
				Match upper = Regex.Match (key, "^(USES|DEFAULT)_([A-Z0-9_]+)$");
				// Example: USES_NETWORK_PORT splits into NETWORK and PORT; each word keeps its
				// first letter and lowers the rest, giving UsePrefix + "NetworkPort". DEFAULT_
				// keys map to DefaultPrefix the same way.
				if (upper.Success)
					key = (upper.Groups [1].Value == "USES" ? ConnectParametersCollection.UsePrefix : ConnectParametersCollection.DefaultPrefix) +
						string.Concat (upper.Groups [2].Value.Split ('_', StringSplitOptions.RemoveEmptyEntries).Select (w => w [0] + w.Substring (1).ToLowerInvariant ()));
				// A Use key loses its prefix only when its value is a bool, while a Default key
				// always loses its prefix; both forms then end on the same bare name and share one
				// row.
				if (key.StartsWith (ConnectParametersCollection.UsePrefix, StringComparison.Ordinal) && attribute.Value is bool)
					key = key.Substring (ConnectParametersCollection.UsePrefix.Length);
				else if (key.StartsWith (ConnectParametersCollection.DefaultPrefix, StringComparison.Ordinal))
					key = key.Substring (ConnectParametersCollection.DefaultPrefix.Length);
				int at = values.FindIndex (v => v.Key == key);
				// A name listed in unused never gets a row, even when a Default or a plain
				// attribute names it.
				if (unused.Contains (key))
					continue;
				// Example: the Use form of X set to true, then the Default form of X set to 5,
				// gives one row X holding "5"; in the reverse order the row still holds "5",
				// because the flag's empty value doesn't overwrite it.
				if (at < 0)
					values.Add (new KeyValuePair<string, string> (key, value));
				else if (value.Length > 0)
					values [at] = new KeyValuePair<string, string> (key, value);
			}
			// The port of the driver's connector is asked for even when its attributes don't name it.
			object connector = driver.GetType ().GetProperty ("Connector")?.GetValue (driver);
			ConnectParameters [] port = connector is EthernetDeviceConnector ? new [] { ConnectParameters.NetworkAddress, ConnectParameters.NetworkPort } :
				connector is SerialDeviceConnector ? new [] { ConnectParameters.SerialPort, ConnectParameters.BaudRate } : new ConnectParameters [0];
			// The pair is inserted at the front in reverse, so it ends up first and in order, e.g.
			// NetworkAddress then NetworkPort; a port already present keeps its place and its
			// value.
			foreach (ConnectParameters parameter in port.Reverse ())
				if (!values.Exists (v => v.Key == parameter.ToString ()) && !unused.Contains (parameter.ToString ()))
					values.Insert (0, new KeyValuePair<string, string> (parameter.ToString (), string.Empty));
			int row = 0;
			foreach (var pair in values) {
				// A saved value wins over the driver's default, even when the saved value is
				// empty.
				string text = shown != null && shown.Parameters.TryGetValue (pair.Key, out string kept) ? kept : pair.Value;
				Entry entry = new Entry { Text = text, Hexpand = true };
				grdParameters.Attach (new Label (pair.Key) { Xalign = 0 }, 0, row, 1, 1);
				grdParameters.Attach (entry, 1, row++, 1, 1);
				parameters.Add ((pair.Key, entry));
			}
			// A saved model that isn't found gives -1, which Math.Max turns into the first model.
			if (shown?.Model != null)
				cboModel.Active = Math.Max (0, driver.GetSupportedDevices ().ToList ().FindIndex (i => i.ToString () == shown.Model));
		}

		/// <summary>
		/// Returns a new DeviceSettings built from the widgets, or null after a warning when no
		/// driver is chosen; it never changes device or the manager.
		/// </summary>
		private DeviceSettings Read ()
		{
			if (cboDriver.ActiveId == null) {
				MessageError.ShowDialog (Translator.GetString ("Choose a driver."), ErrorSeverity.Warning);
				return null;
			}
			DeviceSettings read = new DeviceSettings {
				Name = txtName.Text.Trim ().Length > 0 ? txtName.Text.Trim () : cboModel.ActiveText ?? cboDriver.ActiveText,
				Driver = cboDriver.ActiveId, Model = cboModel.ActiveText, Enabled = chkEnabled.Active
			};
			// Every setting row is written, and an empty entry is stored as an empty string.
			foreach (var (key, entry) in parameters)
				read.Parameters [key] = entry.Text.Trim ();
			return read;
		}

		/// <summary>
		/// Connects with the unsaved settings and always disconnects in the finally block, even
		/// after a failure. A HardwareErrorException's message is shown on its own; any other
		/// exception's message follows a general sentence.
		/// </summary>
		private void Test ()
		{
			DeviceSettings read = Read ();
			if (read == null)
				return;
			try {
				manager.ConnectDevice (read);
				MessageError.ShowDialog (Translator.GetString ("The device is connected."), ErrorSeverity.Information);
			} catch (Exception ex) {
				MessageError.ShowDialog (ex is HardwareErrorException ? ex.Message : Translator.GetString ("The device could not be connected.") + " " + ex.Message, ErrorSeverity.Error);
			} finally {
				manager.DisconnectDevice (read);
			}
		}

		private void Save ()
		{
			DeviceSettings read = Read ();
			if (read == null)
				return;
			// index is the position the entry will have: the list's end for a new device,
			// otherwise the old entry's place. That place gets a new object, and LoadDevices(index
			// + 1) reselects it; e.g. a third device lands at index 2, which is row 3.
			int index = device == null ? manager.Devices.Count : manager.Devices.IndexOf (device);
			if (device == null)
				manager.Devices.Add (read);
			else
				manager.Devices [index] = read;
			manager.SaveDevices ();
			LoadDevices (index + 1);
		}

		private void Delete ()
		{
			// Nothing happens on the "New device" row; after a delete the combo goes back to row
			// 0.
			if (device == null)
				return;
			manager.Devices.Remove (device);
			manager.SaveDevices ();
			LoadDevices (0);
		}
	}
}
