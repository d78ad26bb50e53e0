using System;

namespace Warehouse.Data
{
	public abstract partial class DataProvider
	{
		/// <summary>
		/// The cash in the cash book before the moment: incomes less expenses (each in the default
		/// currency by its rate), at the location and in the location group of those names when given.
		/// </summary>
		public double GetCashbookBalance (DateTime date, string locationName, string locationGroupName)
		{
			return ExecuteScalar<double> ("SELECT IFNULL(SUM(cashbook.Direction * cashbook.Amount * cashbook.CurrencyRate), 0) FROM cashbook " +
				"LEFT JOIN objects ON objects.ID = cashbook.ObjectID LEFT JOIN objectsgroups ON objectsgroups.ID = objects.GroupID " +
				"WHERE cashbook.Date < @date AND (@loc IS NULL OR objects.Name = @loc) AND (@grp IS NULL OR objectsgroups.Name = @grp)",
				new DbParam ("date", date), new DbParam ("loc", locationName), new DbParam ("grp", locationGroupName));
		}
	}
}
