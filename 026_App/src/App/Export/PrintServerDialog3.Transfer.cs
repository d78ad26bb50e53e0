using System;
using ProductionSetup;
using Warehouse.Business;
using Warehouse.Presentation.Dialogs;

namespace App.Export
{
	public partial class PrintServerDialog3
	{
		/// <summary>
		/// The day-over-day cost recipe now: for each row, the productions of the day before at its location take
		/// the cost of their ingredients on the products of its groups.
		/// </summary>
		void TransferNowClicked (object sender, EventArgs e)
		{
			DateTime today = BusinessDomain.Today;
			int lines = 0;
			foreach (ProductionConfig config in invertedProductionConfig)
				lines += BuildCostRecipeDialog.BuildCostRecipe (today.AddDays (-1), today.AddTicks (-1), config.LocationID, config.ItemsGroups);
			MessageError.ShowDialog (string.Format (Translator.GetString ("The cost of {0} produced lines was set from their ingredients."), lines),
				ErrorSeverity.Information, null, MessageButtons.OK);
		}
	}
}
