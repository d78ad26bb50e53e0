using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using App.Text;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Data;
using Warehouse.Presentation.Dialogs;

namespace App.Export
{
	public partial class MenuLauncher
	{
		/// <summary>
		/// Global production: for each day since the last run (today on the first), what was sold of each recipe's
		/// first product at a location is produced there by the recipe (its ingredients taken, its products made),
		/// unless the product is marked for no automatic production; the day reached is kept for the next run.
		/// </summary>
		private static void A ()
		{
			ConfigEntry last = ConfigEntry.GetByName (LAST_GLOBAL_PRODUCTION, 0);
			DateTime from = last != null && DateTime.TryParse (last.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime lastDay)
				? lastDay.Date.AddDays (1) : BusinessDomain.Today;
			dates = new List<DateTime> ();
			for (DateTime day = from; day <= BusinessDomain.Today; day = day.AddDays (1))
				dates.Add (day);
			didProduction = false;
			cancelProgress = false;
			progress = new MessageProgress (Translator.GetString (StringTable.GetString36 ()), StringTable.GetString32 ());
			progress.Show ();
			ComplexRecipe [] recipes = ComplexRecipe.GetAll ();
			for (int i = 0; i < dates.Count && !cancelProgress; i++) {
				progress.Progress = i * 100.0 / dates.Count;
				didProduction |= ProduceDay (dates [i], recipes);
			}
			last ??= new ConfigEntry { Key = LAST_GLOBAL_PRODUCTION };
			last.Value = BusinessDomain.Today.ToString ("yyyy-MM-dd", CultureInfo.InvariantCulture);
			last.CommitChanges ();
			ShowProductionResult ();
		}

		/// <summary>Produces by the recipes what was sold on the day; true when something was produced.</summary>
		internal static bool ProduceDay (DateTime day, IEnumerable<ComplexRecipe> recipes)
		{
			bool produced = false;
			foreach (ComplexRecipe recipe in recipes.Where (r => r.Ingredients.Count > 0 && r.DetailsProd.Count > 0 && r.DetailsProd [0].Quantity > 0)) {
				Item product = Item.Cache.GetById (recipe.DetailsProd [0].ItemId);
				if (product == null || (product.Type & ItemType.NoAutoproduction) == ItemType.NoAutoproduction)
					continue;
				var sold = BusinessDomain.DataAccessProvider.ExecuteList<ObjectsContainer<long, double>> (
					"SELECT ObjectID AS Value1, SUM(Qtty) AS Value2 FROM operations WHERE OperType IN (@sale, @retail) AND GoodID = @item " +
					"AND Date >= @from AND Date < @to GROUP BY ObjectID", new DbParam ("sale", OperationType.Sale), new DbParam ("retail", OperationType.RetailSale),
					new DbParam ("item", product.Id), new DbParam ("from", day.Date), new DbParam ("to", day.Date.AddDays (1)));
				foreach (var location in sold.Where (s => s.Value2 > 0)) {
					double times = location.Value2 / recipe.DetailsProd [0].Quantity;
					ComplexProduction production = new ComplexProduction { LocationId = location.Value1, PartnerId = 1,
						UserId = BusinessDomain.LoggedUser?.Id ?? 1, Date = day.Date };
					foreach ((ComplexRecipeDetail line, int sign) in recipe.Ingredients.Select (l => (l, -1)).Concat (recipe.DetailsProd.Select (l => (l, 1)))) {
						Item item = Item.Cache.GetById (line.ItemId);
						if (item == null)
							continue;
						ComplexProductionDetail detail = new ComplexProductionDetail { Sign = sign };
						detail.SetItem (item);
						detail.Quantity = line.Quantity * times;
						production.Details.Add (detail);
					}
					production.Commit ();
					produced = true;
				}
			}
			return produced;
		}
	}
}
