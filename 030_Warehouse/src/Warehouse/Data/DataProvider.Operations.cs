using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business;
using Warehouse.Business.Operations;
using Warehouse.Data.Model;

namespace Warehouse.Data
{
	/// <summary>
	/// The documents: each line of a document is a row of the table operations, the document being
	/// its type (OperType) and number (Acct); its header is repeated in each row.
	/// </summary>
	public abstract partial class DataProvider
	{
		/// <summary>The prefixes of the document numbers of the types that have one.</summary>
		public static readonly Dictionary<OperationType, string> OperationAbbreviations = new Dictionary<OperationType, string> ();

		private const string HeaderColumns = "o.Acct AS Acct, o.OperType AS OperType, o.ObjectID AS LocationID, o.PartnerID AS PartnerId, " +
			"IFNULL(p.Company, '') AS PartnerName, o.Date AS Date, o.Note AS Note, o.OperatorID AS UserID, o.UserRealTime AS UserRealTime, " +
			"o.OperType AS OperationType, o.Date AS OperationDate, o.Date AS DocumentDate, o.Acct AS OperationNumber, o.ObjectID AS OperationLocationId";

		/// <summary>The totals of a listed document's lines (<see cref="Operation.Total"/> and <see cref="Operation.VAT"/> while they aren't read).</summary>
		private const string ListedTotalsColumns = "SUM(o.Qtty * o.PriceOut) AS ListedTotal, SUM(o.Qtty * o.VATOut) AS ListedVAT";

		private QueryProviderBase queryProvider;

		/// <summary>
		/// The SQL back end of the stock queries: the one <see cref="QueryProviderBase"/> among the
		/// program's assemblies, made on first use.
		/// </summary>
		public QueryProviderBase QueryProvider
		{
			get {
				if (queryProvider == null) {
					Type type = ValtaTro.Addins.AddinManager.FindTypes (typeof (QueryProviderBase)).FirstOrDefault ();
					if (type == null)
						throw new InvalidOperationException ("No query provider is installed.");
					queryProvider = (QueryProviderBase) Activator.CreateInstance (type, true);
					queryProvider.Provider = this;
				}
				return queryProvider;
			}
			set {
				queryProvider = value;
				if (value != null)
					value.Provider = this;
			}
		}

		public SqlHelper GetSqlHelper ()
		{
			return new SqlHelper ();
		}

		/// <summary>
		/// Closes the stock on the date: the history before it becomes opening balances (see
		/// <see cref="QueryProviderBase.RebuildStockBalances"/>). 0 done, 1 nothing to close, 2 failed.
		/// </summary>
		public int ImportRecords (DateTime date, bool useAdditionalMarkerSavings, bool isStockTakingSave, bool clearCurrentInventory,
			Action<double> progress, Action<string> status)
		{
			return QueryProvider.RebuildStockBalances (date, useAdditionalMarkerSavings, isStockTakingSave, clearCurrentInventory, progress, status);
		}

		/// <summary>The document of the type and number, with its partner's name, without its lines; null when there is none.</summary>
		public T GetOperationWithPartnerById<T> (OperationType type, long id) where T : Operation
		{
			return LoadOperation<T> ("o.OperType = @type AND o.Acct = @id", new DbParam ("type", type), new DbParam ("id", id));
		}

		/// <summary>The pending (unfinished) document of the type at the location, of the partner when given.</summary>
		public T GetPendingOperation<T> (OperationType type, long locationId, long partnerId) where T : Operation
		{
			return LoadOperation<T> ("o.OperType = @type AND o.State = @pending AND o.ObjectID = @loc AND (@partner <= 0 OR o.PartnerID = @partner)",
				new DbParam ("type", type), new DbParam ("pending", OperationState.Pending), new DbParam ("loc", locationId), new DbParam ("partner", partnerId));
		}

		public T GetPendingOperationWithPartner<T> (OperationType type, long partnerId, long locationId) where T : Operation
		{
			return GetPendingOperation<T> (type, locationId, partnerId);
		}

		private T LoadOperation<T> (string where, params DbParam [] parameters) where T : Operation
		{
			T operation = ExecuteObject<T> ($"SELECT {HeaderColumns} FROM operations o LEFT JOIN partners p ON p.ID = o.PartnerID WHERE {where} ORDER BY o.ID LIMIT 1", parameters);
			// A draft stays a draft (its state as saved); any other document read is a saved one.
			if (operation != null)
				operation.State = ExecuteScalar<long> ("SELECT State FROM operations WHERE OperType = @type AND Acct = @id LIMIT 1",
					new DbParam ("type", operation.OperationType), new DbParam ("id", operation.Id)) == (long) OperationState.Issued ? OperationState.Issued : OperationState.Saved;
			return operation;
		}

