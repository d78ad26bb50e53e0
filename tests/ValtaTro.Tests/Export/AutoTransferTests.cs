/*
 * Checks that an automatic transfer rule moves only the stock of its item groups from location 1
 * to another location. The test buys 6 of an item in the rule's group and 6 of an item outside it,
 * saves the rule as custom config, runs the transfer immediately, and then reads availability a
 * minute later.
 */
extern alias app026;
using System;
using app026::App.Export;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Xunit;

namespace ValtaTro.Tests.Export
{
	/// <summary>026's automatic transfers: the rules of groups moved from one location to another.</summary>
	public class AutoTransferTests : DatabaseTest
	{
		[Fact]
		public void TransferNowMovesTheStockOfTheRulesGroupsToTheTargetLocation ()
		{
			Location shop = new Location { Name = "Shop" }.CommitChanges ();
			ItemsGroup drinks = new ItemsGroup { Code = "D", Name = "Drinks" }.CommitChanges ();
			Item juice = new Item { Name = "Juice", GroupId = drinks.Id, PriceIn = 1 }.CommitChanges ();
			Item bread = new Item { Name = "Bread", PriceIn = 1 }.CommitChanges ();
			// The purchase goes to location 1, which is the rule's FromObject below.
			Purchase purchase = new Purchase { LocationId = 1, PartnerId = 1 };
			foreach (Item item in new [] { juice, bread }) {
				PurchaseDetail line = new PurchaseDetail { Quantity = 6 };
				line.SetItem (item);
				purchase.Details.Add (line);
			}
			purchase.Commit ();
			AutoTransferConfig rule = new AutoTransferConfig { FromObject = 1, ToObject = shop.Id };
			rule.AutoTransferGroups.Add (drinks.Id);
			CustomConfig.CommitChanges (new [] { rule }, "AutoTransferConfig", string.Empty, null, null);

			AutoTransferStatusWidget.TransferAt (BusinessDomain.Now);

			DateTime later = DateTime.Now.AddMinutes (1);
			// Juice, in the Drinks group, moves all 6 to the shop; bread, in no group of the rule,
			// keeps its 6 at location 1.
			Assert.Equal (0, Item.GetAvailabilityAtDate (juice.Id, 1, later));
			Assert.Equal (6, Item.GetAvailabilityAtDate (juice.Id, shop.Id, later));
			Assert.Equal (6, Item.GetAvailabilityAtDate (bread.Id, 1, later));
			// The transfer is looked up as id 1, the first transfer in the test database.
			Transfer transfer = Transfer.GetById (1);
			Assert.Equal (shop.Id, transfer.TargetLocationId);
			Assert.Equal ("Juice", Assert.Single (transfer.Details).ItemName);
		}
	}
}
