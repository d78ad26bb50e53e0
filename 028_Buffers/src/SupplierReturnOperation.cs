/*
 * Supplier return operation of type GoodsInClient with SupplierReturnDetail lines. Its static
 * constructor registers GetById for that type in getByIdHandlers. Commit first builds two payment
 * arrays with CreatePayments; SavePayments then stores rows and payments in one transaction.
 * UpdateCashBook turns only reversal payments, those with a negative id, into outgoing goods-in
 * cash book entries.
 */
namespace Buffers
{
    using App.Text;
    using ValtaTro.Addins;
    using Warehouse.Business;
    using Warehouse.Business.Entities;
    using Warehouse.Business.Operations;
    using Warehouse.Data;
    using Warehouse.Data.Model;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    [Extension("/Warehouse/Business/Operations")]
    public class SupplierReturnOperation : Operation<SupplierReturnDetail>, IAdditionalOperation
    {
	    public OperationType Type => OperationType;

	    protected static Func<Payment, bool> PaymentDelegate;

	    public SupplierReturnOperation() => this.operationType = OperationType.GoodsInClient;

        /// <summary>
        /// Runs once, before the first instance or static member of this class is used; only then
        /// is GetById registered for GoodsInClient.
        /// </summary>
        static SupplierReturnOperation()
        {
            getByIdHandlers.Add(OperationType.GoodsInClient, GetById);
        }

        public new Warehouse.Business.Operations.Operation GetByOperationId(long operationId)
	    {
		    return GetById(operationId);
	    }

	    public new Warehouse.Business.Operations.Operation GetPendingOperation(long operationId, long sourceOperationId)
	    {
		    return GetPendingById(operationId, sourceOperationId);
	    }

	    public override void Commit()
	    {
		    // CreatePayments must run first, because SavePayments needs both arrays and stamps
		    // them with the operation id.
		    CreatePayments(out Payment[] relList, out Payment[] arcList);

		    SavePayments(relList, arcList);
	    }

	    protected void SavePayments(Payment[] relList, Payment[] arcList)
	    {
		    bool isNewOperation = true;
		    using (var dbTransaction = new DbTransaction(BusinessDomain.DataAccessProvider))
		    {
			    dbTransaction.SnapshotObject(this, false);

			    // For these three states, the operation gets a new id and each payment is
			    // snapshotted before being given that id. The flag then becomes false; for any
			    // other state it stays true.
			    switch (State)
			    {
				    case OperationState.New:
				    case OperationState.NewFinalized:
				    case OperationState.Locked:
					    this.id = CreateNewId();

					    foreach (var payment in relList)
					    {
						    dbTransaction.SnapshotObject(payment, false);
						    payment.OperationId = this.id;
					    }

					    foreach (var payment in arcList)
					    {
						    dbTransaction.SnapshotObject(payment, false);
						    payment.OperationId = this.id;
					    }

					    isNewOperation = false;
					    break;
			    }

			    // Rows are stored before the items cache is invalidated and the payments are
			    // committed, all inside the same transaction.
			    DataExtensions.DataProviderExtender.StoreRowValues(this, details.ToArray(), BusinessDomain.AppConfiguration.AllowNegativeAvailability);
			    this.InvalidateItemsCache();
			    this.CommitPayments(relList, arcList, isNewOperation, true);

			    // Empty details are removed only when the state was not one of the three above.
			    if (isNewOperation)
			    {
				    RemoveAllEmptyDetails();
			    }

			    dbTransaction.Complete();
		    }
	    }

	    public override void CommitPayments()
	    {
		    this.CommitPayments(false);
	    }

	    protected override void UpdateCashBook(IEnumerable<Payment> payments)
	    {
		    // The filter delegate is created on first use and shared by all instances through the
		    // static field.
		    if (PaymentDelegate == null)
		    {
			    PaymentDelegate = IsReversal;
		    }

		    var entries =
			    payments.Where(PaymentDelegate).Select(CreateCashBookEntry).ToArray();
		    // Only reversal payments reach the cash book; for example, payments with ids -3 and 8
		    // yield one entry, for -3.
		    base.UpdateCashBook(entries, null);
	    }

	    protected override string LogVoidOperation()
	    {
		    return Translator.GetString(StringTable.GetString52());
	    }
	    protected override string LogEditOperation()
	    {
		    return Translator.GetString(StringTable.GetString53());
	    }

	    public new static LazyListModel<SupplierReturnOperation> ListOperations()
	    {
		    // Delegates to the filtered overload with a new empty DataQuery.
		    return ListOperations(new DataQuery());
	    }

	    public new static LazyListModel<SupplierReturnOperation> ListOperations(DataQuery filter)
	    {
		    // Passes true, true for the partner and location filters, where the sale list passes
		    // false, true; the filter is changed in place through ref.
		    AddPartnerLocationFilters(ref filter, true, true);
		    return DataExtensions.DataProviderExtender.CreateAuditModel<SupplierReturnOperation>(filter);
	    }

	    public new static SupplierReturnOperation GetById(long id)
	    {
		    var operation = BusinessDomain.DataAccessProvider.GetOperationWithPartnerById<SupplierReturnOperation>(OperationType.GoodsInClient, id);

		    if (operation != null)
		    {
			    operation.LoadDetails();
			    // Details are loaded and IsDirty is cleared only for a found operation; otherwise
			    // null is returned.
			    operation.IsDirty = false;
		    }

		    return operation;
	    }

	    public new static SupplierReturnOperation GetPendingById(long operationId, long stockId)
	    {
		    var operation = BusinessDomain.DataAccessProvider.GetPendingOperation<SupplierReturnOperation>(OperationType.GoodsInClient, operationId, stockId);

		    if (operation != null)
		    {
			    operation.LoadDetails();
			    operation.IsDirty = false;
		    }

		    return operation;
	    }

	    public override void LoadDetails()
	    {
		    this.LoadDetails(false);
	    }

	    public static bool IsReversal(Payment payment)
	    {
		    return payment.Id < 0;
	    }

	    protected CashBookEntry CreateCashBookEntry(Payment payment)
	    {
		    var entry = new CashBookEntry()
		    {
			    Date = payment.Date,
			    Amount = payment.Quantity,
			    UserId = payment.UserId,
			    PaymentDirection = TurnoverDirection.Output,
			    LocationId = payment.ParentOperation.LocationId,
			    TurnoverType = TurnoverType.GoodsIn,
			    DescriptionTemplate = Translator.GetString(StringTable.GetString54())
		    };
		    // This replaces the location set in the initializer with the payment's cash book
		    // location when it is positive, and with the payment's own location otherwise. For
		    // example, CashBookLocationId 0 and LocationId 3 give 3.
		    entry.LocationId = payment.CashBookLocationId > 0 ? payment.CashBookLocationId : payment.LocationId;

		    return entry;
	    }
    }
}
