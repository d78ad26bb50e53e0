// The values of this table were written from its callers (028_Buffers): the words of labels, log lines and
// receipts, keys and form names that only have to match themselves, separators, and the SQL of InventoryQueries
// (its stock models and its stock close), written from the columns and parameters it binds and reads.
namespace App.Text
{
	/// <summary>
	/// Every member returns a fixed literal and takes no arguments. Texts that repeat, such as
	/// Original or Receipt, stay separate keys, so one can change without the others.
	/// </summary>
	internal static class StringTable
	{
		// Cash order form (ReceiptDocument).
		internal static string GetString1 () => "No.";
		internal static string GetString2 () => "Date";
		internal static string GetString3 () => ": ";
		internal static string GetString4 () => "Company";
		internal static string GetString10 () => "For";
		internal static string GetString11 () => "Amount";
		internal static string GetString14 () => "(";
		internal static string GetString15 () => "Signature";
		internal static string GetString16 () => ")";
		internal static string GetString17 () => "Seal";
		internal static string GetString20 () => "Cash receipt";
		internal static string GetString22 () => "Head accountant";
		internal static string GetString23 () => "";
		internal static string GetString24 () => "Cashier";
		internal static string GetString25 () => "Cash order";
		internal static string GetString26 () => "Cash order";
		internal static string GetString27 () => "Original";
		internal static string GetString28 () => "CashOrder";

		// Consignments.
		internal static string GetString29 () => "No consignment found for document ";
		/// <summary>
		/// With GetString29, a number, this text and another number, the message reads, for
		/// example, "No consignment found for document 12, referenced document 7".
		/// </summary>
		internal static string GetString30 () => ", referenced document ";
		internal static string GetString31 () => "Consignment line of item 489";
		internal static string GetString32 () => "All";
		internal static string GetString33 () => "Consignment";
		internal static string GetString34 () => "ConsignmentReceipt";
		internal static string GetString35 () => "Consignment note";
		internal static string GetString36 () => "Consignment return";
		internal static string GetString37 () => "ConsignmentReturnReceipt";
		internal static string GetString38 () => "Consignment return note";
		internal static string GetString39 () => "Receipt";
		internal static string GetString40 () => "Receipt";
		internal static string GetString41 () => "Original";

		// Sales, purchases and returns.
		internal static string GetString42 () => "Sale {0} of {1} deleted";
		/// <summary>
		/// {0} and {1} are string.Format placeholders, so a caller must pass two arguments or
		/// Format throws a FormatException. The same holds for the other deleted and edited texts.
		/// </summary>
		internal static string GetString43 () => "Sale {0} of {1} edited";
		internal static string GetString44 () => "Sale";
		internal static string GetString45 () => "SaleReceipt2";
		internal static string GetString46 () => "Sale receipt";
		internal static string GetString49 () => "Purchase";
		internal static string GetString50 () => "PurchaseReceipt";
		internal static string GetString51 () => "Goods received note";
		internal static string GetString52 () => "Document {0} of {1} deleted";
		internal static string GetString53 () => "Document {0} of {1} edited";
		/// <summary>
		/// Has a single placeholder, so one argument fills it and any extra ones are ignored by
		/// string.Format.
		/// </summary>
		internal static string GetString54 () => "Payment of document {0}";
		internal static string GetString55 () => "Receipt";
		internal static string GetString56 () => "SupplierReturnReceipt";
		internal static string GetString57 () => "Original";

		// Label fields of an inventory adjustment (LabelDataSource).
		internal static string GetString58 () => "DocumentNumber";
		internal static string GetString59 () => "DocumentDate";
		/// <summary>
		/// A custom date format: a four-digit year, then month and day with two digits each, joined
		/// by literal hyphens whatever the culture.
		/// </summary>
		internal static string GetString60 () => "yyyy-MM-dd";
		internal static string GetString61 () => "SupplierName";
		internal static string GetString62 () => "SupplierContact";
		internal static string GetString6 () => "SupplierAddress";
		internal static string GetString63 () => "SupplierCity";
		internal static string GetString64 () => "SupplierPhone";
		internal static string GetString65 () => "SupplierEmail";
		internal static string GetString66 () => "LineCount";
		internal static string GetString67 () => "Note";
		internal static string GetString68 () => "Company";

