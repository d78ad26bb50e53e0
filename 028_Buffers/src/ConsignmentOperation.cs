/*
 * Consignment document that loads its lines through a data-provider processing model chosen by its
 * retrieval mode and saves them in one database transaction. Static loaders fetch a consignment by
 * id or find a pending one, and the by-id loader is registered with Operation on first use of the
 * type. BuildConsignments and ApplyConsignmentQuantities let another operation's lines learn how
 * much of their referenced consignments remains.
 */
namespace Buffers
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using App.Text;
	using Warehouse.Data;
	using Warehouse.Business;
	using Warehouse.Business.Operations;
	using Warehouse.Business.Entities;
	using Warehouse.Data.Model;

	public class ConsignmentOperation : Operation<ConsignmentLine>, IAdditionalOperation
	{
		/// <summary>
		/// Operation type values shared with PriceOutOperation and SaleOperation2, which register
		/// loaders under the latter two.
		/// </summary>
		internal const OperationType ConsignmentType = (OperationType)15;
		internal const OperationType ConsignmentSaleType = (OperationType)16;
		internal const OperationType PriceOutType = (OperationType)17;

		/// <summary>
		/// Selects how LoadDetails asks the data provider for lines; it keeps the type's default
		/// value unless a loader or SetRetrievalMode changes it.
		/// </summary>
		ProcessingMode retrievalMode;

		public OperationType Type { get { return OperationType; } }

		public ConsignmentOperation() : base()
		{
			OperationType = ConsignmentType;
		}

		static ConsignmentOperation()
		{
			// Runs once before the type is first used, making LoadConsignment the by-id loader for
			// consignment operations.
			Operation.getByIdHandlers.Add(ConsignmentType, new Operation.GetByIdHandler(ConsignmentOperation.LoadConsignment));
		}

		public ProcessingMode GetRetrievalMode()
		{
			return retrievalMode;
		}

		public void SetRetrievalMode(ProcessingMode mode) { retrievalMode = mode; }

		public static IManageableListModel<ConsignmentOperation> ListConsignments(DataQuery query, bool option)
		{ return DataExtensions.DataProviderExtender.CreateManageableModel<ConsignmentOperation>(query, option); }

		public static ConsignmentOperation LoadConsignment(long id)
		{
			// Unlike LoadConsignmentWithMode, this leaves the retrieval mode untouched, so details
			// load under whatever mode the instance holds.
			ConsignmentOperation operation = BusinessDomain.DataAccessProvider.GetOperationWithPartnerById<ConsignmentOperation>(ConsignmentType, id);
			if (operation == null) return null;
			operation.LoadDetails();
			operation.IsDirty = false;
			return operation;
		}

		public static ConsignmentOperation LoadConsignmentWithMode(long id, ProcessingMode mode = ProcessingMode.Default)
		{
			ConsignmentOperation operation = BusinessDomain.DataAccessProvider.GetOperationWithPartnerById<ConsignmentOperation>(ConsignmentType, id);
			if (operation == null) return null;
			// The mode must be set before LoadDetails, which reads it to pick the processing
			// model; BuildConsignments relies on this for CalculateRemainders.
			operation.SetRetrievalMode(mode);
			operation.LoadDetails();
			operation.IsDirty = false;
			return operation;
		}

		public static ConsignmentOperation LoadPendingConsignment(long partnerId, long locationId)
		{
			// If no pending operation is stored, the fallback below loads candidates one by one in
			// the remainder map's enumeration order and stops at the first match; a partnerId of
			// zero or less accepts any partner.
			ConsignmentOperation operation = BusinessDomain.DataAccessProvider.GetPendingOperationWithPartner<ConsignmentOperation>(ConsignmentType, partnerId, locationId);
			// A saved consignment is pending while something of it remains (it is saved as any document, never
			// in the pending state): the first such of the partner at the location.
			operation ??= GetRemainingQuantities().Keys.Select(LoadConsignment)
				.FirstOrDefault(c => c != null && (partnerId <= 0 || c.PartnerId == partnerId) && c.LocationId == locationId);
			// Whichever path found it, the details are loaded again under the default mode and the
			// dirty flag is cleared.
			if (operation != null)
			{
				operation.SetRetrievalMode(ProcessingMode.Default);
				operation.LoadDetails();
				operation.IsDirty = false;
			}
			return operation;
		}

		protected override void LoadDetails(bool option)
		{
			details.Clear();
			details.AddRange(DataExtensions.DataProviderExtender.CreateProcessingModel<ConsignmentLine>(GetRetrievalMode(), id, partnerId, locationId));

			foreach (ConsignmentLine detail in details)
			{
				// Each pass overwrites the operation's reference document id, so afterwards it
				// holds the last line's value, and it is left unchanged when there are no lines.
				referenceDocumentId = detail.ReferenceDocumentId;
				detail.CalculateDiscountValue();
				detail.IsDirty = false;
			}
		}

		public Operation GetByOperationId(long id)
		{
			return LoadConsignmentWithMode(id, ProcessingMode.Default);
		}

		public Operation GetPendingOperation(long partnerId, long locationId)
		{
			return LoadPendingConsignment(partnerId, locationId);
		}

		public override void Commit()
		{
			DbTransaction transaction = new DbTransaction(BusinessDomain.DataAccessProvider);

			try
			{
				bool existing = true;
				transaction.SnapshotObject(this);

				if (State == OperationState.New || State == OperationState.NewSaved)
				{
					// A new consignment gets a fresh id and references itself, so every line is
					// stamped with that same id below.
					referenceDocumentId = id = CreateNewId();
					existing = false;
				}

				foreach (var detail in details)
					detail.ReferenceDocumentId = referenceDocumentId;

				DataExtensions.DataProviderExtender.StoreValues(this, details.ToArray(), BusinessDomain.AppConfiguration.AllowNegativeAvailability);

				if (existing) RemoveAllEmptyDetails();

				// If anything above throws, Complete is skipped and the finally block only
				// disposes the transaction.
				transaction.Complete();
			}
			finally { transaction.Dispose(); }
		}

		public static void BuildConsignments<TDetailType>(Operation<TDetailType> operation, bool keepQuantities)
			where TDetailType : OperationDetail
		{
			// The list grows during the query's lazy enumeration, so the Find in the where clause
			// sees consignments already loaded: lines referencing 7, 7 and 9 load consignment 7
			// once and 9 once.
			var flow = new { ConsignmentsList = new List<ConsignmentOperation>(operation.Details.Count) };

			foreach (ConsignmentOperation consignment in from detail in operation.Details where flow.ConsignmentsList.Find(existing => existing.Id == detail.ReferenceDocumentId) == null select LoadReferencedConsignment(detail))
			{
				// One reference that fails to load aborts the whole build; the message carries the
				// operation's own id and reference document id, not the failing line's.
				if (consignment == null)
					throw new ArgumentException(StringTable.GetString29() + operation.Id + StringTable.GetString30() + operation.ReferenceDocumentId, string.Empty);

				flow.ConsignmentsList.Add(consignment);
			}

			ApplyConsignmentQuantities<TDetailType>(operation, flow.ConsignmentsList, keepQuantities);
		}

		public static void ApplyConsignmentQuantities<TDetailType>(Operation<TDetailType> operation, IEnumerable<ConsignmentOperation> consignments, bool keepQuantities)
			where TDetailType : OperationDetail
		{
			foreach (ConsignmentOperation consignment in consignments)
			{
				foreach (var consignmentDetail in consignment.Details)
				{
					var match = new { Detail = consignmentDetail };

					if (consignmentDetail.ItemId == 489L)
						Console.WriteLine(StringTable.GetString31());

					// Find returns only the first line matching item, price, discount, lot id, lot
					// and reference document; consignment lines with no match are skipped.
					TDetailType detail = operation.Details.Find(
						candidate => candidate.ItemId == match.Detail.ItemId && Number.IsEqualTo(candidate.PriceOut, match.Detail.PriceOut) &&
						Number.IsEqualTo(candidate.Discount, match.Detail.Discount) &&
						candidate.LotId == match.Detail.LotId && Lot.CompareLots(candidate.Lot, match.Detail.Lot) &&
						candidate.ReferenceDocumentId == match.Detail.ReferenceDocumentId);
					if (detail != null)
					{
						// The cast throws if the operation's line type does not implement
						// IConsignedItem, as PriceOutDetail and SaleLine do.
						IConsignedItem consignedItem = (IConsignedItem)detail;

						// With keepQuantities the line's own quantity counts as still available,
						// so remaining 3 plus quantity 2 gives 5; otherwise remaining stays 3 and
						// the line's quantity becomes zero.
						if (keepQuantities) consignedItem.RemainingConsignedQuantity = consignmentDetail.RemainingQuantity + detail.Quantity;
						else
						{
							consignedItem.RemainingConsignedQuantity = consignmentDetail.RemainingQuantity;
							detail.Quantity = 0;
						}
					}
				}
			}
		}

		public static Dictionary<long, long> GetRemainingQuantities()
		{
			return DataExtensions.DataProviderExtender.GetRemainderMap();
		}

		static ConsignmentOperation LoadReferencedConsignment<TDetailType>(TDetailType detail)
			where TDetailType : OperationDetail
		{
			return ConsignmentOperation.LoadConsignmentWithMode(detail.ReferenceDocumentId, ProcessingMode.CalculateRemainders);
		}

		public static KeyValuePair<int, string>[] GetConsignmentTypeOptions()
		{
			var lists = new List<KeyValuePair<int, string>>();

			// A -1 entry with its own translated label comes first, followed by the three
			// operation types, four entries in all.
			lists.Add(new KeyValuePair<int, string>(-1, Translator.GetString(StringTable.GetString32())));
			lists.AddRange(GetAll());
			return lists.ToArray();
		}

		static KeyValuePair<int, string>[] GetAll()
		{
			return new KeyValuePair<int, string>[]
			{
				new KeyValuePair<int, string>((int)ConsignmentType, Translator.GetOperationTypeGlobalName(ConsignmentType)),
				new KeyValuePair<int, string>((int)ConsignmentSaleType, Translator.GetOperationTypeGlobalName(ConsignmentSaleType)),
				new KeyValuePair<int, string>((int)PriceOutType, Translator.GetOperationTypeGlobalName(PriceOutType)),
			};
		}
	}
}
