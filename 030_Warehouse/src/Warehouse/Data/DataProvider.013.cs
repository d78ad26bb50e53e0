using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Data.Model;

namespace Warehouse.Data
{
	/// <summary>
	/// The front office's queries: the shift a sale and its payments belong to, a shift's totals, stock
	/// and sales for the receipt reports (their columns named after the <see cref="DataField"/> they carry;
	/// ProductPrice is what a row's sales came to, which the reports add up; ProductImage is 1 for an item with a
	/// picture, which the reports mark).
	/// </summary>
	public partial class DataProvider
	{
		private const string ItemSalesColumns =
			"g.Code AS ProductCode, g.Name AS ProductName, g.Name AS ItemName, g.BarCode1 AS ProductBarcode1, g.Measure1 AS UnitMeasure, " +
			"SUM(o.Qtty) AS ProductQuantity, SUM(o.Qtty) AS SalesQuantity, SUM(o.Qtty * (o.PriceOut + o.VATOut)) AS ProductPrice, o.PriceOut AS OrderLinePrice, " +
			"SUM(o.Qtty * o.VATOut) AS OrderLineVATSum, SUM(o.Qtty * (o.PriceOut + o.VATOut)) AS SalesLineTotal, o.Note AS SalesNotes, " +
			"o.CurrencyRate AS SalesExchangeRate, EXISTS (SELECT 1 FROM itemimages i WHERE i.GoodID = g.ID AND i.Deleted = 0) AS ProductImage, o.ShiftID AS Shift, o.ShiftID AS SalesShifId";

		private void EnsureShiftFields ()
		{
			if (FieldsTable.Keys.Contains (DataField.Shift))
				return;
			FieldsTable.Add (DataField.Shift, "o.ShiftID");
			FieldsTable.Add (DataField.SalesShifId, "o.ShiftID");
		}

		/// <summary>The sale and its payments belong to the shift.</summary>
		public void UpdateShiftIdSaleOperationsAndPayments (long operationId, long shiftId)
		{
			ExecuteNonQuery ("UPDATE operations SET ShiftID = @shift WHERE OperType = @sale AND Acct = @id",
				new DbParam ("shift", shiftId), new DbParam ("sale", (int) OperationType.Sale), new DbParam ("id", operationId));
			ExecuteNonQuery ("UPDATE payments SET ShiftID = @shift WHERE OperType = @sale AND Acct = @id",
				new DbParam ("shift", shiftId), new DbParam ("sale", (int) OperationType.Sale), new DbParam ("id", operationId));
		}

		/// <summary>A new number for a document of the type (the next after the last).</summary>
		public long CreateNewOperationId (OperationType type, long locationId, OperationState state)
		{
			return ExecuteScalar<long> ("SELECT IFNULL(MAX(Acct), 0) + 1 FROM operations WHERE OperType = @type", new DbParam ("type", (int) type))
				+ ExecuteScalar<long> ("SELECT COUNT(*) FROM payments WHERE OperType = @type AND Acct >= (SELECT IFNULL(MAX(Acct), 0) + 1 FROM operations WHERE OperType = @type)", new DbParam ("type", (int) type));
		}

		/// <summary>Saves an advance payment: a payment of its own kind, with a number of its own when new.</summary>
		public void AddUpdateAdvancePayment (Payment payment)
		{
			if (payment.OperationId <= 0)
				payment.OperationId = ExecuteScalar<long> ("SELECT IFNULL(MAX(Acct), 0) + 1 FROM payments WHERE OperType = @type", new DbParam ("type", (int) OperationType.AdvancePayment));
			payment.OperationType = OperationType.AdvancePayment;
			AddUpdateObject ("payments", payment);
		}