		// Inventory adjustments and location transfers.
		internal static string GetString69 () => "Inventory adjustment {0} of {1} deleted";
		internal static string GetString70 () => "Inventory adjustment {0} of {1} edited";
		internal static string GetString71 () => "Inventory adjustment";
		internal static string GetString72 () => "InventoryAdjustmentReceipt";
		internal static string GetString73 () => "Adjustment note";
		internal static string GetString74 () => "SaleReceipt";
		internal static string GetString75 () => "|";
		internal static string GetString76 () => "|";
		internal static string GetString77 () => "Transfer {0} of {1} deleted";
		internal static string GetString78 () => "Transfer {0} of {1} edited";
		internal static string GetString79 () => "Location transfer";
		internal static string GetString80 () => "LocationTransferReceipt";
		internal static string GetString81 () => "Transfer note";
		internal static string GetString82 () => "Purchase return {0} of {1} deleted";
		internal static string GetString83 () => "Purchase return {0} of {1} edited";
		internal static string GetString84 () => "Purchase return";
		internal static string GetString85 () => "PurchaseReturnReceipt";
		internal static string GetString86 () => "Return note";

		// InventoryQueries: the stock of the locations.
		internal static string StringAt450 () => "SELECT store.ObjectID AS ";
		internal static string GetString119 () => ", store.GoodID AS ";
		internal static string GetString120 () => ", objects.Name AS ";
		internal static string GetString121 () => ", goods.Name AS ";
		internal static string GetString122 () => ", store.LotID AS ";
		internal static string GetString123 () => ", store.Lot AS ";
		internal static string GetString124 () => ", store.Qtty AS ";
		/// <summary>
		/// The value column is quantity times price, so 3 at 2.5 gives 7.5.
		/// </summary>
		internal static string GetString125 () => ", store.Qtty * store.Price AS ";
		internal static string GetString126 () => ", store.Price AS PriceIn";
		internal static string GetString127 () => " FROM store JOIN objects ON objects.ID = store.ObjectID JOIN goods ON goods.ID = store.GoodID";
		/// <summary>
		/// Lines whose quantity is within 0.0005 of zero, in either sign, are left out: 0.0004 and
		/// -0.0004 go, while 0.001 stays.
		/// </summary>
		internal static string GetString128 () => " WHERE ABS(store.Qtty) > 0.0005";
		internal static string GetString129 () => " ORDER BY objects.Name, goods.Name";
		/// <summary>
		/// string.Format puts the select list in {0} and the whole condition in {1}, so the
		/// condition must not bring its own WHERE.
		/// </summary>
		internal static string StringAt451 () => "SELECT {0} FROM store JOIN goods ON goods.ID = store.GoodID WHERE {1}";
		/// <summary>
		/// {0} follows "1 = 1", so each added condition must begin with AND, and with none every
		/// store row is listed. {1} to {7} are the column aliases.
		/// </summary>
		internal static string StringAt452 () => "SELECT store.ObjectID AS {1}, store.GoodID AS {2}, store.Price AS {3}, store.LotID AS {4}, store.Lot AS {5}, " +
			"store.Qtty AS {6}, store.Qtty * store.Price AS {7} FROM store WHERE 1 = 1{0} ORDER BY store.ObjectID, store.GoodID";
		/// <summary>
		/// Summing Sign * Qtty per good and location gives the stock. Receipts of 10 and 4 with
		/// Sign 1 and a sale of 3 with Sign -1 give 11.
		/// </summary>
		internal static string StringAt453 () => "SELECT GoodID AS Value1, SUM(Sign * Qtty) AS Value2, ObjectID AS Value3 FROM operations WHERE ";
		internal static string GetString192 () => "Date <= @Date";
		/// <summary>
		/// Wraps both sides in date(), so a movement at any time on the given day still counts.
		/// GetString192 compares the full date and time.
		/// </summary>
		internal static string GetString193 () => "date(Date) <= date(@Date)";
		internal static string StringAt454 () => " GROUP BY GoodID, ObjectID";
		/// <summary>
		/// The location ID is written into the text right after "ObjectID = " rather than bound as
		/// a parameter.
		/// </summary>
		internal static string StringAt455 () => "SELECT GoodID AS Value1, SUM(Sign * Qtty) AS Value2 FROM operations WHERE ObjectID = ";
		internal static string GetString195 () => ", ";
		internal static string GetString196 () => "0";
		internal static string GetString197 () => " AND ";
		/// <summary>
		/// Compares whole days against today in local time. GetString199 compares against the
		/// current local moment, so movements later today are left out there.
		/// </summary>
		internal static string GetString198 () => "date(Date) <= date('now', 'localtime')";
		internal static string GetString199 () => "Date <= datetime('now', 'localtime')";
		internal static string GetString201 () => " AND GoodID IN (";
		internal static string StringAt456 () => ") GROUP BY GoodID";
		internal static string GetString203 () => "-1, ";
		internal static string StringAt457 () => " + 0) GROUP BY GoodID";

