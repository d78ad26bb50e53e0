/*
 * Drives the global production run and the day-over-day cost run through their dialogs, then
 * checks the stock and cost they leave in the database. The first test gives two products a recipe
 * of 0.5 flour each, sells 4 of both, and expects only the product without NoAutoproduction to be
 * made. The second test books yesterday's production of bread from flour, saves a ProductionConfig
 * for the bread group, and presses the transfer button of the print server dialog.
 */
extern alias app026;
using System;
using System.Linq;
using app026::App.Export;
using ComplexRecipe = app026::Warehouse.Business.Operations.ComplexRecipe;
using ComplexRecipeDetail = app026::Warehouse.Business.Operations.ComplexRecipeDetail;
using ComplexProduction = app026::Warehouse.Business.Operations.ComplexProduction;
using ComplexProductionDetail = app026::Warehouse.Business.Operations.ComplexProductionDetail;
using ProductionConfig = app026::ProductionSetup.ProductionConfig;
using Gtk;
using ValtaTro.Tests.Presentation;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Presentation.Dialogs;
using Xunit;

namespace ValtaTro.Tests.Export
{
	/// <summary>026's global production (Ctrl+G): what was sold of a recipe's product is produced from its ingredients.</summary>
	public class GlobalProductionTests : DatabaseTest
	{
		[Fact]
		public void TheDaysSalesOfARecipesProductAreProducedFromItsIngredients ()
		{
			Item flour = new Item { Name = "Flour", PriceIn = 1 }.CommitChanges ();
			Item bread = new Item { Name = "Bread", PriceOut = 2 }.CommitChanges ();
			// The cake is marked NoAutoproduction, so its sales are expected to stay unproduced.
			Item cake = new Item { Name = "Cake", PriceOut = 5, Type = Warehouse.Data.ItemType.NoAutoproduction }.CommitChanges ();
			foreach (Item product in new [] { bread, cake }) {
				ComplexRecipe recipe = new ComplexRecipe { Name = product.Name };
				// Each product uses 0.5 flour per piece it makes.
				recipe.Ingredients.Add (new ComplexRecipeDetail { ItemId = flour.Id, Quantity = 0.5 });
				recipe.DetailsProd.Add (new ComplexRecipeDetail { ItemId = product.Id, Quantity = 1 });
				recipe.Commit ();
			}
			Sale sale = new Sale { LocationId = 1, PartnerId = 1, Date = DateTime.Today };
			foreach (Item item in new [] { bread, cake }) {
				SaleDetail line = new SaleDetail { Quantity = 4 };
				line.SetItem (item);
				sale.Details.Add (line);
			}
			// The sale books 4 bread and 4 cake today at location 1.
			sale.Commit ();

			// Started rather than run, because the launcher opens a dialog that the test must
			// answer.
			Gui.Start (() => MenuLauncher.RunGlobalProduction (null));
			Gui.WaitFor (() => DialogBase.TopWindow != null && Gui.Descendants (DialogBase.TopWindow).OfType<Label> ().Any (l => l.Text == "Global production finished."));
			Gui.Run (() => ((Dialog) DialogBase.TopWindow).Respond (ResponseType.Ok));

			DateTime later = DateTime.Now.AddMinutes (1);
			// Only the 4 bread are made: 4 × 0.5 = 2 flour used, bread back to 0 after its sale,
			// and cake left at -4.
			Assert.Equal (-2, Item.GetAvailabilityAtDate (flour.Id, 1, later));
			Assert.Equal (0, Item.GetAvailabilityAtDate (bread.Id, 1, later));
			Assert.Equal (-4, Item.GetAvailabilityAtDate (cake.Id, 1, later));
		}

		[Fact]
		public void TheDayOverDayCostRecipeGivesYesterdaysProductsTheCostOfTheirIngredients ()
		{
			ItemsGroup breads = new ItemsGroup { Code = "B", Name = "Breads" }.CommitChanges ();
			Item flour = new Item { Name = "Flour", PriceIn = 1.2 }.CommitChanges ();
			Item bread = new Item { Name = "Bread", GroupId = breads.Id }.CommitChanges ();
			ComplexProduction production = new ComplexProduction { LocationId = 1, PartnerId = 1, Date = DateTime.Today.AddDays (-1) };
			// Flour goes out with sign -1 and bread comes in with sign 1.
			foreach ((Item item, double quantity, int sign) in new [] { (flour, 5.0, -1), (bread, 4.0, 1) }) {
				ComplexProductionDetail line = new ComplexProductionDetail { Sign = sign };
				line.SetItem (item);
				line.Quantity = quantity;
				production.Details.Add (line);
			}
			production.Commit ();
			// The cost configuration covers the Breads group at location 1.
			ProductionConfig config = new ProductionConfig { LocationID = 1 };
			config.ItemsGroups.Add (breads.Id);
			CustomConfig.CommitChanges (new [] { config }, "ProductionConfig", string.Empty, null);

			PrintServerDialog3 dialog = Gui.Get (() => new PrintServerDialog3 ());
			Gui.Start (() => dialog.Run ());
			Gui.WaitFor (() => DialogBase.TopWindow == dialog.DialogControl);
			// Clicked through Gui.Start because the click opens a message dialog that must be
			// answered next.
			Gui.Start (() => Gui.Descendants (dialog.DialogControl).OfType<Button> ().First (b => b.Name == "btnTransferNow").Click ());
			Gui.WaitFor (() => DialogBase.TopWindow != dialog.DialogControl && DialogBase.TopWindow != null);
			Gui.Run (() => ((Dialog) DialogBase.TopWindow).Respond (ResponseType.Ok));
			Gui.Run (() => dialog.DialogControl.Respond (ResponseType.Cancel));

			// 5 flour × 1.2 = 6.0 spread over 4 bread gives 1.5 each, compared to six decimal
			// places.
			Assert.Equal (1.5, BusinessDomain.DataAccessProvider.ExecuteScalar<double> ("SELECT PriceIn FROM operations WHERE GoodID = @id",
				new Warehouse.Data.DbParam ("id", bread.Id)), 6);
		}
	}
}
