/*
 * Runs custom reports over a test database holding two items and four sales, all made at the same
 * time of day: three this month and one a year ago. The tests build and run a custom query
 * directly, create definitions from the stock templates and run them, and save and reload
 * definitions. Each check compares totals that follow from the seeded sales. Rows turns a result
 * into name-to-values pairs for these checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Warehouse.Business;
using Warehouse.Business.Reporting;
using Warehouse.Data;
using Warehouse.Data.Model;
using Warehouse.Reports;
using Xunit;

namespace ValtaTro.Tests.Reports
{
	/// <summary>The custom reports of 029 over a database of their own with a few sales.</summary>
	public class CustomReportsTests : DatabaseTest
	{
		public CustomReportsTests ()
		{
			DataProvider db = BusinessDomain.DataAccessProvider;
			db.ExecuteNonQuery ("INSERT INTO goods (Name) VALUES ('Coffee'), ('Tea')");
			// Every sale has a PriceIn of 1, and all dates come from one reading of now, so the
			// four sales share an hour of day. The margin and hour tests rely on both facts.
			DateTime now = BusinessDomain.Now;
			// Coffee 3 x 2.5 and 1 x 2.5, Tea 2 x 1.5 this month; a Coffee sale of last year.
			foreach ((int acct, long good, double qtty, double price, DateTime date) in new [] {
				(1, 1L, 3.0, 2.5, now), (2, 2L, 2.0, 1.5, now), (3, 1L, 1.0, 2.5, now), (4, 1L, 5.0, 2.5, now.AddYears (-1)) })
				db.ExecuteNonQuery ("INSERT INTO operations (OperType, Acct, ObjectID, GoodID, Qtty, PriceIn, PriceOut, Date, UserRealTime) " +
					"VALUES (@type, @acct, 1, @good, @qtty, 1, @price, @date, @date)",
					new DbParam ("type", (int) OperationType.Sales), new DbParam ("acct", acct), new DbParam ("good", good),
					new DbParam ("qtty", qtty), new DbParam ("price", price), new DbParam ("date", date.ToString ("yyyy-MM-dd HH:mm:ss")));
		}

		/// <summary>
		/// Keys each row by its first column and converts the remaining columns to doubles; a name
		/// appearing in two rows makes ToDictionary throw.
		/// </summary>
		private static Dictionary<string, double []> Rows (DataQueryResult result)
		{
			return result.Result.ToDictionary (r => (string) r [0], r => r.Values.Skip (1).Select (Convert.ToDouble).ToArray ());
		}

		[Fact]
		public void BuildSqlGroupsByThePlainColumnsAndRuns ()
		{
			CustomQueryDefinition query = new CustomQueryDefinition {
				SourceId = "operations",
				Columns = { new CustomQueryColumn (DataField.ItemName), new CustomQueryColumn (DataField.ReportValueOperationItemQuantity, CustomQueryAggregate.Sum) }
			};
			CustomQueryReport report = new CustomQueryReport (query);

			string sql = report.BuildSql ();
			// A plain column goes into GROUP BY, while an aggregated one appears only in the
			// select list.
			Assert.StartsWith ("SELECT goods.Name AS ItemName, SUM(operations.Qtty) AS ReportValueOperationItemQuantity FROM ", sql);
			Assert.EndsWith (" GROUP BY goods.Name", sql);
			Dictionary<string, double []> rows = Rows (report.ExecuteReport (false));
			// There is no date filter here, so Coffee sums all three of its sales: 3 + 1 + 5 = 9.
			Assert.Equal (new [] { 9.0 }, rows ["Coffee"]);
			Assert.Equal (new [] { 2.0 }, rows ["Tea"]);
		}

		[Fact]
		public void DefinitionSavesAndLoadsBack ()
		{
			CustomReportDefinition definition = CustomReportTemplates.All.First (t => t.Name () == "Sales by item group").Create ("Groups");
			definition.AskFilters = false;
			definition.Save ();

			CustomReportDefinition loaded = CustomReportDefinition.GetAll (true).Single ();
			Assert.Equal (definition.Id, loaded.Id);
			Assert.Equal ("Groups", loaded.Name);
			Assert.False (loaded.AskFilters);
			Assert.True (loaded.IsCustomQuery);
			Assert.Equal (definition.CustomQuery.Columns.Select (c => c.Field + c.Aggregate), loaded.CustomQuery.Columns.Select (c => c.Field + c.Aggregate));
			DataFilter period = loaded.Query.Filters.Single (f => f.FilteredFields.Single ().StrongField == DataField.ReportValueOperationDate);
			Assert.Equal (DataFilterLogic.InRange, period.Logic);
			// The period filter starts on the first day of the current month.
			Assert.Equal (new DateTime (BusinessDomain.Now.Year, BusinessDomain.Now.Month, 1), period.Values [0]);
		}

		[Fact]
		public void TemplateTotalsTheSalesOfThisMonth ()
		{
			CustomReportDefinition definition = CustomReportTemplates.All.First (t => t.Name () == "Best-selling items").Create ("Items");

			Dictionary<string, double []> rows = Rows (new CustomReportQuery (definition).ExecuteReport (true));
			// Only this month counts: Coffee sold 3 + 1 = 4 for 4 x 2.5 = 10, and Tea sold 2 for 2
			// x 1.5 = 3.
			Assert.Equal (new [] { 4.0, 10.0 }, rows ["Coffee"]);
			Assert.Equal (new [] { 2.0, 3.0 }, rows ["Tea"]);
		}

		[Fact]
		public void SalesTemplateLeavesOutAPurchaseOrder ()
		{
			// A purchase order for 12 Coffee this month, which must not change the totals checked
			// below.
			BusinessDomain.DataAccessProvider.ExecuteNonQuery ("INSERT INTO operations (OperType, Acct, ObjectID, GoodID, Qtty, PriceIn, PriceOut, Date, UserRealTime) " +
				"VALUES (@type, 1, 1, 1, 12, 1, 2.5, @date, @date)", new DbParam ("type", (int) OperationType.PurchaseOrder),
				new DbParam ("date", BusinessDomain.Now.ToString ("yyyy-MM-dd HH:mm:ss")));
			CustomReportDefinition definition = CustomReportTemplates.All.First (t => t.Name () == "Best-selling items").Create ("Items");

			Dictionary<string, double []> rows = Rows (new CustomReportQuery (definition).ExecuteReport (true));
			Assert.Equal (new [] { 4.0, 10.0 }, rows ["Coffee"]);
		}

		[Fact]
		public void PaymentTemplateLeavesOutAPurchasesPayment ()
		{
			// One sales payment of 10 and one purchase payment of 7, both dated now.
			foreach ((OperationType type, double amount) in new [] { (OperationType.Sales, 10.0), (OperationType.Purchase, 7.0) })
				BusinessDomain.DataAccessProvider.ExecuteNonQuery ("INSERT INTO payments (Acct, OperType, Qtty, Mode, Sign, Date, Type, UserRealTime) " +
					"VALUES (1, @type, @amount, 1, 1, @date, 1, @date)", new DbParam ("type", (int) type), new DbParam ("amount", amount),
					new DbParam ("date", BusinessDomain.Now.ToString ("yyyy-MM-dd HH:mm:ss")));
			CustomReportDefinition definition = CustomReportTemplates.All.First (t => t.Name () == "Collections by payment type and day").Create ("Collections");

			LazyTableDataRow row = Assert.Single (new CustomReportQuery (definition).ExecuteReport (true).Result);
			// Only the sales payment remains, with its amount in the third column.
			Assert.Equal (10.0, Convert.ToDouble (row [2]));
		}

		[Fact]
		public void MarginPercentIsThePercentOfTheTotalsNotASumOfLinePercents ()
		{
			CustomReportDefinition definition = CustomReportTemplates.All.First (t => t.Name () == "Margin by item").Create ("Margin");

			Dictionary<string, double []> rows = Rows (new CustomReportQuery (definition).ExecuteReport (true));
			// Coffee sells for 10 against a cost of 4, so its margin of 6 is 60 percent; Tea's
			// margin of 1 on 3 is a third. Adding the two Coffee line percents would give 60 + 60
			// = 120 instead.
			Assert.Equal (60, rows ["Coffee"] [3], 6);
			Assert.Equal (100 / 3.0, rows ["Tea"] [3], 6);
		}

		[Fact]
		public void OperationHourGroupsByTheTimeOfTheOperation ()
		{
			CustomQueryDefinition query = new CustomQueryDefinition {
				SourceId = "operations",
				Columns = { new CustomQueryColumn (DataField.CustomQueryOperationHour), new CustomQueryColumn (DataField.ReportValueOperationItemQuantity, CustomQueryAggregate.Sum) }
			};
			// Reads from the database itself the hour that all the sales share.
			int hour = BusinessDomain.DataAccessProvider.ExecuteScalar<int> ("SELECT CAST(strftime('%H', MIN(UserRealTime)) AS INTEGER) FROM operations");

			LazyTableDataRow row = Assert.Single (new CustomQueryReport (query).ExecuteReport (false).Result);
			Assert.Equal (hour, Convert.ToInt32 (row [0]));
			// All four sales fall in the same hour, so one row totals 3 + 2 + 1 + 5 = 11.
			Assert.Equal (11.0, Convert.ToDouble (row [1]));
		}

		[Fact]
		public void UnreadableDefinitionsFileIsKeptAsideBeforeTheNextSave ()
		{
			// The flag is reset in finally, so later tests run with it off again.
			DataHelper.StandardDBNoExtraTables = true;
			try {
				CustomReportTemplates.All.First (t => t.Name () == "Best-selling items").Create ("A").Save ();
				string file = Path.Combine (folder, CustomReportDefinition.Category + StoragePaths.ConfigFileSufix + ".xml");
				// Once overwritten with broken XML, the file yields no definitions.
				File.WriteAllText (file, "<broken");
				Assert.Empty (CustomReportDefinition.GetAll (true));

				CustomReportTemplates.All.First (t => t.Name () == "Best-selling items").Create ("B").Save ();
				// The next save keeps the broken content in a .bak file beside it, and both A and
				// B load afterwards.
				Assert.Equal ("<broken", File.ReadAllText (file + ".bak"));
				Assert.Equal (new [] { "A", "B" }, CustomReportDefinition.GetAll (true).Select (d => d.Name));
			} finally {
				DataHelper.StandardDBNoExtraTables = false;
			}
		}
	}
}