		// InventoryQueries: the stock close (RebuildStockBalances); @Date is the day the history ends.
		internal static string GetString206 () => "SELECT DISTINCT ObjectID FROM operations WHERE Date < @Date ORDER BY ObjectID";
		internal static string GetString207 () => "Reading the stock...";
		internal static string GetString208 () => " AND Date < @Date";
		internal static string GetString209 () => ", SUM(Sign * Qtty) AS QttyToDate";
		/// <summary>
		/// Keeps only groups whose summed quantity is not within 0.0005 of zero.
		/// </summary>
		internal static string GetString210 () => " HAVING ABS(SUM(Sign * Qtty)) > 0.0005";
		/// <summary>
		/// Split in two so that text can go between WHEN 1 = 1 and THEN; with nothing between them,
		/// every row is summed.
		/// </summary>
		internal static string GetString211 () => ", SUM(CASE WHEN 1 = 1";
		internal static string GetString212 () => " THEN Sign * Qtty ELSE 0 END) AS QttyToDate";
		/// <summary>
		/// Balances per good, lot and entry price, so one good with two lots at different prices
		/// gives two rows.
		/// </summary>
		internal static string StringAt458 () => "SELECT GoodID, LotID AS LotId, Lot, PriceIn, SUM(Sign * Qtty) AS QttyToDate FROM operations " +
			"WHERE ObjectID = @ObjectID AND Date < @Date GROUP BY GoodID, LotID, Lot, PriceIn HAVING ABS(SUM(Sign * Qtty)) > 0.0005 ORDER BY GoodID, LotID";
		/// <summary>
		/// Puts every row of a good under LotId 1 instead of keeping its lots apart.
		/// </summary>
		internal static string GetString214 () => "SELECT GoodID, 1 AS LotId, '' AS Lot";
		internal static string StringAt459 () => " FROM operations WHERE ObjectID = @ObjectID AND Date < @Date GROUP BY GoodID";
		internal static string GetString216 () => " ORDER BY GoodID";
		internal static string GetString217 () => "ObjectID";
		internal static string GetString218 () => "SELECT IFNULL((SELECT PriceIn FROM operations WHERE GoodID = ";
		internal static string GetString219 () => " AND Date < @Date AND Sign > 0 ORDER BY Date DESC, ID DESC LIMIT 1), 0)";
		internal static string GetString220 () => "Reading the documents...";
		internal static string GetString221 () => "SELECT DISTINCT o.OperType, o.Acct FROM operations o WHERE o.Date < @Date AND o.OperType NOT IN (@Type1, @Type2) " +
			"AND NOT EXISTS (SELECT 1 FROM documents d WHERE d.OperType = o.OperType AND d.Acct = o.Acct)";
		internal static string GetString222 () => "SELECT DISTINCT OperType, Acct FROM operations WHERE Date < @Date AND OperType NOT IN (@Type1, @Type2)";
		/// <summary>
		/// Parameter names, written without the @ that the SQL uses.
		/// </summary>
		internal static string GetString223 () => "Type1";
		internal static string GetString224 () => "Type2";
		/// <summary>
		/// These texts end with WHERE, so the caller must append a condition before the text is
		/// valid SQL.
		/// </summary>
		internal static string GetString225 () => "DELETE FROM payments WHERE ";
		internal static string GetString226 () => "DELETE FROM cashbook WHERE ";
		internal static string GetString227 () => "DELETE FROM documents WHERE ";
		internal static string GetString228 () => "Deleting the movements...";
		/// <summary>
		/// Has twenty-two placeholders, {0} to {21}, so string.Format needs at least twenty-two
		/// values or throws a FormatException.
		/// </summary>
		internal static string StringAt460 () => "DELETE FROM operations WHERE Date < @Date AND OperType IN " +
			"({0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}, {11}, {12}, {13}, {14}, {15}, {16}, {17}, {18}, {19}, {20}, {21})";
		internal static string GetString230 () => "Closing the consignments...";
		internal static string GetString231 () => "SELECT DISTINCT Acct FROM operations WHERE OperType IN (";
		/// <summary>
		/// The caller places a list of types between GetString231 and this text, and one type after
		/// it.
		/// </summary>
		internal static string GetString232 () => ") AND Date < @Date AND OperType = ";
		internal static string GetString233 () => " ORDER BY Acct";
		internal static string GetString234 () => "SELECT ID FROM operations WHERE OperType = ";
		internal static string GetString235 () => " AND SrcDocID = ";
		internal static string GetString236 () => "UPDATE operations SET SrcDocID = 0 WHERE OperType = ";
		internal static string GetString237 () => " AND ID = ";
		/// <summary>
		/// Removes the lines of a type whose quantity is within 0.0005 of zero; the type is
		/// appended after the equals sign.
		/// </summary>
		internal static string GetString238 () => "DELETE FROM operations WHERE ABS(Qtty) < 0.0005 AND OperType = ";
		internal static string GetString239 () => "DELETE FROM operations WHERE OperType IN (";
		internal static string GetString240 () => ") AND OperType = 15 AND Acct = ";
		internal static string GetString241 () => "Deleting the payments...";
		internal static string GetString242 () => "DELETE FROM payments WHERE Date < @Date AND NOT EXISTS " +
			"(SELECT 1 FROM operations o WHERE o.OperType = payments.OperType AND o.Acct = payments.Acct)";
		internal static string GetString243 () => "Deleting the cash book...";
		internal static string GetString244 () => "DELETE FROM cashbook WHERE Date < @Date AND Acct > 0 AND NOT EXISTS " +
			"(SELECT 1 FROM operations o WHERE o.OperType = cashbook.OperType AND o.Acct = cashbook.Acct)";
		internal static string StringAt461 () => "Correcting the stock...";
		internal static string GetString246 () => "SELECT DISTINCT GoodID FROM operations WHERE Date < @Date AND Sign <> 0 ORDER BY GoodID";
		internal static string GetString247 () => "Stock close";
		internal static string GetString248 () => " ";
		internal static string GetString249 () => "yyyy-MM-dd";
		/// <summary>
		/// Totals per Sign for one good: rows of 10 and 5 with Sign 1 and a row of 3 with Sign -1
		/// give (1, 15) and (-1, 3).
		/// </summary>
		internal static string GetString250 () => "SELECT Sign AS Value1, SUM(Qtty) AS Value2 FROM operations WHERE GoodID = ";
		internal static string GetString251 () => " AND Sign <> 0 GROUP BY Sign";
		internal static string GetString252 () => "DELETE FROM operations WHERE GoodID = ";
		internal static string GetString253 () => " AND Date < @Date AND Sign <> 0";
		internal static string StringAt462 () => "INSERT INTO operations (OperType, Acct, ObjectID, GoodID, Qtty, Sign, Date, LotID, Note, UserRealTime) " +
			"VALUES ({1}, 0, {3}, {4}, @Qtty, {2}, datetime(@Date, '-1 second'), 1, '{0}', {5})";
		internal static string GetString255 () => "Qtty";
		internal static string GetString256 () => "DELETE FROM operations WHERE Date < @Date AND Sign <> 0";
		internal static string GetString257 () => "Renumbering the documents...";
		internal static string GetString258 () => "DELETE FROM counters";
		/// <summary>
		/// Takes the highest Acct per type and location, then the highest of those per type.
		/// GetString260 takes the highest over all locations at once.
		/// </summary>
		internal static string GetString259 () => "SELECT OperType AS Value1, MAX(Acct) AS Value2 FROM (SELECT OperType, ObjectID, MAX(Acct) AS Acct FROM operations " +
			"WHERE OperType IN ({0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}) GROUP BY OperType, ObjectID) GROUP BY OperType";
		internal static string GetString260 () => "SELECT OperType AS Value1, MAX(Acct) AS Value2 FROM operations " +
			"WHERE OperType IN ({0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}) GROUP BY OperType";
		/// <summary>
		/// The counter value is written inside single quotes, as text, and GetString262 closes it.
		/// </summary>
		internal static string GetString261 () => "INSERT INTO counters (LastAcct) VALUES ('";
		internal static string GetString262 () => "')";
		internal static string GetString263 () => "Saving...";
		internal static string GetString264 () => "Computing the balances...";
		internal static string StringAt463 () => "SELECT GoodID, LotID AS LotId, Lot, PriceIn, SUM(Sign * Qtty) AS QttyToDate FROM operations " +
			"WHERE ObjectID = {0} AND Date < @Date GROUP BY GoodID, LotID, Lot, PriceIn";
		internal static string StringAt464 () => "SELECT GoodID, SUM(Sign * Qtty) AS QttyToDate FROM operations WHERE ObjectID = {0} AND Date < @Date GROUP BY GoodID";
		internal static string GetString267 () => "Writing the opening balances...";
		internal static string GetString268 () => "Done";
		internal static string StringAt465 () => "DELETE FROM operations WHERE Date < @Date AND Sign = 0 AND ABS(Qtty) < 0.0005";

