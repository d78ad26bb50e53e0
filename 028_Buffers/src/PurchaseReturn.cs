/*
 * Persists and loads an operation registered under OperationType.SaleTransferBack whose
 * PurchaseReturnDetail lines come with payments. Commit splits the payments into money and rest
 * arrays through CreatePayments and hands both to CommitWithPayments. Inside one DbTransaction,
 * that method snapshots the operation and, for the New, NewSuspended or Pending states, allocates
 * an id and stamps it on every payment. It then updates item quantities, drops cached items,
 * commits the payments and completes. Lookups load details and clear IsDirty, and the void and
 * edit log texts come from translated strings.
 */
using System;
using System.Linq;
using Warehouse.Business;
using Warehouse.Business.Operations;
using Warehouse.Business.Entities;
using Warehouse.Data;
using Warehouse.Data.Model;
using ValtaTro.Addins;
using App.Text;

namespace Buffers
{
    [Extension(provider: "/Warehouse/Business/Operations")]
    public class PurchaseReturn : Operation<PurchaseReturnDetail>, IAdditionalOperation
    {
        protected static Func<Payment, bool> PaymentDelegate;

        static PurchaseReturn()
        {
			// Registers GetById for SaleTransferBack once, on first use of the type.
			Operation.getByIdHandlers.Add(OperationType.SaleTransferBack, GetById);
        }

        public PurchaseReturn()
        {
            operationType = OperationType.SaleTransferBack;
        }

		public Operation GetByOperationId(long id)
		{
			return GetById(id);
		}

		public Operation GetPendingOperation(long locationId, long scheduleId)
		{
			return GetPendingById(locationId, scheduleId);
		}

        public override void Commit()
        {
            Payment[] moneyPayments, restPayments;
            CreatePayments(out moneyPayments, out restPayments);
            CommitWithPayments(moneyPayments, restPayments);
        }
        protected void CommitWithPayments(Payment[] moneyPayments, Payment[] restPayments)
        {
            bool isNew = true;

            using (DbTransaction transaction = new DbTransaction(BusinessDomain.DataAccessProvider))
            {
                transaction.SnapshotObject(this);

                var currentState = state;

				if (currentState == OperationState.New || currentState == OperationState.NewSuspended || currentState == OperationState.Pending)
				{
                    id = CreateNewId();

                    // Each payment is snapshotted before its OperationId changes, so the
                    // transaction holds its prior state; both arrays receive the same new id.
                    foreach (Payment pm in moneyPayments)
                    {
                        transaction.SnapshotObject(pm);
                        pm.OperationId = id;
                    }

                    foreach (Payment rp in restPayments)
                    {
                        transaction.SnapshotObject(rp);
                        rp.OperationId = id;
                    }
                    isNew = false;
                }  
				// Detail quantities are written under the configured negative-availability rule,
				// and InvalidateItemsCache follows so cached item data is not reused after the
				// write.
				DataProviderExtensions.DataProviderExtender.UpdateRowFields(this, Details.ToArray(), BusinessDomain.AppConfiguration.AllowNegativeAvailability, DataField.itemsQuantity);
                InvalidateItemsCache();
                // The last argument is true here, while the parameterless CommitPayments override
                // passes false to its own overload.
                CommitPayments(moneyPayments, restPayments, isNew, true);

                if (isNew)
                {
                    RemoveAllEmptyDetails();
                }

                // Complete is reached only if every earlier step returned; an exception leaves the
                // using block without it.
                transaction.Complete();
            }
        }
        public override void CommitPayments()
        {
            CommitPayments(false);
        }

        /// <summary>
        /// Change is never given back on this operation.
        /// </summary>
        public override bool UseChange
        {
            get
            {
                return false;
            }
        }

        protected override string LogVoidOperation()
        {
            return Translator.GetString(StringTable.GetString82());
        }

        protected override string LogEditOperation()
        {
            return Translator.GetString(StringTable.GetString83());
        }

        public static LazyListModel<PurchaseReturn> GetAll()
        {
            return GetList(new DataQuery());
        }

        public static LazyListModel<PurchaseReturn> GetList(DataQuery dq)
        {
            // The two-argument filter form with true is used here, as in SaleWithPayments, while
            // InventoryAdjustment and LocationTransfer use the one-argument form.
            AddPartnerLocationFilters(ref dq, true);
            return DataProviderExtensions.DataProviderExtender.CreateSortedModel<PurchaseReturn>(dq);
        }

		public static PurchaseReturn GetById(long id)
		{
			PurchaseReturn item = BusinessDomain.DataAccessProvider.GetOperationWithPartnerById<PurchaseReturn>(OperationType.SaleTransferBack, id);
			if (item != null)
			{
				item.LoadDetails();
				item.IsDirty = false;
			}

			return item;
		}

		public static PurchaseReturn GetPendingById(long locationId, long scheduleId)
		{
			PurchaseReturn item = BusinessDomain.DataAccessProvider.GetPendingOperation<PurchaseReturn>(OperationType.SaleTransferBack, locationId, scheduleId);
			if (item != null)
			{
				item.LoadDetails();
				item.IsDirty = false;
			}

			return item;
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