		/// <summary>The documents of T's type that pass the query, one row each, by number, with the totals of their lines.</summary>
		public LazyListModel<T> GetAllOperations<T> (DataQuery dataQuery) where T : Operation
		{
			// Documents of any type (the query names the type) are read as plain documents.
			if (typeof (T).IsAbstract) {
				LazyListModel<DocumentOperation> all = ExecuteDataQuery<DocumentOperation> (dataQuery ?? new DataQuery (), $"SELECT {HeaderColumns}, {ListedTotalsColumns} FROM operations o " +
					"LEFT JOIN partners p ON p.ID = o.PartnerID GROUP BY o.OperType, o.Acct ORDER BY o.Acct");
				return new LazyListModel<T> (() => all.Cast<T> ().ToList ());
			}
			OperationType type = ((Operation) Activator.CreateInstance (typeof (T), true)).OperationType;
			return ExecuteDataQuery<T> (dataQuery ?? new DataQuery (), $"SELECT {HeaderColumns}, {ListedTotalsColumns} FROM operations o LEFT JOIN partners p ON p.ID = o.PartnerID " +
				$"WHERE o.OperType = {(int) type} GROUP BY o.Acct ORDER BY o.Acct");
		}

		/// <summary>The lines of the document, with their items' names; usePriceIn makes them show their purchase prices.</summary>
		public List<T> GetOperationDetails<T> (OperationType type, long id, bool usePriceIn) where T : OperationDetail
		{
			List<T> lines = ExecuteList<T> ("SELECT o.ID, o.GoodID, IFNULL(g.Name, '') AS GoodName, IFNULL(g.Code, '') AS GoodCode, IFNULL(g.GroupID, 0) AS GoodGroupID, " +
				"o.Qtty, o.PriceIn, o.PriceOut, o.Discount, o.VATOut AS VAT, o.LotID, o.Lot, o.SrcDocID, o.LineNote AS Note " +
				"FROM operations o LEFT JOIN goods g ON g.ID = o.GoodID WHERE o.OperType = @type AND o.Acct = @id ORDER BY o.ID",
				new DbParam ("type", type), new DbParam ("id", id));
			foreach (T line in lines) {
				double rest = 1 - line.Discount / 100;
				line.OriginalPriceOut = Number.IsZero (rest) ? line.PriceOut : line.PriceOut / rest;
				line.OriginalPriceIn = Number.IsZero (rest) ? line.PriceIn : line.PriceIn / rest;
				if (usePriceIn)
					line.OriginalPriceInEvaluate (line.OriginalPriceIn);
				line.IsDirty = false;
			}
			return lines;
		}

		/// <summary>
		/// Writes the document's lines in place of those it had, inside a transaction: the stock of
		/// the old lines is put back and the new lines move it (by <see cref="Operation.GetStockSign"/>
		/// and each line's sign). Lines without a quantity are not written. Without allowNegative, a
		/// line that leaves less than nothing in stock fails the save.
		/// </summary>
		public void SaveOperation (Operation operation, OperationDetail [] lines, bool allowNegative)
		{
			using DbTransaction transaction = new DbTransaction (this);
			RemoveOperationRows (operation.OperationType, operation.Id);
			// A draft (019's sale saved to finish later) keeps its state and moves no stock.
			bool draft = operation.State == OperationState.Issued;
			int typeSign = draft ? 0 : Operation.GetStockSign (operation.OperationType);
			DateTime now = BusinessDomain.Now;
			foreach (OperationDetail line in lines.Where (l => !Number.IsZero (l.Quantity))) {
				int sign = typeSign * (line.Sign == 0 ? 1 : line.Sign);
				long rowId = Run ("INSERT INTO operations (OperType, Acct, ObjectID, GoodID, PartnerID, OperatorID, Qtty, Sign, PriceIn, PriceOut, " +
					"VATOut, Discount, Date, Lot, LotID, Note, LineNote, SrcDocID, UserID, UserRealTime, State) VALUES (@type, @acct, @loc, @item, @partner, @user, " +
					"@qtty, @sign, @pin, @pout, @vat, @discount, @date, @lot, @lotid, @note, @linenote, @src, @user, @now, @state)", new [] {
						new DbParam ("type", operation.OperationType), new DbParam ("acct", operation.Id), new DbParam ("loc", operation.LocationId),
						new DbParam ("item", line.ItemId), new DbParam ("partner", operation.PartnerId), new DbParam ("user", operation.UserId),
						new DbParam ("qtty", line.Quantity), new DbParam ("sign", sign), new DbParam ("pin", line.PriceIn),
						new DbParam ("pout", line.PriceOut), new DbParam ("vat", line.VAT), new DbParam ("discount", line.Discount),
						new DbParam ("date", operation.Date), new DbParam ("lot", line.Lot), new DbParam ("lotid", line.LotId),
						new DbParam ("note", operation.Note), new DbParam ("linenote", line.Note), new DbParam ("src", line.ReferenceDocumentId), new DbParam ("now", now),
						new DbParam ("state", draft ? OperationState.Issued : OperationState.Saved)
					}, command => {
						command.ExecuteNonQuery ();
						return GetLastInsertId (command);
					});
				line.DetailId = rowId;
				if (sign != 0)
					MoveStock (operation.LocationId, line.ItemId, line.LotId, line.Lot, sign * line.Quantity, line.PriceIn,
						allowNegative || sign > 0 ? null : line.ItemName);
				line.IsDirty = false;
			}
			operation.State = draft ? OperationState.Issued : OperationState.Saved;
			operation.IsDirty = false;
			transaction.Complete ();
		}

