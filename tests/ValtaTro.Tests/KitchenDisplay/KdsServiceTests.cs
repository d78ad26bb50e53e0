/*
 * Saves a waiter's order for a table through WaiterService and reads it back as kitchen-display
 * tickets. It then marks one line prepared and loads the tickets again, once with prepared lines
 * hidden and once with them shown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Restaurant;
using Warehouse.Business.Restaurant.Waiter;
using Warehouse.Data;
using Xunit;

namespace ValtaTro.Tests.KitchenDisplay
{
	/// <summary>The kitchen display's tickets over the waiters' orders, in a database of its own.</summary>
	public class KdsServiceTests : DatabaseTest
	{
		[Fact]
		public void WaiterOrderLoadsAsTicketAndMarkingALinePreparedIsKept ()
		{
			Location table = new Location { Name = "Table 4" }.CommitChanges ();
			Item soup = new Item { Name = "Soup", PriceOut = 5 }.CommitChanges ();
			Item bread = new Item { Name = "Bread", PriceOut = 1 }.CommitChanges ();
			WaiterService.Save (1, new WaiterSaveRequest { TableId = table.Id, Lines = new List<WaiterLine> {
				new WaiterLine { ItemId = soup.Id, Quantity = 2, Note = "no salt" }, new WaiterLine { ItemId = bread.Id, Quantity = 1 } } }, true, WaiterOrderingMode.Office);

			KdsTicket ticket = Assert.Single (KdsService.Load (new KdsSettings ()));
			Assert.Equal ("Table 4", ticket.LocationName);
			List<KdsLine> lines = ticket.Courses.SelectMany (c => c.Lines).ToList ();
			Assert.Equal (new [] { "Soup", "Bread" }, lines.Select (l => l.ItemName));
			Assert.Equal ("no salt", lines [0].Note);
			// PendingCount counts lines, not quantities: two lines, although they hold 3 units.
			Assert.Equal (2, ticket.PendingCount);

			// Marking the soup's detail prepared refuses none of the given ids.
			Assert.Equal (0, KdsService.Mark (lines [0].OperType, new List<long> { lines [0].DetailId }, true).Refused);
			// The default settings hide prepared lines, leaving only Bread.
			Assert.Equal ("Bread", Assert.Single (Assert.Single (KdsService.Load (new KdsSettings ())).Courses.SelectMany (c => c.Lines)).ItemName);
			// With ShowPrepared the soup is back and flagged as prepared.
			KdsLine soupLine = KdsService.Load (new KdsSettings { ShowPrepared = true }) [0].Courses.SelectMany (c => c.Lines).First ();
			Assert.True (soupLine.Prepared);
			// A detail id of -1 matches no line, so that one id is refused.
			Assert.Equal (1, KdsService.Mark (KdsService.TableOrder, new List<long> { -1 }, true).Refused);
		}
	}
}