		// InventoryQueries: updates and inserts of a table by its parameters, one per column.
		internal static string StringAt466 () => "[";
		internal static string StringAt467 () => "] = ";
		internal static string GetString275 () => "@";
		internal static string GetString145 () => ",";
		internal static string GetString281 () => "UPDATE ";
		internal static string GetString282 () => " SET ";
		/// <summary>
		/// The row ID is appended as text after the equals sign.
		/// </summary>
		internal static string GetString283 () => " WHERE ID = ";
		internal static string StringAt468 () => "id";
		internal static string StringAt469 () => "],";
		internal static string GetString276 () => "INSERT INTO ";
		internal static string GetString277 () => " (";
		internal static string GetString278 () => ") VALUES (";
		internal static string GetString279 () => ")";

		// InventoryQueries: dates with movements, and the models of stock, movements, documents and lines.
		internal static string GetString311 () => "From";
		internal static string GetString312 () => "To";
		internal static string StringAt470 () => "SELECT DISTINCT date(Date) FROM operations WHERE Date >= @From AND Date <= @To ORDER BY 1";
		internal static string StringAt471 () => "SELECT DISTINCT date(BeginDate) FROM shift WHERE BeginDate >= @From AND BeginDate <= @To ORDER BY 1";
		/// <summary>
		/// Works like StringAt452, but skips lines within 0.0005 of zero and sorts lots by LotOrder
		/// before LotID within each good.
		/// </summary>
		internal static string StringAt472 () => "SELECT store.ObjectID AS {1}, store.GoodID AS {2}, store.Price AS {3}, store.LotID AS {4}, store.Lot AS {5}, " +
			"store.Qtty AS {6}, store.Qtty * store.Price AS {7} FROM store WHERE ABS(store.Qtty) > 0.0005{0} ORDER BY store.GoodID, store.LotOrder, store.LotID";
		internal static string StringAt473 () => "SELECT store.ObjectID AS {1}, store.GoodID AS {2}, store.Price AS {3}, objects.Name AS {4}, goods.Name AS {5}, " +
			"goods.Code AS {6}, store.LotID AS {7}, store.Lot AS {8}, store.Qtty AS {9}, store.Qtty * store.Price AS {10} FROM store " +
			"JOIN objects ON objects.ID = store.ObjectID JOIN goods ON goods.ID = store.GoodID WHERE 1 = 1{0} ORDER BY goods.Name";
		/// <summary>
		/// Quantity and value are signed by Sign, so issues come out negative, and rows with Sign 0
		/// are left out.
		/// </summary>
		internal static string StringAt474 () => "SELECT ObjectID AS {1}, GoodID AS {2}, PriceIn AS {3}, LotID AS {4}, Lot AS {5}, Sign * Qtty AS {6}, " +
			"Sign * Qtty * PriceIn AS {7}, OperType, Acct, Date FROM operations WHERE Sign <> 0{0} ORDER BY Date, ID";
		/// <summary>
		/// Unlike StringAt474, the quantity is unsigned and the value uses PriceOut.
		/// </summary>
		internal static string StringAt475 () => "SELECT operations.ObjectID AS {1}, operations.GoodID AS {2}, operations.PriceIn AS {3}, objects.Name AS {4}, " +
			"goods.Name AS {5}, goods.Code AS {6}, operations.LotID AS {7}, operations.Lot AS {8}, operations.Qtty AS {9}, " +
			"operations.Qtty * operations.PriceOut AS {10}, operations.OperType, operations.Acct, operations.Date FROM operations " +
			"JOIN objects ON objects.ID = operations.ObjectID JOIN goods ON goods.ID = operations.GoodID WHERE 1 = 1{0} ORDER BY operations.Date, operations.Acct";
		/// <summary>
		/// Returns one total row per location. The good, price, lot ID and lot columns are filled
		/// with constants, giving the same columns as the per-line queries.
		/// </summary>
		internal static string StringAt476 () => "SELECT store.ObjectID AS {1}, 0 AS {2}, 0 AS {3}, 0 AS {4}, '' AS {5}, SUM(store.Qtty) AS {6}, " +
			"SUM(store.Qtty * store.Price) AS {7} FROM store WHERE 1 = 1{0} GROUP BY store.ObjectID";
		internal static string StringAt478 () => "SELECT ObjectID AS {1}, GoodID AS {2}, PriceIn AS {3}, LotID AS {4}, Lot AS {5}, Qtty AS {6}, " +
			"Qtty * PriceOut AS {7}, ID, OperType, Acct FROM operations WHERE 1 = 1{0} ORDER BY OperType, Acct, ID";

		// InventoryQueries: saving a company record with its time stamp (SaveEntity).
		internal static string GetString161 () => "UserRealTime";
		internal static string StringAt440 () => "SELECT COUNT(*) FROM registration WHERE ID = @ID";
		internal static string StringAt441 () => "UPDATE registration SET ";
		internal static string StringAt442 () => "ID";
		internal static string StringAt443 () => " WHERE ID = @ID";
		internal static string StringAt444 () => "The record could not be saved.";
		internal static string StringAt445 () => "INSERT INTO registration ";
		/// <summary>
		/// SQLite's last_insert_rowid() returns the rowid of the most recent successful INSERT on
		/// the same connection, so it has to run on that connection right after the insert.
		/// </summary>
		internal static string StringAt477 () => "SELECT last_insert_rowid()";
	}
}
