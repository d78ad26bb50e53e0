/*
 * Runs the hotel's background sync with online sales channels and provides the dialogs to charge
 * an item to a room and to edit a channel's iCal links. Launch starts a two-minute one-shot timer
 * that does the first check and then installs a one-minute repeating timer. Each tick goes through
 * TrySync, which calls RunSync only when a user is logged in, the config enables syncing and the
 * settings say a sync is due. RunSync downloads feeds on a worker thread, then applies them on the
 * GLib main loop and raises Synced. The static running flag keeps timed runs and manual RunSync
 * calls from overlapping.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Linq;
using GLib;
using Gtk;
using ValtaTro.Addins;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Resv;
using Warehouse.Presentation.Dialogs;
using Action = System.Action;

namespace App.Hotel
{
	[Extension ("/Warehouse/Presentation/StartUp")]
	public sealed class ChannelSyncLauncher : Warehouse.Presentation.IStartupLauncher
	{
		/// <summary>
		/// 120000 ms is two minutes after launch for the first check; 60000 ms is one minute
		/// between later checks.
		/// </summary>
		const uint FirstCheckMs = 120000;
		const uint CheckEveryMs = 60000;
		/// <summary>
		/// Static, so a second Launch on any instance returns at once instead of adding another
		/// pair of timers.
		/// </summary>
		static bool started;
		/// <summary>
		/// Set by RunSync while a fetch and apply is in flight, and cleared in the idle callback's
		/// finally or in TrySync's catch.
		/// </summary>
		static bool running;

		/// <summary>
		/// Raised on the main loop with a null sender, after each Apply that did not throw.
		/// </summary>
		public static event EventHandler<ChannelSyncResult> Synced;

		public void Launch (Warehouse.Presentation.MessageHandler n)
		{
			if (started)
				return;
			started = true;
			try
			{
				// Returning false at the end removes this one-shot timer, while the inner timer
				// returns true so it keeps firing every minute.
				global::GLib.Timeout.Add (FirstCheckMs, () =>
				{
					TrySync ();
					global::GLib.Timeout.Add (CheckEveryMs, () =>
					{
						TrySync ();
						return true;
					});
					return false;
				});
			}
			catch (Exception e)
			{
				ErrorHandling.LogException (e);
			}
		}

		static void TrySync ()
		{
			try
			{
				if (running || BusinessDomain.LoggedUser == null)
					return;
				ChannelConfig c = ChannelConfig.Instance;
				if (c == null || !c.SyncChannels)
					return;
				HotelChannelSettings s = HotelChannelSettings.Load ();
				if (!HotelChannelSync.IsDue (s, DateTime.Now))
					return;
				RunSync (s, null);
			}
			catch (Exception e)
			{
				// An exception can come from RunSync after it has already set running, so the flag
				// is cleared here and later ticks can try again.
				running = false;
				ErrorHandling.LogException (e);
			}
		}

		/// <summary>
		/// done gets null when another run is in flight or when Apply throws, and otherwise gets
		/// the result, always on the main loop.
		/// </summary>
		public static void RunSync (HotelChannelSettings s, Action<ChannelSyncResult> done)
		{
			if (running)
			{
				done?.Invoke (null);
				return;
			}
			running = true;
			// Falls back to user id 1 when nobody is logged in, which TrySync rules out but a
			// direct call does not.
			long uid = BusinessDomain.LoggedUser?.Id ?? 1;
			s = s ?? HotelChannelSettings.Load ();
			// Los feeds se descargan en un hilo: un canal lento o caído no debe dejar
			// el escritorio colgado.
			System.Threading.Tasks.Task.Run (() => HotelChannelSync.FetchAll (s))
				.ContinueWith (t =>
				{
					// A faulted fetch still reaches Apply with an empty list, and its base
					// exception message is added to the result's errors.
					List<ChannelFetch> fetches = t.IsFaulted ? new List<ChannelFetch> () : t.Result;
					string fault = t.IsFaulted ? t.Exception?.GetBaseException ().Message : null;
					// ContinueWith runs on a pool thread, so Apply, the event and done are moved
					// onto the GLib main loop; returning false runs the callback once.
					GLib.Idle.Add (() =>
					{
						ChannelSyncResult r = null;
						try
						{
							r = HotelChannelSync.Apply (s, fetches, uid);
							if (fault != null)
								r.Errors.Add (fault);
							if (r.Errors.Count > 0)
								ErrorHandling.LogError ("auto-sync canales: " + string.Join (" ", r.Errors));
							Synced?.Invoke (null, r);
						}
						catch (Exception e)
						{
							ErrorHandling.LogException (e);
						}
						finally
						{
							// Cleared before done runs, so a handler of done can start a new
							// RunSync.
							running = false;
						}
						done?.Invoke (r);
						return false;
					});
				});
		}
	}

	// Editar los canales de venta online (Booking.com, la web de reservas...): los enlaces
	// iCal para importar y para exportar, y el envío automático.
	public static class ChannelDialogs
	{
		/// <summary>The main menu's items the hotel's item goes after.</summary>
		public static class MenuNames
		{
			/// <summary>
			/// Re-exports the lateral menu's names so the hotel's menu item can be placed after
			/// them.
			/// </summary>
			public const string MenuKiosk = Warehouse.Presentation.LateralMenu.MenuKiosk;
			public const string MenuRetail = Warehouse.Presentation.LateralMenu.MenuRetail;
			public const string MenuSalesTouch = Warehouse.Presentation.LateralMenu.MenuSalesTouch;
		}

		/// <summary>Charges an item (the pinned ones of the settings first) to the stay of a guest in house; false when nothing was charged.</summary>
		public static bool ChargeToRoom ()
		{
			List<StayInfo> stays = HotelService.InHouse ();
			if (stays.Count == 0) {
				MessageError.ShowDialog (Warehouse.Business.Translator.GetString ("No guests currently in hotel."), ErrorSeverity.Warning);
				return false;
			}
			List<long> pinned = ChannelConfig.Instance?.GetBoardItemIdList () ?? new List<long> ();
			// Pinned ids get sort key 0 and the rest get 1, each group sorted by name; with pinned
			// id 3, item 3 comes first whatever its name.
			List<Warehouse.Business.Entities.Item> items = Warehouse.Business.Entities.Item.GetAll ().OrderBy (i => pinned.Contains (i.Id) ? 0 : 1).ThenBy (i => i.Name).ToList ();
			ComboBoxText cmbStay = new ComboBoxText { Hexpand = true, Name = "cmbStay" };
			foreach (StayInfo stay in stays)
				cmbStay.Append (stay.Id.ToString (), stay.RoomsText + " — " + stay.GuestName);
			cmbStay.Active = 0;
			ComboBoxText cmbItem = new ComboBoxText { Hexpand = true, Name = "cmbItem" };
			foreach (Warehouse.Business.Entities.Item item in items)
				cmbItem.Append (item.Id.ToString (), item.Name);
			// With no items the combo has no selection, so ActiveId does not parse and the method
			// returns false after the dialog.
			cmbItem.Active = items.Count > 0 ? 0 : -1;
			SpinButton spnQuantity = new SpinButton (1, 1000, 1) { Value = 1, Name = "spnQuantity" };
			Box box = new Box (Orientation.Vertical, 10);
			box.Append (line (Warehouse.Business.Translator.GetString ("Stay"), cmbStay));
			box.Append (line (Warehouse.Business.Translator.GetString ("Item"), cmbItem));
			box.Append (line (Warehouse.Business.Translator.GetString ("Quantity"), spnQuantity));
			if (DialogFactory.ShowCustomDialog (box, "{2}", Warehouse.Business.Translator.GetString ("Charge to room")).Run (false) != AxisDialogResult.OK ||
				!long.TryParse (cmbItem.ActiveId, out long itemId))
				return false;
			// Finds the chosen stay by the id string that was used as its combo id.
			StayInfo target = stays.First (s => s.Id.ToString () == cmbStay.ActiveId);
			try {
				long userId = BusinessDomain.LoggedUser.Id;
				// Takes the first room with a positive LocationId; if none has one, location 1 is
				// used for the sale.
				long location = target.Rooms.Select (r => r.LocationId ?? 0).FirstOrDefault (l => l > 0);
				HotelService.ChargeOrderToRoom (ResvBookingService.BuildItemSale (target.Booking.PartnerId, itemId, spnQuantity.Value, location > 0 ? location : 1, userId), target, userId);
				return true;
			} catch (InvalidOperationException ex) {
				MessageError.ShowDialog (ex.Message, ErrorSeverity.Warning);
				return false;
			}
		}

		static Box line (string text, Widget w)
		{
			return DialogFactory.LabeledRow (text, w);
		}

		/// <summary>Edits the first channel (a new one when there is none) and keeps it when accepted.</summary>
		public static void EditChannels ()
		{
			HotelChannelSettings s = HotelChannelSettings.Load ();
			// Only the first channel is edited; a new one is added to the list only when the
			// dialog is accepted.
			HotelChannel c = s.Channels.FirstOrDefault () ?? new HotelChannel ();
			if (!editChannel (s, c))
				return;
			if (!s.Channels.Contains (c))
				s.Channels.Add (c);
			s.Save ();
		}

		static bool editChannel (HotelChannelSettings s, HotelChannel c)
		{
			List<Resource> rooms = HotelService.GetRooms (false);

			Box box = new Box (Orientation.Vertical, 10);
			Entry txtName = new Entry { Hexpand = true, MaxLength = 60, Name="sm", Text = c.Name ?? string.Empty };
			box.Append (line (Warehouse.Business.Translator.GetString ("Channel"), txtName));
			AxisKeyboard.Attach (txtName, 1, true, true);
			CheckButton chk = new CheckButton { Label = Warehouse.Business.Translator.GetString ("Send automatically"), Active = c.IsActive, Name="ss" };
			box.Append (chk);

			string key = string.IsNullOrEmpty (c.Key) ? s.KeyFor (string.IsNullOrEmpty (c.Name) ? "bookingcom" : c.Name) : c.Key;
			// A null base URL selects the import-only heading, and the export labels then show
			// just the path.
			string baseUrl = GetPublicBaseUrl ();
			box.Append (lined (baseUrl != null ? Warehouse.Business.Translator.GetString ("These are the links to copy into the channel's admin panel (the channel must be able to reach this URL).") : Warehouse.Business.Translator.GetString ("Import links (published by the channel):"), true));

			// Por cada habitación: enlace de retorno y enlace de envío.
			Dictionary<long, Entry> importUrls = new Dictionary<long, Entry> ();
			// Filled in the same order as rooms, so label i in showExports belongs to rooms[i].
			List<Label> exportLabels = new List<Label> ();
			Box lista = new Box (Orientation.Vertical, 8);
			foreach (Resource room in rooms)
			{
				HotelChannelFeed existing = c.Feeds.FirstOrDefault (f => f.RoomId == room.Id);
				Entry url = new Entry { Hexpand = true, MaxLength = 1000, Name="sm" + room.Id, Text = existing?.ImportUrl ?? string.Empty, PlaceholderText = "https://www.booking.com/ical.html?..." };
				importUrls[room.Id] = url;
				lista.Append (line (room.Name + " — " + Warehouse.Business.Translator.GetString ("Bookings returned"), url));
				Label lblExport = lined (string.Empty, true);
				lblExport.Name = "ex" + room.Id;
				exportLabels.Add (lblExport);
				lista.Append (lblExport);
			}
			if (rooms.Count == 0)
				lista.Append (lined (Warehouse.Business.Translator.GetString ("There are no rooms configured (Rooms & beds)."), true));

			ScrolledWindow sw = new ScrolledWindow
			{
				Child = lista,
				MinContentHeight = 260,
				HscrollbarPolicy = PolicyType.Never
			};
			box.Append (sw);

			// The key of a channel without one depends on the typed name, so the export links are
			// rebuilt on every name change.
			Action showExports = () =>
			{
				string k = string.IsNullOrEmpty (c.Key) ? s.KeyFor (txtName.Text.Trim ().Length > 0 ? txtName.Text.Trim () : "bookingcom") : c.Key;
				for (int i = 0; i < rooms.Count; i++)
				{
					string path = HotelIcalExport.PathFor (s.ExportToken, k, rooms[i]);
					exportLabels[i].Text = Warehouse.Business.Translator.GetString ("For the import link (iCal) of this room") + ": " + (baseUrl ?? string.Empty) + path;
				}
			};
			showExports ();
			txtName.Changed += (o, e) => showExports ();

			if (DialogFactory.ShowCustomDialog (box, "{2}", string.IsNullOrEmpty (c.Name) ? Warehouse.Business.Translator.GetString ("New channel") : c.Name).Run (false) != AxisDialogResult.OK)
				return false;
			string newName = txtName.Text.Trim ();
			// An empty name shows a warning and returns false, dropping all edits.
			if (newName.Length == 0)
			{
				MessageError.ShowDialog (Warehouse.Business.Translator.GetString ("Name"), ErrorSeverity.Warning);
				return false;
			}
			foreach (var pair in importUrls)
			{
				string u = pair.Value.Text.Trim ();
				if (u.Length > 0 && !u.StartsWith ("http", StringComparison.OrdinalIgnoreCase) && !u.StartsWith ("https://", StringComparison.OrdinalIgnoreCase) && !u.StartsWith ("fw=", StringComparison.OrdinalIgnoreCase))
				{
					MessageError.ShowDialog (string.Format (Warehouse.Business.Translator.GetString ("The return link for {0} must start with http:// or https:// (paste the iCal URL)."), rooms.First (r => r.Id == pair.Key).Name), ErrorSeverity.Warning);
					return false;
				}
			}

			// The key is set only once, so later renames do not change the export paths built from
			// it.
			if (string.IsNullOrEmpty (c.Key))
				c.Key = s.KeyFor (newName);
			if (c.Name != newName && c.PartnerId <= 0)
				c.PartnerId = 0; // el nombre ya no coincide con ningún canal conocido
			c.Name = newName;
			c.IsActive = chk.Active;
			c.Kind = "ICAL";
			c.Feeds = importUrls.Where (p => p.Value.Text.Trim ().Length > 0)
				.Select (p => new HotelChannelFeed
				{
					RoomId = p.Key,
					ImportUrl = p.Value.Text.Trim ().StartsWith ("fw=", StringComparison.OrdinalIgnoreCase) ? ("https://" + p.Value.Text.Trim ().Substring ("fw=".Length)) : p.Value.Text.Trim()
				}).ToList ();
			return true;
		}

		public static string GetPublicBaseUrl()
		{
			try
			{
				// The web service's tunnel hostname: the program's address on the internet, where its export links are served.
				object service = System.Type.GetType ("AxisService.SettingsHolder, 009_AxisService")?.GetMethod ("Current")?.Invoke (null, null);
				string url = service?.GetType ().GetProperty ("TunnelHostname")?.GetValue (service) as string;
				return string.IsNullOrWhiteSpace (url) ? null : "https://" + url.Trim ().TrimEnd ('/');
			}
			catch (Exception e)
			{
				ErrorHandling.LogException (e);
				return null;
			}

		}
		static Label lined (string n,bool o=false)
		{
			// Selectable so the links can be copied; the CSS class is "info" when o is true and
			// "text" otherwise.
			Label l = new Label (n) { Xalign = 0, Wrap = true, Selectable = true, MaxWidthChars = 70, LineWrapMode = Pango.WrapMode.WordChar };
				l.AddCssClass (o?"info":"text");
			return l;
		}
	}
}
