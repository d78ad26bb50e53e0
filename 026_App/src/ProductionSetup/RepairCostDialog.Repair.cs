using System;
using App.Text;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data;
using Warehouse.Presentation.Dialogs;

namespace ProductionSetup
{
	public partial class RepairCostDialog
	{
		/// <summary>
		/// Puts the cost typed as the purchase price of the item's document lines dated in the
		/// period (at the location, when one is chosen), then closes the dialog; without an item, a
		/// period or a valid cost nothing changes and the dialog stays open.
		/// </summary>
		void BtnRepare_Clicked (object sender, EventArgs e)
		{
			if (BusinessDomain.AppConfiguration.Mode24Hours) {
				Date = Date.Date.AddHours (spbHours.ValueAsInt).AddMinutes (spbMinutes.ValueAsInt);
				DateTo = DateTo.Date.AddHours (spbHoursTo.ValueAsInt).AddMinutes (spbMinutesTo.ValueAsInt);
			} else if (DateTo != DateTime.MinValue)
				DateTo = DateTo.Date.AddDays (1).AddTicks (-1);

			Cost = string.IsNullOrWhiteSpace (txtCost.Text) ? -1 : Number.ParseExpression (txtCost.Text);
			if (Item == null || Date == DateTime.MinValue || DateTo == DateTime.MinValue || Date > DateTo || Cost < 0) {
				MessageError.ShowDialog (Translator.GetString ("Choose the item, the period and a cost."), ErrorSeverity.Warning, null, MessageButtons.OK);
				return;
			}

			int lines = RepairCost (Item.Id, Location?.Id, Date, DateTo, Cost);
			ApplicationLogEntry.AddNew (string.Format (Translator.GetString ("Cost of {0} set to {1} on {2} lines."), Item.Name, Cost, lines));
			MessageError.ShowDialog (string.Format (Translator.GetString ("The cost was set on {0} lines."), lines), ErrorSeverity.Information, null, MessageButtons.OK);
			dlgRepareCost.Respond (Gtk.ResponseType.Ok);
		}

		/// <summary>Sets the purchase price of the item's lines in the period; the number of lines changed.</summary>
		internal static int RepairCost (long itemId, long? locationId, DateTime from, DateTime to, double cost)
		{
			return BusinessDomain.DataAccessProvider.ExecuteNonQuery ("UPDATE operations SET PriceIn = @cost WHERE GoodID = @item " +
				"AND Date >= @from AND Date <= @to AND (@loc IS NULL OR ObjectID = @loc)",
				new DbParam ("cost", cost), new DbParam ("item", itemId), new DbParam ("from", from), new DbParam ("to", to), new DbParam ("loc", locationId));
		}
	}
}
