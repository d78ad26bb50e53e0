using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Business.Resv
{
	/// <summary>A room's import link: the iCal feed in which a channel publishes the room's bookings.</summary>
	public class HotelChannelFeed
	{
		public long RoomId { get; set; }

		public string ImportUrl { get; set; } = string.Empty;

		public DateTime? LastFetched { get; set; }

		/// <summary>Why the last fetch or apply failed; null when it went through.</summary>
		public string LastError { get; set; }
	}

	/// <summary>An online sales channel: its name, the key of its export links, its partner (the agency) and its rooms' feeds.</summary>
	public class HotelChannel
	{
		public string Name { get; set; } = string.Empty;

		public string Key { get; set; } = string.Empty;

		public bool IsActive { get; set; } = true;

		public long PartnerId { get; set; }

		public string Kind { get; set; } = "ICAL";

		public List<HotelChannelFeed> Feeds { get; set; } = new List<HotelChannelFeed> ();
	}

	/// <summary>The channels, the token of the export links and the last sync, kept as one row of resvchannelsettings.</summary>
	public class HotelChannelSettings
	{
		public string ExportToken { get; set; }

		public DateTime? LastSync { get; set; }

		/// <summary>The minutes between two automatic syncs.</summary>
		public int SyncMinutes { get; set; } = 15;

		public List<HotelChannel> Channels { get; set; } = new List<HotelChannel> ();

		public static HotelChannelSettings Load ()
		{
			string data = BusinessDomain.DataAccessProvider.ExecuteScalar<string> ("SELECT Data FROM resvchannelsettings WHERE ID = 1");
			HotelChannelSettings settings = string.IsNullOrEmpty (data) ? new HotelChannelSettings () : JsonConvert.DeserializeObject<HotelChannelSettings> (data);
			if (string.IsNullOrEmpty (settings.ExportToken)) {
				settings.ExportToken = Guid.NewGuid ().ToString ("N");
				settings.Save ();
			}
			return settings;
		}

		public void Save ()
		{
			BusinessDomain.DataAccessProvider.ExecuteNonQuery ("INSERT OR REPLACE INTO resvchannelsettings (ID, Data) VALUES (1, @data)",
				new DbParam ("data", JsonConvert.SerializeObject (this)));
		}

		/// <summary>A key for the channel's name: its letters and digits in lower case, numbered when another channel has it.</summary>
		public string KeyFor (string name)
		{
			string key = new string ((name ?? string.Empty).ToLowerInvariant ().Where (char.IsLetterOrDigit).ToArray ());
			if (key.Length == 0)
				key = "channel";
			string unique = key;
			for (int i = 2; Channels.Any (c => c.Key == unique); i++)
				unique = key + i;
			return unique;
		}
	}

	/// <summary>What one feed's download gave: the calendar's text, or the error.</summary>
	public class ChannelFetch
	{
		public HotelChannel Channel { get; set; }

		public HotelChannelFeed Feed { get; set; }

		public string Text { get; set; }

		public string Error { get; set; }
	}

	public class ChannelSyncResult
	{
		public List<string> Errors { get; } = new List<string> ();

		public int Created { get; set; }

		public int Changed { get; set; }

		public int Cancelled { get; set; }
	}

	/// <summary>Which booking of the desk an event (UID) of a channel's feed of a room became.</summary>
	public class HotelChannelBooking : DbEntity<HotelChannelBooking>
	{
		protected override string TableName => "resvchannelbookings";

		[DbColumn ("ChannelKey")]
		public string ChannelKey { get; set; } = string.Empty;

		[DbColumn ("RoomID")]
		public long RoomId { get; set; }

		[DbColumn ("Uid")]
		public string Uid { get; set; } = string.Empty;

		[DbColumn ("BookingID")]
		public long BookingId { get; set; }

		public static List<HotelChannelBooking> GetForFeed (string channelKey, long roomId)
		{
			return Load ("ChannelKey = @key AND RoomID = @room", new DbParam ("key", channelKey), new DbParam ("room", roomId));
		}
	}

	/// <summary>
	/// The channels' iCal feeds into the rack: each event of a room's feed (UID, DTSTART, DTEND,
	/// SUMMARY) becomes a block of the room for its nights, once; an event moved moves its block, and
	/// a future event gone from the feed cancels it.
	/// </summary>
	public static class HotelChannelSync
	{
		private static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds (30) };

		public static bool IsDue (HotelChannelSettings settings, DateTime now)
		{
			return settings.Channels.Any (c => c.IsActive && c.Feeds.Any (f => !string.IsNullOrWhiteSpace (f.ImportUrl))) &&
				(settings.LastSync == null || now - settings.LastSync.Value >= TimeSpan.FromMinutes (Math.Max (1, settings.SyncMinutes)));
		}

		/// <summary>Downloads the feeds of the active channels (off the GTK loop: it waits for the network).</summary>
		public static List<ChannelFetch> FetchAll (HotelChannelSettings settings)
		{
			List<ChannelFetch> fetches = new List<ChannelFetch> ();
			foreach (HotelChannel channel in settings.Channels.Where (c => c.IsActive))
				foreach (HotelChannelFeed feed in channel.Feeds.Where (f => !string.IsNullOrWhiteSpace (f.ImportUrl))) {
					ChannelFetch fetch = new ChannelFetch { Channel = channel, Feed = feed };
					try {
						fetch.Text = http.GetStringAsync (feed.ImportUrl.Trim ()).GetAwaiter ().GetResult ();
					} catch (Exception ex) when (ex is HttpRequestException || ex is System.Threading.Tasks.TaskCanceledException || ex is UriFormatException || ex is InvalidOperationException) {
						fetch.Error = ex.Message;
					}
					fetches.Add (fetch);
				}
			return fetches;
		}

		/// <summary>Writes the downloaded feeds into the rack as blocks and saves the settings with each feed's outcome.</summary>
		public static ChannelSyncResult Apply (HotelChannelSettings settings, List<ChannelFetch> fetches, long userId)
		{
			ChannelSyncResult result = new ChannelSyncResult ();
			DateTime today = BusinessDomain.Today;
			foreach (ChannelFetch fetch in fetches) {
				HotelChannelFeed feed = settings.Channels.Where (c => c.Key == fetch.Channel.Key).SelectMany (c => c.Feeds)
					.FirstOrDefault (f => f.RoomId == fetch.Feed.RoomId) ?? fetch.Feed;
				Resource room = Resource.GetById (feed.RoomId);
				string error = fetch.Error ?? (room == null ? Translator.GetString ("The room of the link was not found.") : null);
				if (error == null)
					error = ApplyFeed (fetch.Channel, room, ParseEvents (fetch.Text), today, userId, result);
				feed.LastError = error;
				if (error != null)
					result.Errors.Add (fetch.Channel.Name + " / " + (room?.Name ?? feed.RoomId.ToString ()) + ": " + error);
				else
					feed.LastFetched = BusinessDomain.Now;
			}
			settings.LastSync = BusinessDomain.Now;
			settings.Save ();
			return result;
		}

		private static string ApplyFeed (HotelChannel channel, Resource room, List<(string uid, DateTime start, DateTime end, string summary)> events,
			DateTime today, long userId, ChannelSyncResult result)
		{
			List<string> refused = new List<string> ();
			List<HotelChannelBooking> known = HotelChannelBooking.GetForFeed (channel.Key, room.Id);
			foreach (var ev in events.Where (e => e.end > today)) {
				HotelChannelBooking link = known.FirstOrDefault (k => k.Uid == ev.uid);
				StayInfo stay = link == null ? null : HotelService.Load (link.BookingId);
				try {
					if (stay == null) {
						Booking block = HotelService.BookStay (BookingKind.Block, channel.PartnerId, new [] { room }, ev.start, ev.end, 1, 0, 0,
							string.IsNullOrWhiteSpace (ev.summary) ? channel.Name : channel.Name + ": " + ev.summary, userId);
						new HotelChannelBooking { ChannelKey = channel.Key, RoomId = room.Id, Uid = ev.uid, BookingId = block.Id }.CommitChanges ();
						result.Created++;
					} else if (stay.IsActive && (stay.ArrivalDay != ev.start || stay.DepartureDay != ev.end)) {
						HotelService.ChangeDates (stay, ev.start, ev.end);
						result.Changed++;
					}
				} catch (InvalidOperationException ex) {
					refused.Add (ex.Message);
				}
			}
			foreach (HotelChannelBooking link in known.Where (k => events.All (e => e.uid != k.Uid))) {
				Booking booking = Booking.GetById (link.BookingId);
				if (booking != null && booking.IsEditable && booking.EndDate.Date > today) {
					booking.Status = BookingStatus.Cancelled;
					booking.CommitChanges ();
					result.Cancelled++;
				}
			}
			return refused.Count == 0 ? null : string.Join (" ", refused);
		}

		/// <summary>The events of an iCal text: UID, the first and the day after the last night (dates), SUMMARY.</summary>
		public static List<(string uid, DateTime start, DateTime end, string summary)> ParseEvents (string text)
		{
			var events = new List<(string, DateTime, DateTime, string)> ();
			// Folded lines go on with a space or tab at the start of the next.
			string unfolded = (text ?? string.Empty).Replace ("\r\n", "\n").Replace ("\n ", string.Empty).Replace ("\n\t", string.Empty);
			Dictionary<string, string> ev = null;
			foreach (string line in unfolded.Split ('\n')) {
				string trimmed = line.Trim ();
				if (trimmed == "BEGIN:VEVENT") {
					ev = new Dictionary<string, string> ();
				} else if (trimmed == "END:VEVENT" && ev != null) {
					if (ev.TryGetValue ("DTSTART", out string start) && TryDate (start, out DateTime from)) {
						DateTime to = ev.TryGetValue ("DTEND", out string end) && TryDate (end, out DateTime e) ? e : from.AddDays (1);
						ev.TryGetValue ("UID", out string uid);
						ev.TryGetValue ("SUMMARY", out string summary);
						events.Add ((string.IsNullOrEmpty (uid) ? from.ToString ("yyyyMMdd") + "-" + to.ToString ("yyyyMMdd") : uid, from, to, summary?.Replace ("\\,", ",")));
					}
					ev = null;
				} else if (ev != null) {
					int colon = trimmed.IndexOf (':');
					if (colon > 0)
						ev [trimmed.Substring (0, colon).Split (';') [0].ToUpperInvariant ()] = trimmed.Substring (colon + 1);
				}
			}
			return events;
		}

		private static bool TryDate (string value, out DateTime date)
		{
			return DateTime.TryParseExact (value.Length >= 8 ? value.Substring (0, 8) : value, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
		}
	}

	/// <summary>A room's link that failed at the last sync.</summary>
	public class HotelChannelLink
	{
		public string Channel { get; set; }

		public long RoomId { get; set; }

		public string ImportUrl { get; set; }

		public string Error { get; set; }
	}

	public static class HotelChannelLinks
	{
		/// <summary>The links of the active channels whose last sync failed.</summary>
		public static List<HotelChannelLink> Problems ()
		{
			return HotelChannelSettings.Load ().Channels.Where (c => c.IsActive)
				.SelectMany (c => c.Feeds.Where (f => !string.IsNullOrEmpty (f.LastError))
					.Select (f => new HotelChannelLink { Channel = c.Name, RoomId = f.RoomId, ImportUrl = f.ImportUrl, Error = f.LastError }))
				.ToList ();
		}
	}

	/// <summary>The export links the channels read a room's stays from.</summary>
	public static class HotelIcalExport
	{
		/// <summary>The path (after the program's public address) of the room's export feed for the channel.</summary>
		public static string PathFor (string token, string channelKey, Resource room)
		{
			return "/hotel/ical/" + Uri.EscapeDataString (token ?? string.Empty) + "/" + Uri.EscapeDataString (channelKey ?? string.Empty) + "/" + room.Id + ".ics";
		}

		/// <summary>
		/// The feed behind that path: the nights the room is held from today on (stays and blocks) as all-day
		/// events; null when the token, the channel or the room is not known.
		/// </summary>
		public static string Feed (string token, string channelKey, long roomId)
		{
			HotelChannelSettings settings = HotelChannelSettings.Load ();
			if (string.IsNullOrEmpty (token) || token != settings.ExportToken || settings.Channels.All (c => c.Key != channelKey) ||
				HotelService.GetRooms (true).All (r => r.Id != roomId))
				return null;
			System.Text.StringBuilder ical = new System.Text.StringBuilder ("BEGIN:VCALENDAR\r\nVERSION:2.0\r\nPRODID:-//" + DataHelper.ProductName + "//Hotel//EN\r\n");
			foreach (StayInfo stay in HotelService.LoadRack (DateTime.Today, 366).Stays.Where (s => s.IsActive))
				foreach (BookingLine line in stay.LodgingLines.Where (l => l.ResourceId == roomId && l.EndDate.Date > DateTime.Today))
					ical.Append ("BEGIN:VEVENT\r\nUID:" + stay.Booking.Code + "-" + line.Id + "@" + DataHelper.ProductName +
						"\r\nDTSTART;VALUE=DATE:" + line.StartDate.ToString ("yyyyMMdd", CultureInfo.InvariantCulture) +
						"\r\nDTEND;VALUE=DATE:" + line.EndDate.ToString ("yyyyMMdd", CultureInfo.InvariantCulture) +
						"\r\nSUMMARY:CLOSED - Not available\r\nEND:VEVENT\r\n");
			return ical.Append ("END:VCALENDAR\r\n").ToString ();
		}
	}
}