		/// <summary>Deletes the document's lines, putting their stock back, and its payments.</summary>
		public void DeleteOperationId (OperationType type, long id)
		{
			using DbTransaction transaction = new DbTransaction (this);
			RemoveOperationRows (type, id);
			ExecuteNonQuery ("DELETE FROM payments WHERE OperType = @type AND Acct = @id", new DbParam ("type", type), new DbParam ("id", id));
			transaction.Complete ();
		}

		/// <summary>
		/// Deletes the cash-book entries of the cash-book type written for the document; a type of
		/// zero or less is the built-in one (see <see cref="Business.Entities.CashbookType.GetById"/>).
		/// </summary>
		public void DeleteCashBookByDocId (string documentId, int cashbookType)
		{
			ExecuteNonQuery ("DELETE FROM cashbook WHERE Acct = @doc AND SubType = @type",
				new DbParam ("doc", long.Parse (documentId)), new DbParam ("type", cashbookType > 0 ? cashbookType : -1));
		}

		private void RemoveOperationRows (OperationType type, long id)
		{
			foreach (var row in ExecuteList<ObjectsContainer<long, long, long, string, double>> (
				"SELECT ObjectID AS Value1, GoodID AS Value2, LotID AS Value3, Lot AS Value4, Sign * Qtty AS Value5 FROM operations " +
				"WHERE OperType = @type AND Acct = @id AND Sign <> 0", new DbParam ("type", type), new DbParam ("id", id)))
				MoveStock (row.Value1, row.Value2, row.Value3, row.Value4, -row.Value5, 0, null);
			ExecuteNonQuery ("DELETE FROM operations WHERE OperType = @type AND Acct = @id", new DbParam ("type", type), new DbParam ("id", id));
		}

		/// <summary>Adds the quantity to the stock of the item and lot at the location; with a name, fails when the stock goes below zero.</summary>
		private void MoveStock (long locationId, long itemId, long lotId, string lot, double quantity, double price, string checkName)
		{
			DbParam [] parameters = {
				new DbParam ("loc", locationId), new DbParam ("item", itemId), new DbParam ("lotid", lotId),
				new DbParam ("lot", lot ?? string.Empty), new DbParam ("qtty", quantity), new DbParam ("price", price)
			};
			ExecuteNonQuery ("INSERT INTO store (ObjectID, GoodID, LotID, Lot, Qtty, Price) VALUES (@loc, @item, @lotid, @lot, @qtty, @price) " +
				"ON CONFLICT (ObjectID, GoodID, LotID) DO UPDATE SET Qtty = Qtty + @qtty", parameters);
			if (checkName != null && ExecuteScalar<double> ("SELECT Qtty FROM store WHERE ObjectID = @loc AND GoodID = @item AND LotID = @lotid", parameters) < -0.0005)
				throw new InsufficientItemAvailabilityException (checkName);
		}
	}

	public abstract partial class DataProvider
	{
		/// <summary>The documents of the type that pass the query, one row each, by number.</summary>
		public LazyListModel<DocumentOperation> GetAllOperations (OperationType type, DataQuery dataQuery)
		{
			return ExecuteDataQuery<DocumentOperation> (dataQuery ?? new DataQuery (), $"SELECT {HeaderColumns} FROM operations o LEFT JOIN partners p ON p.ID = o.PartnerID " +
				"WHERE o.OperType = " + (int) type + " GROUP BY o.Acct ORDER BY o.Acct");
		}
	}

	/// <summary>A line would take more of an item than the location holds.</summary>
	public class InsufficientItemAvailabilityException : Exception
	{
		public InsufficientItemAvailabilityException (string itemName)
			: base (string.Format (Translator.GetString ("Not enough \"{0}\" in stock."), itemName))
		{
			ItemName = itemName;
		}

		public string ItemName { get; }
	}
}