		/// <summary>The lines of the partner's sales not paid in full.</summary>
		public List<T> GetItemsInDebtsByPartner<T> (long partnerId) where T : OperationDetail
		{
			List<long> unpaid = ExecuteList<Payment> (
				"SELECT o.Acct AS Acct, SUM(o.Qtty * (o.PriceOut + o.VATOut)) - IFNULL((SELECT SUM(p.Qtty) FROM payments p WHERE p.OperType = @sale AND p.Acct = o.Acct AND p.Mode = 1), 0) AS Qtty " +
				"FROM operations o WHERE o.OperType = @sale AND o.PartnerID = @partner GROUP BY o.Acct",
				new DbParam ("sale", (int) OperationType.Sale), new DbParam ("partner", partnerId))
				.Where (p => p.Quantity > 0.0001).Select (p => p.OperationId).ToList ();
			return unpaid.SelectMany (id => GetOperationDetails<T> (OperationType.Sale, id, false)).ToList ();
		}

		/// <summary>The last sales at the location, with their partner, user and total.</summary>
		public List<T> GetLastSalesPayment<T> (long locationId)
		{
			return ExecuteList<T> ("SELECT o.Acct AS Id, o.PartnerID AS PartnerId, IFNULL(p.Company, '') AS PartnerName, o.OperatorID AS UserId, " +
				"IFNULL(u.Name, '') AS UserName, o.Note AS Note, SUM(o.Qtty * (o.PriceOut + o.VATOut)) AS Total FROM operations o " +
				"LEFT JOIN partners p ON p.ID = o.PartnerID LEFT JOIN users u ON u.ID = o.OperatorID " +
				"WHERE o.OperType = @sale AND o.ObjectID = @location GROUP BY o.Acct ORDER BY o.Acct DESC LIMIT 50",
				new DbParam ("sale", (int) OperationType.Sale), new DbParam ("location", locationId));
		}

		/// <summary>The quantity of the item in stock at the location.</summary>
		public double GetItemAvailability (long itemId, long locationId)
		{
			return ExecuteScalar<double> ("SELECT IFNULL(SUM(Qtty), 0) FROM store WHERE GoodID = @item AND ObjectID = @location",
				new DbParam ("item", itemId), new DbParam ("location", locationId));
		}

		/// <summary>What was sold in the shift, by payment type.</summary>
		public List<ObjectsContainer<string, double>> GetSalesByPaymentsShift (long shiftId)
		{
			return ExecuteList<ObjectsContainer<string, double>> ("SELECT IFNULL(t.Name, '') AS Value1, SUM(p.Qtty) AS Value2 FROM payments p " +
				"LEFT JOIN paymenttypes t ON t.ID = p.Type WHERE p.ShiftID = @shift AND p.OperType = @sale AND p.Mode = 1 GROUP BY p.Type ORDER BY t.Name",
				new DbParam ("shift", shiftId), new DbParam ("sale", (int) OperationType.Sale));
		}

		/// <summary>What was sold in the shift, by the location (cash book) each payment went to.</summary>
		public List<ObjectsContainer<string, double>> GetSalesByEntityShift (long shiftId)
		{
			return ExecuteList<ObjectsContainer<string, double>> ("SELECT IFNULL(l.Name, '') AS Value1, SUM(p.Qtty) AS Value2 FROM payments p " +
				"LEFT JOIN objects l ON l.ID = CASE WHEN p.CashBookObjectID > 0 THEN p.CashBookObjectID ELSE p.ObjectID END " +
				"WHERE p.ShiftID = @shift AND p.OperType = @sale AND p.Mode = 1 GROUP BY l.ID ORDER BY l.Name",
				new DbParam ("shift", shiftId), new DbParam ("sale", (int) OperationType.Sale));
		}

		/// <summary>Paid in the shift for sales of earlier shifts (debts collected).</summary>
		public double GetChargedWithoutSaleTotalShift (long shiftId)
		{
			return ExecuteScalar<double> ("SELECT IFNULL(SUM(p.Qtty), 0) FROM payments p WHERE p.ShiftID = @shift AND p.Mode = 1 AND " +
				"(p.OperType <> @sale OR NOT EXISTS (SELECT 1 FROM operations o WHERE o.OperType = @sale AND o.Acct = p.Acct AND o.ShiftID = @shift))",
				new DbParam ("shift", shiftId), new DbParam ("sale", (int) OperationType.Sale));
		}

