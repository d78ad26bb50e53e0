/*
 * Declares the contracts the data layer offers callers: a processing mode enum, a pluggable
 * operation transformation, and a broad query and persistence service. Nothing here defines
 * behavior, so implementations decide how queries run, how rows are saved and how models are
 * built. The service's factory methods return LazyListModel or IManageableListModel instances,
 * mostly built from a DataQuery. Its query methods return DataQueryResult, and its row writers
 * take an object row with an optional save flag. The settable Provider property is the only state
 * the contract declares.
 */
using System.Collections.Generic;
namespace Buffers {
   /// <summary>
   /// Default is the first member, so it holds the value zero and is what default(ProcessingMode)
   /// gives. Reordering the members changes the integers behind any stored values.
   /// </summary>
   public enum ProcessingMode
   {
    Default, Group, CalculateRemainders
   }
   
   /// <summary>
   /// The attribute ties this interface to the given path string rather than to referenced types,
   /// so changing the string changes which implementations are associated with it.
   /// </summary>
   [ValtaTro.Addins.TypeExtensionPoint("/Warehouse/OperationsPeldevio/Transformation")]
   public interface IOperationTransformation
   {
      Warehouse.Data.OperationType OperationType { get; }
      bool Save { get; }      
      /// <summary>
      /// Apply returns object, so callers must cast the result to the type they expect.
      /// OperationType and Save are get-only, so each implementation fixes them itself.
      /// </summary>
      object Apply();
   }

   public interface IDataQueryService
   {
      /// <summary>
      /// The provider has a setter, so a caller can replace the DataProvider after the service
      /// exists.
      /// </summary>
      Warehouse.Data.DataProvider Provider { get; set; }

