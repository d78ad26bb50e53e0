/*
 * Builds the admin screens for biometric readers with GTK widgets: a list window showing the web
 * server address, the registered devices, recent readings and unknown device users, and a card
 * window that edits one device. ShowDeviceList rebuilds its whole window on each pass of a loop,
 * and a clicked device row closes it and opens Editor for that device. Once the card is closed,
 * the list is rebuilt, so it shows fresh data. Editor saves every field together on OK, then
 * requests a user sync and retries queued commands. Small helpers format the lines and style the
 * widgets, and PersonNameResolver turns device user ids into names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using App.Text;
using AxisService;
using Gtk;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Biometrics;
using Warehouse.Business.Entities;
using Warehouse.Business.Hr;
using Warehouse.Component;
using Warehouse.Presentation.Dialogs;

namespace BiometricDevices.Views {
	/// <summary>
	/// Admin settings for the biometric readers: a list of the registered devices and,
	/// one by one, the purpose (passive user / employee punch / standalone) and the
	/// punch point each of them produces events for.
	/// </summary>
	public static class BiometricDialogs {
		//	---------------------------------------------------------------------------

		private const int RecentReadings = 15;

		//	---------------------------------------------------------------------------
		//	The list window. Choosing a device opens its card; closing it comes back
		//	here, so several devices can be set one after another without reopening.

		public static void ShowDeviceList() {
			// Each pass rereads devices, readings and unknown users. The loop stops only when Run
			// returns something other than OK and no row was clicked.
			while (true) {
				BiometricDevice chosen = null;
				Box box = new Box(Orientation.Vertical, 10);
				box.Append(Muted(Server()));

				List<BiometricDevice> devices = BiometricDevice.GetAll();
				box.Append(Section(Translator.GetString(StringTable.CachedText59())));
				// This is declared before the row handlers because they capture it. It is assigned
				// at the Window call below, before Run, so a click always finds it set.
				AxisWindow window = null;
				if (devices.Count == 0) {
					box.Append(Muted(Translator.GetString(StringTable.CachedText60())));
				}
				else {
					foreach (BiometricDevice device in devices) {
						BiometricDevice current = device;
						// The widget name gets the device id appended, so each row's name is
						// unique.
						Button button = new Button { Label = DeviceLine(device), Hexpand = true, Name = StringTable.CachedText61() + device.Id.ToString() };
						Button row = NoRadius(button);
						// A click records the device and closes the list with OK. The Editor call
						// after Run then opens that device's card.
						row.Clicked += (o, v) => {
							chosen = current;
							window.Result = AxisDialogResult.OK;
							window.KillWindow(true);
						};

						box.Append(row);
					}
				}

				box.Append(Section(Translator.GetString(StringTable.CachedText62())));
				// At most RecentReadings (15) readings are shown.
				List<BiometricEvent> events = BiometricEvent.GetRecent(RecentReadings);
				if (events.Count == 0) {
					box.Append(Muted(Translator.GetString(StringTable.CachedText63())));
				}
				else {
					//	Identities and employees are loaded once, not once per row.
					PersonNameResolver resolver = new PersonNameResolver();
					Dictionary<long, string> names = devices.ToDictionary(v => v.Id, v => v.DisplayName);
					foreach (BiometricEvent v in events) {
						box.Append(Muted(Event(v, resolver, names)));
					}
				}

				//	People read at a device but not known to the database.
				List<KeyValuePair<string, System.DateTime>> unknown = BiometricEvent.GetUnknownUsers();
				if (unknown.Count > 0) {
					// Only the first 10 unknown user keys are listed, joined into one line.
					box.Append(Muted(string.Format(Translator.GetString(StringTable.CachedText64()), string.Join(StringTable.CachedText65(), unknown.Take(10).Select(v => v.Key)))));
				}

				ScrolledWindow scroll = AxisLayout.VerticalScroll(box);
				// The scroll height is the screen height minus 200, capped at 560. For example, a
				// 700-pixel screen gives 500, and a 1080-pixel screen gives 560.
				scroll.SetSizeRequest(-1, Math.Min(ScreenInfo.Height - 200, 560));

				Box content = new Box(Orientation.Vertical, 0);
				content.Append(scroll);

				window = Window(content, StringTable.CachedText66(), Translator.GetString(StringTable.CachedText67()));
				window.OptionsButton.Label = Translator.GetString(StringTable.CachedText68());
				window.HideButton.Label = Translator.GetString(StringTable.CachedText69());
				// Result is preset to Cancel, so closing the window any way other than a row click
				// ends the loop unless Run itself reports OK.
				window.Result = AxisDialogResult.Cancel;
				AxisDialogResult result = window.Run();

				//	A chosen device opens its card and the list is shown again afterwards.
				if (chosen != null) {
					Editor(chosen);
				}
				else if (result != AxisDialogResult.OK) {
					break;
				}
			}
		}

		//	---------------------------------------------------------------------------

		private static string Server() {
			// With the web server stopped, only a fixed translated message is shown.
			if (!AxisWebServer.IsRunning) {
				return Translator.GetString(StringTable.CachedText70());
			}

			// Only the host part of the first address the server reports is kept. The port is
			// shown separately.
			string ip = new Uri(AxisWebServer.Addresses(AxisWebServer.Port).FirstOrDefault() ?? string.Empty).Host;
			return string.Format(Translator.GetString(StringTable.CachedText71()), ip, AxisWebServer.Port);
		}

		/// <summary>
		/// A device on one line: its name, its purpose or state, and when it was last seen.
		/// </summary>
		private static string DeviceLine(BiometricDevice device) {
			string purpose = PurposeDisplay(device.Purpose);
			// The punch point name is appended only for punch readers whose PointId matches a
			// known point. Otherwise the purpose text stands alone.
			if (device.Purpose == BiometricPurpose.Punch) {
				PunchPoint point = PunchPoint.GetAll().FirstOrDefault(v => v.Id == device.PointId);
				if (point != null) {
					purpose += StringTable.CachedText72() + point.Name;
				}
			}

			// A disabled device shows the disabled text in place of its purpose.
			string state = device.Enabled ? purpose : Translator.GetString(StringTable.CachedText73());
			string seen = device.LastSeen.HasValue ? string.Format(Translator.GetString(StringTable.CachedText74()), device.LastSeen.Value.ToString( StringTable.CachedText75(), CultureInfo.CurrentCulture)) : string.Empty;
			// Empty parts are dropped before joining. A device never seen gives just its name and
			// its state.
			return string.Join(StringTable.CachedText76(), new[] { device.DisplayName, state, seen }.Where(v => v.Length > 0));
		}

		/// <summary>
		/// One reading on a line, the person and the device resolved from their ids.
		/// </summary>
		private static string Event(BiometricEvent v, PersonNameResolver resolver, Dictionary<long, string> devices) {
			// This returns an empty string when the id has no identity or no resolvable person. In
			// that case the person part of the line is left out below.
			string person = resolver.ResolveName(v.DeviceUserId);
			string outcome = OutcomeDisplay(v.Result);
			if (!string.IsNullOrEmpty(v.Message)) {
				outcome += StringTable.CachedText77() + v.Message;
			}

			string device;
			// The device id is looked up in the id-to-name map built by the caller. Ids not in
			// that map fall back to a fixed placeholder text.
			return string.Format(StringTable.CachedText78(), v.At.ToString(StringTable.CachedText75(), CultureInfo.CurrentCulture), v.DeviceUserId, (person.Length > 0) ? StringTable.CachedText79() + person : string.Empty, (devices.TryGetValue(v.DeviceId, out device) ? device : StringTable.CachedText80()), outcome);
		}

		//	---------------------------------------------------------------------------
		//	One device's card. All of its settings are saved together on OK.

		private static void Editor(BiometricDevice device) {
			Box box = new Box(Orientation.Vertical, 10);
			box.Append(Muted(string.Format(Translator.GetString(StringTable.CachedText81()), device.Serial, device.LastIp)));
			if (!string.IsNullOrEmpty(device.Info)) {
				box.Append(Muted(device.Info));
			}

			Entry txtName = new Entry { Hexpand = true, Name = StringTable.CachedText82(), MaxLength = 100, Text = device.Name };
			AxisKeyboard.Attach(txtName, 1.0, true,true);
			box.Append(Labelled(Translator.GetString(StringTable.CachedText83()), txtName));

			ComboBoxText cmbPurpose = new ComboBoxText { Hexpand = true, Name = StringTable.CachedText84() };
			// Each purpose's item id is its enum value written in the invariant culture, so
			// ActiveId can be matched against PurposeValue and parsed back on save.
			foreach (BiometricPurpose purpose in new[] { BiometricPurpose.Passive, BiometricPurpose.Punch, BiometricPurpose.Standalone, BiometricPurpose.GymEntrance }) {
				cmbPurpose.Append(((int)purpose).ToString(CultureInfo.InvariantCulture), PurposeDisplay(purpose));
			}
			cmbPurpose.ActiveId = device.PurposeValue.ToString(CultureInfo.InvariantCulture);
			box.Append(Labelled(Translator.GetString(StringTable.CachedText85()), cmbPurpose));

			ComboBoxText cmbPoint = new ComboBoxText { Hexpand = true, Name = StringTable.CachedText86() };
			// Inactive points are skipped, except the one the device already uses, so its current
			// setting can still be selected.
			foreach (PunchPoint v in PunchPoint.GetAll().Where(v => v.IsActive || v.Id == device.PointId)) {
				cmbPoint.Append(v.Id.ToString(CultureInfo.InvariantCulture), v.Name);
			}
			cmbPoint.ActiveId = device.PointId.ToString(CultureInfo.InvariantCulture);
			// If the saved point is not in the list (for example PointId 0), the first entry is
			// selected instead.
			if (cmbPoint.Active < 0) {
				cmbPoint.Active = 0;
			}

			Box pointRow = Labelled(Translator.GetString(StringTable.CachedText87()), cmbPoint);
			box.Append(pointRow);

			ComboBoxText cmbDirection = new ComboBoxText { Hexpand = true, Name = StringTable.CachedText88() };
			cmbDirection.Append(StringTable.CachedText89(), Translator.GetString(StringTable.CachedText90()));
			cmbDirection.Append(StringTable.CachedText91(), Translator.GetString(StringTable.CachedText92()));
			cmbDirection.Append(StringTable.CachedText93(), Translator.GetString(StringTable.CachedText94()));
			cmbDirection.Append(StringTable.CachedText95(), Translator.GetString(StringTable.CachedText96()));
			// Direction item ids must match DirectionModeValue's invariant text for the saved mode
			// to be preselected. If none matches, no direction is selected.
			cmbDirection.ActiveId = device.DirectionModeValue.ToString(CultureInfo.InvariantCulture);
			box.Append(Labelled(Translator.GetString(StringTable.CachedText97()), cmbDirection));

			CheckButton active = new CheckButton { Label = Translator.GetString(StringTable.CachedText98()), Active = device.Enabled, Name = StringTable.CachedText99() };
			box.Append(active);

			CheckButton syncUsers = new CheckButton { Label = Translator.GetString(StringTable.CachedText100()), Active = device.SyncUsers, Name = StringTable.CachedText101() };
			box.Append(syncUsers);

			//	The punch point only matters for a punch reader, so it is hidden otherwise.
			Action refreshPoint = () => pointRow.Visible = cmbPurpose.ActiveId == ((int)BiometricPurpose.Punch).ToString(CultureInfo.InvariantCulture);
			cmbPurpose.Changed += (o, v) => refreshPoint();
			// This is called once here so the row starts hidden or shown to match the device's
			// saved purpose.
			refreshPoint();

			// The count of pending commands is read once, when the card opens.
			int queued = BiometricCommand.CountPending(device.Id);
			if (queued > 0) {
				box.Append(Muted(string.Format(Translator.GetString(StringTable.CachedText102()), queued)));
			}

			AxisWindow window = null;
			Button resync = NoRadius(new Button { Label = Translator.GetString(StringTable.CachedText103()), Name = StringTable.CachedText104() });
			// The stored users are cleared before the sync is requested, so the sync starts from
			// an empty record for this device.
			resync.Clicked += (o, v) => {
				//	The device's users are forgotten and synced to it again.
				BiometricDeviceUser.ForgetDevice(device.Id);
				BiometricUserSync.RequestSync(device.Id);
				MessageError.ShowDialog(Translator.GetString(StringTable.CachedText331()), ErrorSeverity.Information);
			};
			box.Append(resync);

			Button forget = NoRadius(new Button { Label = Translator.GetString(StringTable.CachedText105()), Name = StringTable.CachedText106() });
			// Nothing is deleted unless the question returns Ok.
			forget.Clicked += (o, v) => {
				using (MessageOkCancel question = new MessageOkCancel(Translator.GetString(StringTable.CachedText105()), string.Empty, Translator.GetString(StringTable.CachedText332()), StringTable.CachedText333())) {
					if ((int)question.Run() != (int)ResponseType.Ok) {
						return;
					}
				}

				BiometricDevice.Delete(device.Id);
				// DeleteConfirm is not OK, so the save loop below returns without saving the
				// deleted device.
				window.Result = AxisDialogResult.DeleteConfirm;
				window.KillWindow(true);
			};
			box.Append(forget);

			window = Window(box, StringTable.CachedText107(), device.DisplayName);
			window.OptionsButton.Label = Translator.GetString(StringTable.CachedText108());

			while (true) {
				// Result is reset on every pass so that a plain close after a rejected save still
				// counts as Cancel.
				window.Result = AxisDialogResult.Cancel;
				if (window.Run() != AxisDialogResult.OK) {
					return;
				}

				int purposeValue;
				// A failed parse, such as an empty ActiveId, leaves the value at 0.
				Int32.TryParse(cmbPurpose.ActiveId, out purposeValue);
				long pointId;
				Int64.TryParse(cmbPoint.ActiveId, out pointId);
				int directionValue;
				Int32.TryParse(cmbDirection.ActiveId, out directionValue);
				BiometricPurpose purpose = (BiometricPurpose)purposeValue;

				// A punch reader needs a point. Without one, a warning is shown and the same
				// window runs again with the user's edits kept.
				if ((purpose == BiometricPurpose.Punch) && (pointId <= 0)) {
					MessageError.ShowDialog(Translator.GetString(StringTable.CachedText109()), ErrorSeverity.Warning);
					continue;
				}

				device.Name = txtName.Text.Trim();
				device.Purpose = purpose;
				// Devices that are not punch readers have their point cleared to 0.
				device.PointId = (purpose == BiometricPurpose.Punch) ? pointId : 0;
				device.DirectionModeValue = directionValue;
				device.Enabled = active.Active;
				device.SyncUsers = syncUsers.Active;
				device.Save();

				//	The reader is brought to match the new settings on its next sync.
				BiometricUserSync.RequestSync(device.Id);

				//	Commands queued for an active reader are sent again with the new
				//	settings in place.
				if (device.IsActive) {
					// The command retry runs as the logged-in user, or as id 0 when nobody is
					// logged in. A message appears only if at least one command was delivered.
					int delivered = BiometricRouter.Retry(BusinessDomain.LoggedUser?.Id ?? 0, device.Id);
					if (delivered > 0) {
						MessageError.ShowDialog(string.Format(Translator.GetString(StringTable.CachedText110()), delivered), ErrorSeverity.Information);
					}
				}

				break;
			}
		}

		//	---------------------------------------------------------------------------

		private static string PurposeDisplay(BiometricPurpose value) {
			switch (value) {
				case BiometricPurpose.Punch:
					return Translator.GetString(StringTable.CachedText111());
				case BiometricPurpose.Standalone:
					return Translator.GetString(StringTable.CachedText112());
				case BiometricPurpose.GymEntrance:
					return Translator.GetString(StringTable.GymEntranceText());
				// The default covers Passive and any value not listed above.
				default:
					return Translator.GetString(StringTable.CachedText113());
			}
		}

		private static string OutcomeDisplay(BiometricEventResult value) {
			switch (value) {
				case BiometricEventResult.Registered:
					return Translator.GetString(StringTable.CachedText114());
				case BiometricEventResult.Failed:
					return Translator.GetString(StringTable.CachedText115());
				case BiometricEventResult.Unauthorized:
					return Translator.GetString(StringTable.CachedText116());
				case BiometricEventResult.Rejected:
					return Translator.GetString(StringTable.CachedText335());
				// Any result not matched above gets a generic label.
				default:
					return Translator.GetString(StringTable.CachedText118());
			}
		}

		//	---------------------------------------------------------------------------

		private static AxisWindow Window(Box box, string widgetName, string heading) {
			// The width is the screen width minus 40, capped at 720. For example, an 800-pixel
			// screen gives 720 and a 600-pixel screen gives 560. A height of -1 lets the content
			// decide.
			int width = Math.Min(ScreenInfo.Width - 40, 720);
			AxisWindow window = new AxisWindow(box, widgetName, WindowType.Toplevel, false, width, -1) { Heading = heading };
			window.OptionsButton.SetSizeRequest(200, 56);
			window.HideButton.Label = Translator.GetString(StringTable.CachedText119());
			window.HideButton.SetSizeRequest(180, 56);
			return window;
		}

		private static Box Labelled(string label, Widget widget) {
			// The caption sits above the field, in a vertical box with 4 pixels of spacing.
			Box box = new Box(Orientation.Vertical, 4);

			Label title = new Label(label) { Xalign = 0 };
			title.AddCssClass(StringTable.CachedText120());

			box.Append(title);
			box.Append(AxisLayout.Field(widget));
			return box;
		}

		private static Label Section(string text) {
			// The text is escaped before being wrapped in markup, so characters such as & or < in
			// a translation cannot break Pango parsing.
			Label label = new Label { Xalign = 0, UseMarkup = true, Markup = StringTable.CachedText121() + GLib.Markup.EscapeText(text) + StringTable.CachedText122() };
			label.AddCssClass(StringTable.CachedText120());

			return label;
		}

		private static Label Muted(string text) {
			Label label = new Label(text) { Xalign = 0, Wrap = true };
			label.AddCssClass(StringTable.CachedText120());

			return label;
		}

		/// <summary>
		/// Square corners, as every other settings row here.
		/// </summary>
		private static Button NoRadius(Button button) {
			// This falls back to the Dark palette when the default theme is not an
			// AxisThemeAxisWeb.
			AxisWebPalette palette = (AxisTheme.DefaultTheme as AxisThemeAxisWeb)?.Palette ?? AxisWebPalette.Dark;

			// Button colours are taken from the palette's ticket and chrome entries, so rows
			// follow the active theme.
			CssHelper.SetCss(button, StateType.Normal, StringTable.CachedText123(), CssHelper.ToCss(AxisWebPalette.ToGdk(palette.TicketField)));
			CssHelper.SetCss(button, StateType.Normal, StringTable.CachedText124(), StringTable.CachedText125());
			CssHelper.SetCss(button, StateType.Normal, StringTable.CachedText126(), CssHelper.ToCss(AxisWebPalette.ToGdk(palette.TicketInk)));
			CssHelper.SetCss(button, StateType.Normal, StringTable.CachedText127(), StringTable.CachedText128());
			CssHelper.SetCss(button, StateType.Normal, StringTable.CachedText129(), CssHelper.ToCss(AxisWebPalette.ToGdk(palette.ChromeButton)));
			return button;
		}

		//	---------------------------------------------------------------------------

		/// <summary>
		/// Resolves the person behind a device user id; employees are loaded on first use.
		/// </summary>
		private sealed class PersonNameResolver {
			/// <summary>
			/// All identities are loaded once, when the resolver is created. ToDictionary throws if
			/// two identities share a DeviceUserId.
			/// </summary>
			private readonly Dictionary<string, BiometricIdentity> identities = BiometricIdentity.GetAll().ToDictionary(v => v.DeviceUserId);
			/// <summary>
			/// This stays null until the first employee lookup, so employees are not loaded when no
			/// reading belongs to an employee.
			/// </summary>
			private Dictionary<long, string> employees;

			public string ResolveName(string deviceUserId) {
				BiometricIdentity identity;
				// A null id is looked up as an empty string because dictionary keys cannot be
				// null.
				if (!identities.TryGetValue(deviceUserId ?? string.Empty, out identity)) {
					return string.Empty;
				}

				switch (identity.PersonKind) {
					case BiometricPersonKind.Employee:
						// All employees are loaded on the first employee lookup and reused for
						// every later one.
						employees = employees ?? Employee.GetAll().ToDictionary(v => v.Id, v => v.FullName);
						string name;
						return employees.TryGetValue(identity.PersonId, out name) ? name : string.Empty;
					case BiometricPersonKind.Partner:
						// Partners are fetched one call at a time. An unknown partner id gives an
						// empty name.
						return Partner.GetById(identity.PersonId)?.Name ?? string.Empty;
					default:
						return string.Empty;
				}
			}
		}
	}
}
