/*
 * Price-out document whose class is marked as an add-in extension under the operations path and
 * which registers its by-id loader with Operation on first use. Its loaders read the operation by
 * id or as the pending one for a partner and location, then load the lines and clear the dirty
 * flag; Commit saves header and lines in one transaction.
 */
namespace Buffers
{
	using System;
	using App.Inventory;
	using Warehouse.Data;
	using Warehouse.Business;
	using Warehouse.Business.Operations;
	using Warehouse.Data.Model;
	using Warehouse.Business.Entities;
	using ValtaTro.Addins;

	[Extension("/Warehouse/Business/Operations")]
	public sealed class PriceOutOperation : Operation<PriceOutDetail>, IAdditionalOperation
	{
		public OperationType Type { get { return operationType; } }

		public PriceOutOperation()
			: base()
		{
			operationType = ConsignmentOperation.PriceOutType;
		}

		static PriceOutOperation()
		{
			Operation.getByIdHandlers.Add(ConsignmentOperation.PriceOutType, new Operation.GetByIdHandler(PriceOutOperation.LoadPriceOutOperation));
		}

		public Warehouse.Business.Operations.Operation GetByOperationId(long id)
		{
			return LoadPriceOutOperation(id);
		}

		public Warehouse.Business.Operations.Operation GetPendingOperation(long partnerId, long locationId)
		{
			return LoadPendingPriceOutOperation(partnerId, locationId);
		}

		public static IManageableListModel<PriceOutOperation> ListPriceOutOperations(DataQuery query, bool option)
		{ return DataExtensions.DataProviderExtender.CreateEditableModel<PriceOutOperation>(query); }

		public static PriceOutOperation LoadPriceOutOperation(long id)
		{
			PriceOutOperation operation = BusinessDomain.DataAccessProvider.GetOperationWithPartnerById<PriceOutOperation>(ConsignmentOperation.PriceOutType, id);
			if (operation != null)
			{
				operation.LoadDetails();
				operation.IsDirty = false;
			}
			return operation;
		}

		public static PriceOutOperation LoadPendingPriceOutOperation(long partnerId, long locationId)
		{
			PriceOutOperation operation = BusinessDomain.DataAccessProvider.GetPendingOperationWithPartner<PriceOutOperation>(ConsignmentOperation.PriceOutType, partnerId, locationId);
			if (operation != null)
			{
				operation.LoadDetails();
				operation.IsDirty = false;
			}
			return operation;
		}

		public override void LoadDetails()
		{
			LoadDetails(false);
		}

		public override void Commit()
		{
			DbTransaction transaction = new DbTransaction(BusinessDomain.DataAccessProvider);

			try
			{
				transaction.SnapshotObject(this);
				bool existing = true;

				// Unlike ConsignmentOperation.Commit, NewPushed also counts as new here, and no
				// reference document id is copied to the lines.
				switch (State)
				{
					case OperationState.New:
					case OperationState.NewSaved:
					case OperationState.NewPushed:
						id = CreateNewId();
						existing = false;
						break;
				}

				// Stores the values together with the data field passed in, honouring the
				// configured rule on negative availability.
				DataExtensions.DataProviderExtender.StoreFieldValues(this, details.ToArray(), BusinessDomain.AppConfiguration.AllowNegativeAvailability, DataField.ConsignmentAutoReplenishmentDestinationCompany);

				// The items cache is invalidated after storing and before empty lines are dropped
				// from an existing operation.
				InvalidateItemsCache();

				if (existing)
					RemoveAllEmptyDetails();

				// An exception skips Complete, leaving the finally block to dispose an uncompleted
				// transaction.
				transaction.Complete();
			}
			finally
			{
				transaction.Dispose();
			}
		}
	}
}