      /// <summary>
      /// A nullable long lets a missing balance be told apart from a balance of zero, so callers
      /// must check HasValue before reading the value.
      /// </summary>
      System.Nullable<long> GetBalanceOrNull(long itemId, long locationId);
      Warehouse.Data.Model.LazyListModel<T> CreateLazyModel<T>(Warehouse.Data.DataQuery query);
      T LoadById<T>(long id);
      /// <summary>
      /// Row writers take the row as object, so the compiler cannot check its type. The save
      /// argument lets the caller choose whether the write is stored.
      /// </summary>
      void SetRowValues(object row, object[] values, bool save);
      void SetRowValueAt(object row, int index, bool save);
      void RemoveById(long id);
      Warehouse.Data.DataQueryResult RunQuery(Warehouse.Data.DataQuery query);
      Warehouse.Data.Model.LazyListModel<T> CreatePagedModel<T>(Warehouse.Data.DataQuery query);
      T LoadByKey<T>(long key);
      void SetFieldValues(object row, object[] values, bool save, Warehouse.Data.DataField field);
      void SetRowValueAtIndex(object row, int index, bool save);
      void DeleteById(long id);
      Warehouse.Data.DataQueryResult ExecuteQuery(Warehouse.Data.DataQuery query);
      Warehouse.Data.Model.LazyListModel<T> CreateFilteredModel<T>(Warehouse.Data.DataQuery query);
      void UpdateFieldValues(object row, object[] values, bool save, Warehouse.Data.DataField field);
      Warehouse.Data.DataQueryResult ExecuteReport(Warehouse.Data.DataQuery query);
      Warehouse.Data.Model.LazyListModel<T> CreateSortedModel<T>(Warehouse.Data.DataQuery query);
      void UpdateRowFields(object row, object[] values, bool save, Warehouse.Data.DataField field);
      Warehouse.Data.DataQueryResult ExecuteDetails(Warehouse.Data.DataQuery query);
      Warehouse.Data.Model.LazyListModel<T> CreateGroupedModel<T>(Warehouse.Data.DataQuery query);
      void AssignValues(object row, object[] values);
      Warehouse.Data.DataQueryResult ExecuteCount(Warehouse.Data.DataQuery query);
      /// <summary>
      /// Unlike the other model factories it takes no DataQuery, so only T shapes what the model
      /// holds.
      /// </summary>
      Warehouse.Data.Model.LazyListModel<T> CreateModel<T>();
      T LoadByCode<T>(long code);
      void Attach(object row);
      void DeleteByCode(long code);
      Warehouse.Data.Model.LazyListModel<T> CreateSummaryModel<T>(Warehouse.Data.DataQuery query);
      void SetValues(object row, object[] values);
      Warehouse.Data.DataQueryResult ExecuteSummary(Warehouse.Data.DataQuery query);
      /// <summary>
      /// The flag defaults to false. C# copies optional defaults into each call site at compile
      /// time, so changing the default affects only callers that are recompiled.
      /// </summary>
      Warehouse.Data.Model.IManageableListModel<T> CreateManageableModel<T>(Warehouse.Data.DataQuery query, bool flag = false);
      void StoreValues(object row, object[] values, bool save);
      /// <summary>
      /// Takes a ProcessingMode and three long ids instead of a DataQuery. The contract leaves the
      /// meaning of each id to the implementation.
      /// </summary>
      Warehouse.Data.Model.LazyListModel<T> CreateProcessingModel<T>(ProcessingMode mode, long firstId, long secondId, long thirdId);
      Warehouse.Data.DataQueryResult ExecuteAudit(Warehouse.Data.DataQuery query);
      Warehouse.Data.DataQueryResult ExecuteTotals(Warehouse.Data.DataQuery query);
      Warehouse.Data.DataQueryResult ExecuteBalance(Warehouse.Data.DataQuery query);
      long CalculateRemainder(long id);
      System.Collections.Generic.Dictionary<long, long> GetRemainderMap();
      Warehouse.Data.Model.IManageableListModel<T> CreateEditableModel<T>(Warehouse.Data.DataQuery query);
      void StoreFieldValues(object row, object[] values, bool save, Warehouse.Data.DataField field);
      void RegisterDailyLevel(System.DateTime date, long locationId);
      Warehouse.Data.Model.LazyListModel<T> CreateAuditModel<T>(Warehouse.Data.DataQuery query);
      void StoreRowValues(object row, object[] values, bool save);
      Warehouse.Data.DataQueryResult ExecuteLookup(Warehouse.Data.DataQuery query);
      Warehouse.Data.Model.LazyListModel<T> CreateLookupModel<T>(Warehouse.Data.DataQuery query);
      void PersistValues(object row, object[] values);
      Warehouse.Data.DataQueryResult ExecuteBatch(Warehouse.Data.DataQuery query);
      Warehouse.Data.Model.LazyListModel<T> CreateBatchModel<T>(Warehouse.Data.DataQuery query);
      void PersistFieldValues(object row, object[] values, bool save, Warehouse.Data.DataField field);
      Warehouse.Data.DataQueryResult ExecuteScan(Warehouse.Data.DataQuery query);
      Warehouse.Data.Model.LazyListModel<T> CreateScanModel<T>(Warehouse.Data.DataQuery query);
      void PersistRowFields(object row, object[] values, bool save, Warehouse.Data.DataField field);
      Warehouse.Data.DataQueryResult ExecuteFilter(Warehouse.Data.DataQuery query);
      Warehouse.Data.DataQueryResult ExecuteHistory(Warehouse.Data.DataQuery query);
      Warehouse.Data.DataQueryResult ExecuteRollup(Warehouse.Data.DataQuery query);
      /// <summary>
      /// T appears in no parameter, so the compiler cannot infer it and every call must name the
      /// type argument. Each element is a five-slot ObjectsContainer.
      /// </summary>
      System.Collections.Generic.List<Warehouse.Data.ObjectsContainer<long, long, System.DateTime, Warehouse.Data.OperationType, long>> GetMovementsBetween<T>(System.DateTime from, System.DateTime to);
      void SetManagementType(long id, Warehouse.Data.ItemsManagementType managementType);
      void SetQuantityLimits(long id, double minimum, double maximum, double reorderLevel, double reorderQuantity);
      void ApplyManagementType(long id, Warehouse.Data.ItemsManagementType managementType);
      void ResetManagementType(Warehouse.Data.ItemsManagementType managementType);
      /// <summary>
      /// Quantity and price are doubles, so amounts passed in are subject to binary floating-point
      /// rounding.
      /// </summary>
      void ReserveStock(long itemId, long locationId, double quantity, double price, int first, int second);
      System.Collections.Generic.List<Warehouse.Data.ObjectsContainer<long, double, long>> GetDailyBalances(System.DateTime date);
      System.Collections.Generic.List<Warehouse.Data.ObjectsContainer<long, double>> GetBalancesForItems(System.DateTime date, long locationId, System.Collections.Generic.List<long> itemIds);
      System.Collections.Generic.List<Warehouse.Data.ObjectsContainer<long, double>> GetItemBalances(System.DateTime date, long locationId, System.Collections.Generic.List<long> itemIds);
      /// <summary>
      /// Progress reports a double and status reports a string through caller-supplied delegates,
      /// and an int comes back when the call returns. The contract does not say whether null
      /// delegates are accepted.
      /// </summary>
      int ImportRecords(System.DateTime date, bool first, bool second, bool third, System.Action<double> progress, System.Action<string> status);
      /// <summary>
      /// Takes command text plus a list of DbParam values and returns nothing, so the caller gets
      /// no count of affected rows.
      /// </summary>
      void ExecuteNonQuery(string commandText, System.Collections.Generic.List<Warehouse.Data.DbParam> parameters);
      void ExecuteNonQueryFor(string commandText, long id, System.Collections.Generic.List<Warehouse.Data.DbParam> parameters);
      Warehouse.Business.Entities.ApplicationLogEntry ReadLogEntry(string text);
      void PurgeLogsBefore(System.DateTime date);
      int ImportItems(long fromId, long toId, System.Action<double> progress, System.Action<string> status);
      /// <summary>
      /// Takes a double quantity but returns an int, so no fractional part can appear in the
      /// result.
      /// </summary>
      int CalculateAdjustedTotal(System.DateTime from, System.DateTime to, long itemId, long locationId, double quantity);
      System.Collections.Generic.List<System.DateTime> GetDatesBetween(System.DateTime from, System.DateTime to);
      System.Collections.Generic.List<System.DateTime> GetDatesForItems(System.DateTime from, System.DateTime to, long locationId, System.Collections.Generic.List<long> itemIds);
      void RecalculateFrom(System.DateTime date);
      void RebuildRange(long locationId, System.Collections.Generic.List<long> itemIds, System.DateTime from, System.DateTime to);
      void RefreshAll();
      void RecalculateRange(System.DateTime from, System.DateTime to);
	  /// <summary>
	  /// Besides the two dates it takes, as strings, the names of the fields they apply to. A
	  /// misspelled field name is therefore not caught by the compiler.
	  /// </summary>
	  Warehouse.Data.DataQueryResult ExecuteDatedQuery(Warehouse.Data.DataQuery query, System.DateTime from, string fromField, System.DateTime to, string toField);
      void RebuildItemRange(long locationId, long itemId, System.Collections.Generic.List<long> itemIds, System.DateTime from, System.DateTime to);
      void RecalculateSpan(System.DateTime from, System.DateTime to);
      Warehouse.Data.Model.LazyListModel<T> CreateHistoryModel<T>(Warehouse.Data.DataQuery query);
      void MergeFieldValues(object row, object[] values, bool save, Warehouse.Data.DataField field); 
      Warehouse.Data.DataQueryResult ExecuteMerge(Warehouse.Data.DataQuery query);
      /// <summary>
      /// The ids collection defaults to null, so callers may omit it. Typing it as
      /// IReadOnlyCollection lets callers pass a list or an array.
      /// </summary>
      System.Collections.Generic.List<OperationRecord> GetRecordsInRange(System.DateTime from, System.DateTime to, long firstId, long secondId, string filter, System.Collections.Generic.IReadOnlyCollection<long> ids = null);
      System.Collections.Generic.List<PaymentRecord> GetRecordSummaries(System.DateTime from, System.DateTime to, long firstId, long secondId, string filter, System.Collections.Generic.IReadOnlyCollection<long> ids = null);
      /// <summary>
      /// Results are paged by offset and limit. When limit is omitted, 5000 is compiled into the
      /// calling code.
      /// </summary>
      System.Collections.Generic.List<long> FindIdsByCode(string code, int offset, int limit = 5000);
      System.Collections.Generic.List<ProfitRecord> GetRecordDetails(System.DateTime from, System.DateTime to, long firstId, long secondId, string firstFilter, string secondFilter);
      System.Collections.Generic.List<Warehouse.Business.Entities.Location> GetLocations();
      System.Collections.Generic.List<GoodQuantityRow> GetNamedItems(long locationId, string name);
      System.Collections.Generic.List<OperationRecord> GetRecordsSince(System.DateTime date, long id);
      /// <summary>
      /// Takes the same date and id arguments as the method above but returns PaymentRecord rows
      /// instead of OperationRecord rows.
      /// </summary>
      System.Collections.Generic.List<PaymentRecord> GetRecordSummariesSince(System.DateTime date, long id);
   }
}