		/// <summary>What the shift's sales left unpaid.</summary>
		public double GetDebtsTotalShift (long shiftId)
		{
			return Math.Max (0, ExecuteScalar<double> ("SELECT IFNULL(SUM(Qtty * (PriceOut + VATOut)), 0) FROM operations WHERE ShiftID = @shift AND OperType = @sale",
				new DbParam ("shift", shiftId), new DbParam ("sale", (int) OperationType.Sale)) -
				ExecuteScalar<double> ("SELECT IFNULL(SUM(Qtty), 0) FROM payments WHERE ShiftID = @shift AND OperType = @sale AND Mode = 1",
				new DbParam ("shift", shiftId), new DbParam ("sale", (int) OperationType.Sale)));
		}

		/// <summary>The shift's sales of items kept without stock (services).</summary>
		public double GetServiceDefaultGoodShift (long shiftId)
		{
			return ExecuteScalar<double> ("SELECT IFNULL(SUM(o.Qtty * (o.PriceOut + o.VATOut)), 0) FROM operations o JOIN goods g ON g.ID = o.GoodID " +
				"WHERE o.ShiftID = @shift AND o.OperType = @sale AND (g.Type & 1) = 1",
				new DbParam ("shift", shiftId), new DbParam ("sale", (int) OperationType.Sale));
		}

		/// <summary>The discounts given in the shift's sales.</summary>
		public double GetDiscountTotalShift (long shiftId)
		{
			return ExecuteScalar<double> ("SELECT IFNULL(SUM(Qtty * (PriceOut + VATOut) * Discount / (100 - CASE WHEN Discount >= 100 THEN 0 ELSE Discount END)), 0) " +
				"FROM operations WHERE ShiftID = @shift AND OperType = @sale AND Discount > 0",
				new DbParam ("shift", shiftId), new DbParam ("sale", (int) OperationType.Sale));
		}

		/// <summary>The returns made in the shift.</summary>
		public double GetReturnsTotalShift (long shiftId)
		{
			return ExecuteScalar<double> ("SELECT IFNULL(SUM(Qtty * (PriceOut + VATOut)), 0) FROM operations WHERE ShiftID = @shift AND OperType = @return",
				new DbParam ("shift", shiftId), new DbParam ("return", (int) OperationType.SaleReturn));
		}

		/// <summary>The tips entered in the shift's cash book under the tips type.</summary>
		public double GetTipsTotalShift (long shiftId, long tipsCashbookType)
		{
			Shift shift = ExecuteObject<Shift> ("SELECT * FROM shift WHERE ID = @id", new DbParam ("id", shiftId));
			if (shift == null || tipsCashbookType <= 0)
				return 0;
			return ExecuteScalar<double> ("SELECT IFNULL(SUM(Amount), 0) FROM cashbook WHERE SubType = @type AND UserRealTime >= @open AND UserRealTime <= @close",
				new DbParam ("type", tipsCashbookType), new DbParam ("open", shift.DateTimeOpen), new DbParam ("close", shift.DateTimeClose));
		}

		/// <summary>The items sold at the location in the period, with the quantity consumed.</summary>
		public LazyListModel<T> GetConsumedItems<T> (DateTime from, DateTime till, long locationId)
		{
			return ExecuteLazyModel<T> ("SELECT g.*, SUM(o.Qtty) AS Quantity FROM operations o JOIN goods g ON g.ID = o.GoodID " +
				"WHERE o.OperType = @sale AND o.ObjectID = @location AND o.UserRealTime >= @from AND o.UserRealTime <= @till GROUP BY g.ID ORDER BY g.Name",
				new DbParam ("sale", (int) OperationType.Sale), new DbParam ("location", locationId), new DbParam ("from", from), new DbParam ("till", till));
		}

