/*
 * Declares the SQL back end that the data provider hands its stock work to: list models built from
 * a data query, stock containers by date, rebuilding of stock balances, row updates and saving of
 * entities. An implementation is bound to a provider through Provider. The same setter also keeps
 * the provider's field table, so subclasses can turn DataField values into columns.
 */
using System;
using System.Collections.Generic;
using Warehouse.Data.Model;

namespace Warehouse.Data
{
	/// <summary>
	/// An SQL back end of stock queries that the data provider hands its stock work to (see
	/// <see cref="DataProvider.QueryProvider"/>).
	/// </summary>
	public abstract class QueryProviderBase
	{
		/// <summary>
		/// Both are set together by the Provider setter; assigning provider directly leaves
		/// fieldsTable pointing at the old table.
		/// </summary>
		protected DataProvider provider;
		protected FieldTranslation fieldsTable;

		public DataProvider Provider
		{
			get => provider;
			set {
				provider = value;
				// Setting null clears both fields. The table reference is taken at this moment, so
				// fieldsTable stays null until Provider is set.
				fieldsTable = value?.FieldsTable;
			}
		}

		/// <summary>
		/// forReport is false when callers leave it out.
		/// </summary>
		public abstract IManageableListModel<T> CreateManageableListModel<T> (DataQuery dataQuery, bool forReport = false);

		protected abstract string GetQueryTemplate ();

		public abstract LazyListModel<T> CreateFormattedLazyModel<T> (DataQuery dataQuery);

		public abstract List<ObjectsContainer<long, double, long>> LoadDailyContainers (DateTime selectedDate);

		public abstract List<ObjectsContainer<long, double>> LoadContainersByIds (DateTime selectedDate, long historyMasterId, List<long> ids);

		public abstract List<ObjectsContainer<long, double>> LoadContainersByIdsWithPrefix (DateTime selectedDate, long historyMasterId, List<long> ids);

		/// <summary>Closes the stock on the date. 0 done, 1 nothing to close, 2 failed.</summary>
		public abstract int RebuildStockBalances (DateTime selectedDate, bool useAdditionalMarkerSavings, bool isStockTakingSave, bool clearCurrentInventory,
			Action<double> progressIncrement, Action<string> displayMessage);

		public abstract void ExecuteUpdateById (string table, long id, List<DbParam> parameters);

		public abstract void ExecuteUpdateStatement (string table, List<DbParam> parameters);

		public abstract List<DateTime> GetDateRangeValues (DateTime from, DateTime to);

		public abstract LazyListModel<T> CreateStockLotModel<T> (DataQuery dataQuery);

		public abstract LazyListModel<T> CreateStockItemModel<T> (DataQuery dataQuery);

		public abstract LazyListModel<T> CreateMovementModel<T> (DataQuery dataQuery);

		public abstract LazyListModel<T> CreateDocumentModel<T> (DataQuery dataQuery);

		public abstract LazyListModel<T> CreateLocationModel<T> (DataQuery dataQuery);

		public abstract void SaveEntity (object entity);

		public abstract LazyListModel<T> CreateDetailModel<T> (DataQuery dataQuery);
	}
}
