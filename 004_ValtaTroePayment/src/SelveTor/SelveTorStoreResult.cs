/*
 * Gathers the outcome, counters and warnings of syncing one store and renders them as a single
 * translated summary line, followed by one bulleted line per warning. RestaurantMode picks which
 * counters the summary shows.
 */
using System.Collections.Generic;
using System.Text;

using Warehouse.Business;

namespace ValtaTro.ePayment.SelveTor {
	/// <summary>
	/// What the synchronisation of one store did.
	/// </summary>
	public class SelveTorStoreResult {
		public string Store { get; set; } = "";
		/// <summary>
		/// When false, ToString shows only Error and the warnings, whatever the counters hold.
		/// </summary>
		public bool Ok { get; set; }
		public string Error { get; set; }
		public int ItemsSent { get; set; }
		public int ItemsCreated { get; set; }
		public int OrdersImported { get; set; }
		public int OrdersSkipped { get; set; }
		public int StockSent { get; set; }
		/// <summary>The orders go to the restaurant as requests.</summary>
		public bool RestaurantMode { get; set; }
		public int OrdersWithdrawn { get; set; }
		public int StatusesSent { get; set; }
		/// <summary>
		/// Get-only, so callers add to this one list instead of replacing it.
		/// </summary>
		public List<string> Warnings { get; } = new List<string>();

		public override string ToString() {
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			text.Append(Store).Append(": ");

			if (!Ok) {
				text.Append(Translator.GetString("Error")).Append(" - ").Append(Error);
			} else if (RestaurantMode) {
				// OrdersSkipped is left out in this mode, while withdrawn orders and sent statuses
				// are shown.
				text.AppendFormat(Translator.GetString("{0} products sent, {1} created, {2} new orders to the restaurant, {3} withdrawn, {4} statuses sent, stock of {5} products sent"), ItemsSent, ItemsCreated, OrdersImported, OrdersWithdrawn, StatusesSent, StockSent);
			} else {
				text.AppendFormat(Translator.GetString("{0} products sent, {1} created, {2} orders imported, {3} already here, stock of {4} products sent"), ItemsSent, ItemsCreated, OrdersImported, OrdersSkipped, StockSent);
			}

			// This also runs after an error, so a failed store still lists its warnings.
			foreach (string warning in Warnings) {
				text.AppendLine().Append("  • ").Append(warning);
			}
			return text.ToString();
		}
	}
}