		/// <summary>
		/// The stock at the location on the date (what came in less what went out since), with the items ordered
		/// by the catalog column named (Catalog1, 2 or 3; by the first when another name is given).
		/// </summary>
		public LazyListModel<T> GetInventoryCatalogNumber<T> (DateTime date, string catalog, long locationId)
		{
			string column = new [] { "Catalog1", "Catalog2", "Catalog3" }.FirstOrDefault (c => string.Equals (c, catalog, StringComparison.OrdinalIgnoreCase)) ??
				(catalog != null && catalog.EndsWith ("3") ? "Catalog3" : catalog != null && catalog.EndsWith ("2") ? "Catalog2" : "Catalog1");
			return ExecuteLazyModel<T> ("SELECT g.*, IFNULL((SELECT SUM(s.Qtty) FROM store s WHERE s.GoodID = g.ID AND s.ObjectID = @location), 0) - " +
				"IFNULL((SELECT SUM(o.Qtty * CASE WHEN o.OperType IN (1, 7, 11) THEN 1 ELSE -1 END) FROM operations o WHERE o.GoodID = g.ID AND o.ObjectID = @location AND o.Date > @date), 0) AS Quantity " +
				$"FROM goods g WHERE g.Deleted = 0 ORDER BY g.{column}, g.Name",
				new DbParam ("location", locationId), new DbParam ("date", date));
		}

		/// <summary>The stock at the location on the date, ordered by item group.</summary>
		public LazyListModel<T> GetInventoryGroups<T> (DateTime date, long locationId)
		{
			return ExecuteLazyModel<T> ("SELECT g.*, IFNULL((SELECT SUM(s.Qtty) FROM store s WHERE s.GoodID = g.ID AND s.ObjectID = @location), 0) - " +
				"IFNULL((SELECT SUM(o.Qtty * CASE WHEN o.OperType IN (1, 7, 11) THEN 1 ELSE -1 END) FROM operations o WHERE o.GoodID = g.ID AND o.ObjectID = @location AND o.Date > @date), 0) AS Quantity " +
				"FROM goods g WHERE g.Deleted = 0 ORDER BY g.GroupID, g.Name",
				new DbParam ("location", locationId), new DbParam ("date", date));
		}

		/// <summary>The sales by item that pass the query's filters (the shift among them).</summary>
		public DataQueryResult ReportSalesByItemsReceipt (DataQuery query)
		{
			EnsureShiftFields ();
			return this.ExecuteDataQuery (query, $"SELECT {ItemSalesColumns}, IFNULL(gg.Name, '') AS CategoryName, IFNULL(gg.Name, '') AS SubcategoryName " +
				"FROM operations o JOIN goods g ON g.ID = o.GoodID LEFT JOIN goodsgroups gg ON gg.ID = g.GroupID " +
				$"WHERE o.OperType = {(int) OperationType.Sale} GROUP BY o.GoodID, o.PriceOut ORDER BY g.Name");
		}

		/// <summary>The sales by item that pass the query's filters, by the catalog (category) named, then the item.</summary>
		public DataQueryResult ReportSalesByItemsCatalogReceipt (DataQuery query, string catalog)
		{
			EnsureShiftFields ();
			string column = catalog != null && catalog.EndsWith ("3") ? "Catalog3" : catalog != null && (catalog.EndsWith ("2") || catalog.StartsWith ("Sub", StringComparison.OrdinalIgnoreCase)) ? "Catalog2" : "Catalog1";
			return this.ExecuteDataQuery (query, $"SELECT {ItemSalesColumns}, g.{column} AS CategoryName, g.{column} AS SubcategoryName " +
				"FROM operations o JOIN goods g ON g.ID = o.GoodID " +
				$"WHERE o.OperType = {(int) OperationType.Sale} GROUP BY g.{column}, o.GoodID, o.PriceOut ORDER BY g.{column}, g.Name");
		}
	}
}
