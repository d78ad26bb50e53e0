/*
 * Exercises the hotel desk's services against a test database. Every test books through one
 * helper, moves the stay through check-in or checkout, and reads the result back through arrivals,
 * the in-house list, the rack, the folio report or occupancy counts. The constructor logs in and
 * commits one item, one partner and one room, which the tests share. The channel tests start a
 * local feed host on a free port, save channel settings and run fetch-and-apply passes. The export
 * test starts the program's web server and reads a room's calendar back over HTTP. Within each
 * test the order of steps matters, because every assertion depends on what was committed before
 * it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using HotelChannelFeeds;
using Microsoft.AspNetCore.Builder;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Business.Resv;
using Warehouse.Data;
using Warehouse.Data.Model;
using Xunit;

namespace ValtaTro.Tests.Resv
{
	/// <summary>
	/// The hotel desk's jobs through its data layer: a stay booked and checked in, a room taken,
	/// a restaurant order charged to a room, a channel's feed applied, the rack's occupancy.
	/// </summary>
	public class HotelTests : DatabaseTest
	{
		/// <summary>
		/// xUnit builds the class once per test method, so these three rows are committed afresh
		/// for every test and no test sees another test's bookings.
		/// </summary>
		private readonly Item night;
		private readonly Partner guest;
		private readonly Resource room;

		public HotelTests ()
		{
			// The assertion makes the fixture fail at once if the default administrator cannot log
			// in with an empty password, before anything is committed.
			Assert.True (BusinessDomain.LoginUser (BusinessDomain.DefaultAdminName, string.Empty));
			night = new Item { Code = "RN", Name = "Room night", PriceOut = 80 }.CommitChanges ();
			guest = new Partner { Name = "Ann Guest", Email = "ann@example.com" }.CommitChanges ();
			room = new Resource { Code = "101", Name = "Room 101", Kind = ResourceKind.HotelRoom, Capacity = 2 }.CommitChanges ();
		}

		/// <summary>
		/// Books a stay for the shared guest in one room, from arrival to arrival plus the nights,
		/// on the room-night item at 80. The other literals go in as they stand. For two nights the
		/// departure is arrival + 2 days, and the lodging comes to 2 × 80 = 160.
		/// </summary>
		private Booking Book (Resource where, DateTime arrival, int nights)
		{
			return HotelService.BookStay (BookingKind.Stay, guest.Id, new [] { where }, arrival, arrival.AddDays (nights), 2, night.Id, 80, null, 1);
		}

		[Fact]
		public void StayBookedAndCheckedInIsInHouseToday ()
		{
			// A stay that is booked but not checked in counts as today's arrival, not as in house.
			Booking booking = Book (room, DateTime.Today, 2);
			Assert.Equal (booking.Id, HotelService.Arrivals (DateTime.Today).Single ().Id);
			Assert.Empty (HotelService.InHouse ());

			// Check-in moves the stay off the arrivals list and onto the in-house list.
			ResvBookingService.SetStatus (booking, BookingStatus.CheckedIn);

			StayInfo stay = HotelService.InHouse ().Single ();
			Assert.Equal ("Room 101", stay.RoomsText);
			Assert.Equal (2, stay.Nights);
			Assert.Equal (160, stay.LodgingTotal);
			Assert.Empty (HotelService.Arrivals (DateTime.Today));
			// On the day after arrival one of the two nights has passed, so NightsConsumed gives
			// 1.
			Assert.Equal (1, HotelService.NightsConsumed (stay, DateTime.Today.AddDays (1)));
		}

		[Fact]
		public void RoomInUseRefusesAnOverlappingStay ()
		{
			DateTime arrival = DateTime.Today.AddDays (3);
			// This stay holds the nights of arrival, +1 and +2, and leaves on +3.
			Book (room, arrival, 3);

			// A stay from +2 shares the night of +2, so it is refused.
			Assert.Throws<InvalidOperationException> (() => Book (room, arrival.AddDays (2), 2));
			// Starting on +3, the first stay's departure day, shares no night and is accepted.
			Booking next = Book (room, arrival.AddDays (3), 1);
			// Moving the second stay to +1..+4 would overlap the first stay. The move is refused
			// and the stay keeps its dates.
			Assert.Throws<InvalidOperationException> (() => HotelService.ChangeDates (HotelService.Load (next.Id), arrival.AddDays (1), arrival.AddDays (4)));
			// Over the seven days from arrival, the rack shows just the two accepted stays.
			Assert.Equal (2, HotelService.LoadRack (arrival, 7).Stays.Count);
		}

		[Fact]
		public void RestaurantOrderChargedToTheRoomShowsOnTheStaysAccountAndIsBilled ()
		{
			Item dinner = new Item { Code = "D1", Name = "Dinner", PriceOut = 25 }.CommitChanges ();
			Booking booking = Book (room, DateTime.Today, 2);
			// An order of 2 dinners at 25, which makes 50.
			Sale order = ResvBookingService.BuildItemSale (0, dinner.Id, 2, 1, 1);
			// A stay that is not checked in cannot take a room charge.
			Assert.Throws<InvalidOperationException> (() => HotelService.ChargeOrderToRoom (order, HotelService.Load (booking.Id), 1));

			ResvBookingService.SetStatus (booking, BookingStatus.CheckedIn);
			HotelService.ChargeOrderToRoom (order, HotelService.InHouse ().Single (), 1);

			// The folio report shows the charge once: the item, its value of 50 and the booking's
			// code.
			DataQueryResult result = BusinessDomain.DataAccessProvider.ReportResvFolioCharges (new DataQuery ());
			LazyTableDataRow charge = result.Result.Single ();
			Assert.Equal ("Dinner", charge [Array.IndexOf (result.Columns, "ItemName")]);
			Assert.Equal (50.0, Convert.ToDouble (charge [Array.IndexOf (result.Columns, "Value")]));
			Assert.Equal (booking.Code, charge [Array.IndexOf (result.Columns, "IdentityCode")]);
			StayInfo stay = HotelService.Load (booking.Id);
			// The charge is kept apart from the lodging, so LodgingTotal stays 2 × 80 = 160.
			Assert.Equal (160, stay.LodgingTotal);

			// Settled, the stay's sale bills the lodging and the charge.
			Sale bill = ResvBookingService.BuildCheckoutSale (stay.Booking, stay.Lines, 1, 1);
			// The bill is committed first so that it has the Id that ApplyCheckout records.
			bill.Commit ();
			ResvBookingService.ApplyCheckout (stay.Booking, stay.Lines, bill.Id);
			// The bill covers 160 for lodging plus 50 for the charge, 210 in all.
			Assert.Equal (210, Sale.GetById (bill.Id).Total);
			Assert.Empty (HotelService.InHouse ());
		}

		/// <summary>A channel's feed of the room with one event of the nights from start, served by the stand-in and synced the times.</summary>
		private async Task<List<ChannelSyncResult>> SyncFeed (DateTime start, int nights, int times)
		{
			// The feed file goes in a feeds folder under the test's folder, which the host then
			// serves.
			string feeds = Path.Combine (folder, "feeds");
			Directory.CreateDirectory (feeds);
			// DTEND is exclusive for all-day events. With 3 nights from start, the feed holds
			// start, +1 and +2.
			File.WriteAllText (Path.Combine (feeds, "room101.ics"), "BEGIN:VCALENDAR\r\nVERSION:2.0\r\nBEGIN:VEVENT\r\nUID:abc-1@channel\r\n" +
				$"DTSTART;VALUE=DATE:{start:yyyyMMdd}\r\nDTEND;VALUE=DATE:{start.AddDays (nights):yyyyMMdd}\r\nSUMMARY:CLOSED - Not available\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n");
			// Port 0 lets the system pick a free port. Urls gives the bound address once the host
			// has started, and await using stops the host when the method returns.
			await using WebApplication server = HotelChannelFeedsHost.Create (["--Port", "0", "--Folder", feeds, "--Logging:LogLevel:Default", "Warning"]);
			await server.StartAsync ();

			HotelChannelSettings settings = HotelChannelSettings.Load ();
			settings.Channels.Add (new HotelChannel { Name = "Booking site", Key = settings.KeyFor ("Booking site") });
			settings.Channels [0].Feeds.Add (new HotelChannelFeed { RoomId = room.Id, ImportUrl = server.Urls.First () + "/room101.ics" });
			settings.Save ();
			// A channel that has just been added and never synced is due.
			Assert.True (HotelChannelSync.IsDue (settings, DateTime.Now));

			List<ChannelSyncResult> results = new List<ChannelSyncResult> ();
			for (int i = 0; i < times; i++) {
				// The settings are loaded again on every pass, so each pass starts from what the
				// last pass saved.
				HotelChannelSettings loaded = HotelChannelSettings.Load ();
				// Fetch and apply are synchronous calls, so they run on a pool thread while the
				// test awaits them.
				results.Add (await Task.Run (() => HotelChannelSync.Apply (loaded, HotelChannelSync.FetchAll (loaded), 1)));
			}
			return results;
		}

		[Fact]
		public async Task ChannelFeedAppliedBlocksTheNightsOnce ()
		{
			DateTime start = DateTime.Today.AddDays (5);
			List<ChannelSyncResult> results = await SyncFeed (start, 3, 2);
			Assert.All (results, r => Assert.Empty (r.Errors));
			// The first pass creates the block. The second pass meets the same event and creates
			// nothing.
			Assert.Equal (new [] { 1, 0 }, results.Select (r => r.Created));

			HotelRack rack = HotelService.LoadRack (start, 4);
			StayInfo block = Assert.Single (rack.Stays);
			Assert.True (block.IsBlock);
			// The night of start + 2 is held. The night of start + 3, the event's DTEND, is free.
			Assert.NotNull (rack.StayAt (room.Id, start.AddDays (2)));
			Assert.Null (rack.StayAt (room.Id, start.AddDays (3)));
			// A completed sync marks the channel as not due.
			Assert.False (HotelChannelSync.IsDue (HotelChannelSettings.Load (), DateTime.Now));
			Assert.Empty (HotelChannelLinks.Problems ());
		}

		[Fact]
		public async Task ChannelEventOnNightsTakenIsReportedNotBooked ()
		{
			DateTime start = DateTime.Today.AddDays (5);
			// A guest already holds the night of start + 1, which lies inside the feed's three
			// nights.
			Book (room, start.AddDays (1), 1);

			ChannelSyncResult result = (await SyncFeed (start, 3, 1)) [0];

			// The clashing event is reported once, both in the pass's errors and among the link
			// problems. Nothing is booked, so the rack holds only the guest's stay.
			Assert.Single (result.Errors);
			Assert.Equal (0, result.Created);
			Assert.Single (HotelChannelLinks.Problems ());
			Assert.Single (HotelService.LoadRack (start, 4).Stays);
		}

		[Fact]
		public async Task ExportLinkServesTheNightsTheRoomIsHeld ()
		{
			DateTime arrival = DateTime.Today.AddDays (2);
			// The room is held for three nights from arrival. The export must show those nights as
			// one event.
			Book (room, arrival, 3);
			HotelChannelSettings settings = HotelChannelSettings.Load ();
			settings.Channels.Add (new HotelChannel { Name = "Booking site", Key = settings.KeyFor ("Booking site") });
			settings.Save ();
			global::AxisService.SettingsHolder web = global::AxisService.SettingsHolder.Current ();
			web.GatewayEnabled = true;
			// Port 0 again picks a free port. Addresses then reports the address that was actually
			// bound.
			web.WebPort = 0;
			await global::AxisService.AxisWebServer.ApplyConfigurationAsync ();
			try {
				string address = global::AxisService.AxisWebServer.Addresses (global::AxisService.AxisWebServer.Port).Single ().TrimEnd ('/');
				using System.Net.Http.HttpClient http = new System.Net.Http.HttpClient ();
				string feed = await http.GetStringAsync (address + HotelIcalExport.PathFor (settings.ExportToken, settings.Channels [0].Key, room));
				Assert.Contains ($"DTSTART;VALUE=DATE:{arrival:yyyyMMdd}\r\nDTEND;VALUE=DATE:{arrival.AddDays (3):yyyyMMdd}", feed);
				// A path built with a token other than the saved export token gets 404 Not Found.
				Assert.Equal (System.Net.HttpStatusCode.NotFound,
					(await http.GetAsync (address + HotelIcalExport.PathFor ("other", settings.Channels [0].Key, room))).StatusCode);
			} finally {
				// The server is stopped even when an assertion fails, so the next test can start
				// it again.
				global::AxisService.AxisWebServer.Stop ();
			}
		}

		[Fact]
		public void OccupancyOfADayCountsGuestsRoomsNotBlocks ()
		{
			Resource second = new Resource { Code = "102", Name = "Room 102", Kind = ResourceKind.HotelRoom }.CommitChanges ();
			Resource third = new Resource { Code = "103", Name = "Room 103", Kind = ResourceKind.HotelRoom }.CommitChanges ();
			DateTime day = DateTime.Today.AddDays (1);
			// Room 101 is held from yesterday to day + 1, so on day it is occupied.
			Book (room, day.AddDays (-1), 2);
			Book (second, day.AddDays (1), 1);
			// Room 103 is blocked for the night of day only.
			HotelService.BookStay (BookingKind.Block, 0, new [] { third }, day, day.AddDays (1), 1, 0, 0, "Repairs", 1);

			HotelRack rack = HotelService.LoadRack (DateTime.Today, 7);
			// On day, 101 is occupied and 103 is blocked. The block is not counted, which gives 1.
			// On day + 1, 101 has left and 102 has arrived, which gives 1. On day + 2 no room is
			// occupied, which gives 0.
			Assert.Equal (1, HotelService.CountOccupied (rack, day));
			Assert.Equal (1, HotelService.CountOccupied (rack, day.AddDays (1)));
			Assert.Equal (0, HotelService.CountOccupied (rack, day.AddDays (2)));
		}
	}
}
