using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Warehouse.Business;
using Warehouse.Data;
using Warehouse.Presentation.Dialogs;

namespace ProductionSetup
{
	public partial class BuildCostRecipeDialog
	{
		/// <summary>Builds the cost of the productions in the period chosen, tells how many lines it set and closes the dialog.</summary>
		void DoPostponeGate ()
		{
			int lines = BuildCostRecipe (Date, DateTo == DateTime.MinValue ? DateTime.MaxValue : DateTo.Date == DateTo ? DateTo.AddDays (1).AddTicks (-1) : DateTo, null, null);
			MessageError.ShowDialog (string.Format (Translator.GetString ("The cost of {0} produced lines was set from their ingredients."), lines),
				ErrorSeverity.Information, null, MessageButtons.OK);
			dlgBuildCostRecipe.Respond (ResponseType.Ok);
		}

		/// <summary>
		/// The cost recipe of the productions dated in the period (at the location, when given): each product line
		/// (of the groups, when given) takes as its purchase price what the production's ingredients cost, shared
		/// out by the quantity produced. The number of product lines set.
		/// </summary>
		internal static int BuildCostRecipe (DateTime from, DateTime to, long? locationId, ICollection<long> groups)
		{
			List<DbParam> parameters = new List<DbParam> { new DbParam ("type", OperationType.ComplexProducing), new DbParam ("from", from),
				new DbParam ("to", to), new DbParam ("loc", locationId) };
			string inGroups = string.Empty;
			if (groups != null) {
				List<long> ids = groups.ToList ();
				inGroups = " AND GoodID IN (SELECT ID FROM goods WHERE GroupID IN (" +
					(ids.Count == 0 ? "NULL" : string.Join (", ", ids.Select ((id, i) => "@g" + i))) + "))";
				parameters.AddRange (ids.Select ((id, i) => new DbParam ("g" + i, id)));
			}
			DataProvider provider = BusinessDomain.DataAccessProvider;
			int lines = 0;
			foreach (long production in provider.ExecuteArray<long> ("SELECT DISTINCT Acct FROM operations WHERE OperType = @type AND Date >= @from AND Date <= @to " +
				"AND (@loc IS NULL OR ObjectID = @loc)", parameters.ToArray ())) {
				DbParam [] these = parameters.Append (new DbParam ("id", production)).ToArray ();
				double cost = provider.ExecuteScalar<double> ("SELECT IFNULL(SUM(Qtty * PriceIn), 0) FROM operations WHERE OperType = @type AND Acct = @id AND Sign < 0", these);
				double made = provider.ExecuteScalar<double> ("SELECT IFNULL(SUM(Qtty), 0) FROM operations WHERE OperType = @type AND Acct = @id AND Sign > 0", these);
				if (made <= 0)
					continue;
				lines += provider.ExecuteNonQuery ("UPDATE operations SET PriceIn = @cost WHERE OperType = @type AND Acct = @id AND Sign > 0" + inGroups,
					these.Append (new DbParam ("cost", cost / made)).ToArray ());
			}
			return lines;
		}
	}
}
