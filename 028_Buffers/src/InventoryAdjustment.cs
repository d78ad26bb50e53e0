/*
 * Persists and loads an operation registered under OperationType.SupplierOrder whose lines are
 * InventoryAdjustmentDetail rows. The static constructor adds GetById to Operation.getByIdHandlers
 * for that type, and GetById and GetPendingById fetch the header, load its details and clear
 * IsDirty. Commit works inside one DbTransaction. It snapshots the object, allocates an id for the
 * New, NewSuspended or Pending states, evaluates lots, writes the details through PersistValues,
 * logs or deletes the id depending on whether the total is zero, and completes the transaction
 * last.
 */
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Data;
using Warehouse.Data.Model;
using System;
using System.Linq;
using ValtaTro.Addins;
using App.Text;

namespace Buffers
{
	[Extension(provider: "/Warehouse/Business/Operations")]
	public class InventoryAdjustment : Operation<InventoryAdjustmentDetail>, IAdditionalOperation
	{
		/// <summary>
		/// Runs once, on first use of the type, and maps SupplierOrder to GetById in the shared
		/// handler table.
		/// </summary>
		static InventoryAdjustment()
		{
			Operation.getByIdHandlers.Add(OperationType.SupplierOrder, GetById);
		}

		public InventoryAdjustment()
		{
			operationType = OperationType.SupplierOrder;
		}

		public override void Commit() {
			bool isNew = true;
			using (DbTransaction transaction = new DbTransaction(BusinessDomain.DataAccessProvider)) {
				// The snapshot is taken before the id or the details change, so the transaction
				// records the object as it was before the commit.
				transaction.SnapshotObject(this);

				if(state == OperationState.New || state == OperationState.NewSuspended || state == OperationState.Pending)
				{
					id = CreateNewId();
					isNew = false;
				}

				// Lots are evaluated on the same detail objects that PersistValues receives next,
				// so the write sees the evaluated lots.
				LotsEvaluate(Details);
				DataProviderExtensions.DataProviderExtender.PersistValues(this, Details.ToArray());

				if (isNew)
				{
					if (Total.IsZero())
					{
						BusinessDomain.DataAccessProvider.DeleteOperationId(OperationType.SupplierOrder, id);
						ApplicationLogEntry.AddNew(string.Format(Translator.GetString(StringTable.GetString69()), GetFormattedOperationNumber(this.id), BusinessDomain.GetFormattedDate(date)));
					} else
					{
						ApplicationLogEntry.AddNew(string.Format(Translator.GetString(StringTable.GetString70()), GetFormattedOperationNumber(this.id), BusinessDomain.GetFormattedDate(date)));
			}
				}

				if (isNew)
				{
					RemoveAllEmptyDetails();
				}

				// Complete is reached only when every earlier step returned; an exception leaves
				// the using block without it.
				transaction.Complete();
		}
	}

		public Operation GetByOperationId(long id)
		{
			return GetById(id);
		}

		public Operation GetPendingOperation(long locationId, long scheduleId)
		{
			return GetPendingById(locationId, scheduleId);
		}

		public static LazyListModel<InventoryAdjustment> GetList(DataQuery dq)
		{
			AddPartnerLocationFilters(ref dq);
			return DataProviderExtensions.DataProviderExtender.CreateLookupModel<InventoryAdjustment>(dq);
		}

		public static InventoryAdjustment GetById(long id)
		{
			// Returns null when no SupplierOrder operation has this id; otherwise details are
			// loaded and IsDirty is cleared so the freshly read object does not count as edited.
			InventoryAdjustment item = BusinessDomain.DataAccessProvider.GetOperationWithPartnerById<InventoryAdjustment>(OperationType.SupplierOrder, id);
			if (item == null)
				return null;

			item.LoadDetails();
			item.IsDirty = false;

			return item;
		}

		public static InventoryAdjustment GetPendingById(long locationId, long scheduleId)
		{
			InventoryAdjustment item = BusinessDomain.DataAccessProvider.GetPendingOperation<InventoryAdjustment>(OperationType.SupplierOrder, locationId, scheduleId);
			if (item == null)
				return null;

			item.LoadDetails();
			item.IsDirty = false;

			return item;
		}

		public override PriceType TotalsPriceType
		{
			// Users who may not see purchase prices get totals in Price1 instead of Costs.
			get { return BusinessDomain.LoggedUser.HideItemsPurchasePrice ? PriceType.Price1 : PriceType.Costs; }
		}

		public override void LoadDetails()
		{
			LoadDetails(false);
		}

		public Warehouse.Data.OperationType Type
		{
			get { return OperationType; }
		}
	}
}
