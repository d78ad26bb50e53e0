using System;
using System.Collections.Generic;
using System.Linq;
using Buffers;
using Warehouse.Business;
using Warehouse.Business.Operations;
using Warehouse.Data;
using Warehouse.Data.Model;

namespace DataExtensions
{
	/// <summary>
	/// What the documents of this part ask of the data provider: their lists, their lines and how
	/// they are saved. The operations name it under two namespaces; <see
	/// cref="DataProviderExtensions.DataProviderExtender"/> is this class under the other.
	/// </summary>
	public class DataProviderExtender
	{
		protected DataProviderExtender ()
		{
		}

		private static DataProvider Provider => BusinessDomain.DataAccessProvider;

		#region Saving

		/// <summary>Saves the document (row) with its lines (values): the stock moves by them; save is whether a line may leave less than nothing.</summary>
		public static void StoreValues (object row, object [] values, bool save)
		{
			Provider.SaveOperation ((Operation) row, values.Cast<OperationDetail> ().ToArray (), save);
		}

		public static void PersistValues (object row, object [] values)
		{
			StoreValues (row, values, true);
		}

		public static void StoreRowValues (object row, object [] values, bool save)
		{
			StoreValues (row, values, save);
		}

		/// <summary>As <see cref="StoreValues"/>; the field names the value the lines change (quantities).</summary>
		public static void StoreFieldValues (object row, object [] values, bool save, DataField field)
		{
			StoreValues (row, values, save);
		}

		public static void UpdateFieldValues (object row, object [] values, bool save, DataField field)
		{
			StoreValues (row, values, save);
		}

		public static void UpdateRowFields (object row, object [] values, bool save, DataField field)
		{
			StoreValues (row, values, save);
		}

		public static void MergeFieldValues (object row, object [] values, bool save, DataField field)
		{
			StoreValues (row, values, save);
		}

		public static void PersistRowFields (object row, object [] values, bool save, DataField field)
		{
			StoreValues (row, values, save);
		}

		#endregion

		#region Lists

		/// <summary>The documents of T's type that pass the query.</summary>
		public static LazyListModel<T> CreateLookupModel<T> (DataQuery query) where T : Operation
		{
			return Provider.GetAllOperations<T> (query);
		}

		public static LazyListModel<T> CreateScanModel<T> (DataQuery query) where T : Operation => CreateLookupModel<T> (query);

		public static LazyListModel<T> CreateAuditModel<T> (DataQuery query) where T : Operation => CreateLookupModel<T> (query);

		public static LazyListModel<T> CreateFilteredModel<T> (DataQuery query) where T : Operation => CreateLookupModel<T> (query);

		public static LazyListModel<T> CreateSortedModel<T> (DataQuery query) where T : Operation => CreateLookupModel<T> (query);

		public static LazyListModel<T> CreateHistoryModel<T> (DataQuery query) where T : Operation => CreateLookupModel<T> (query);

		public static IManageableListModel<T> CreateEditableModel<T> (DataQuery query) where T : Operation => CreateLookupModel<T> (query);

		public static IManageableListModel<T> CreateManageableModel<T> (DataQuery query, bool flag = false) where T : Operation => CreateLookupModel<T> (query);

		#endregion

		#region Consignments

		/// <summary>
		/// The lines of the consignment (first id) as the mode asks: as saved, one per item, price,
		/// discount and lot, or as saved with what remains of each after the sales and returns of it.
		/// </summary>
		public static LazyListModel<T> CreateProcessingModel<T> (ProcessingMode mode, long firstId, long secondId, long thirdId) where T : OperationDetail
		{
			return new LazyListModel<T> (() => {
				List<T> lines = Provider.GetOperationDetails<T> (ConsignmentOperation.ConsignmentType, firstId, false);
				if (mode == ProcessingMode.Group)
					return lines.GroupBy (l => (l.ItemId, l.PriceOut, l.Discount, l.LotId)).Select (g => {
						T line = g.First ();
						line.Quantity = g.Sum (l => l.Quantity);
						line.IsDirty = false;
						return line;
					}).ToList ();
				if (mode == ProcessingMode.CalculateRemainders)
					foreach (ConsignmentLine line in lines.OfType<ConsignmentLine> ())
						line.RemainingQuantity = line.Quantity - Provider.ExecuteScalar<double> (
							"SELECT IFNULL(SUM(Qtty), 0) FROM operations WHERE OperType IN (@sale, @return) AND SrcDocID = @doc AND GoodID = @item AND LotID = @lot",
							new DbParam ("sale", ConsignmentOperation.ConsignmentSaleType), new DbParam ("return", ConsignmentOperation.PriceOutType),
							new DbParam ("doc", firstId), new DbParam ("item", line.ItemId), new DbParam ("lot", line.LotId));
				return lines;
			});
		}

		/// <summary>What remains of each consignment (by number) after the sales and returns of it, where anything does.</summary>
		public static Dictionary<long, long> GetRemainderMap ()
		{
			return Provider.ExecuteList<ObjectsContainer<long, double>> (
				"SELECT c.Acct AS Value1, SUM(c.Qtty) - IFNULL((SELECT SUM(s.Qtty) FROM operations s WHERE s.OperType IN (@sale, @return) AND s.SrcDocID = c.Acct), 0) AS Value2 " +
				"FROM operations c WHERE c.OperType = @consignment GROUP BY c.Acct",
				new DbParam ("sale", ConsignmentOperation.ConsignmentSaleType), new DbParam ("return", ConsignmentOperation.PriceOutType),
				new DbParam ("consignment", ConsignmentOperation.ConsignmentType))
				.Where (r => r.Value2 > 0.0005).ToDictionary (r => r.Value1, r => (long) Math.Round (r.Value2));
		}

		#endregion
	}
}

namespace DataProviderExtensions
{
	/// <summary>The other name the operations give <see cref="DataExtensions.DataProviderExtender"/>.</summary>
	public class DataProviderExtender : DataExtensions.DataProviderExtender
	{
		private DataProviderExtender ()
		{
		}
	}
}
