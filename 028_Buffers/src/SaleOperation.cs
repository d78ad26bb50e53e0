/*
 * Sale operation of type GoodsOutClient with SaleDetail2 lines, exposed through
 * IAdditionalOperation and the extension path in its attribute. Commit saves it in one database
 * transaction. New, new-finalized and locked operations get a fresh id, then lots are evaluated
 * and rows persisted. An edited operation whose total is zero is deleted. The static loaders
 * return operations with details loaded and IsDirty cleared.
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
    using System.Linq;

    [Extension("/Warehouse/Business/Operations")]
    public class SaleOperation : Operation<SaleDetail2>, IAdditionalOperation
    {
	    public OperationType Type => OperationType;

	    public SaleOperation() => this.operationType = OperationType.GoodsOutClient;

	    public Warehouse.Business.Operations.Operation GetByOperationId(long operationId)
	    {
		    return GetById(operationId);
	    }

	    public Warehouse.Business.Operations.Operation GetPendingOperation(long operationId, long sourceOperationId)
	    {
		    return GetPendingById(operationId, sourceOperationId);
	    }

	    public override void Commit()
	    {
		    bool editMode = true;
		    using (var dbTransaction = new DbTransaction(BusinessDomain.DataAccessProvider))
		    {
			    // The snapshot is taken before the id or any rows change.
			    dbTransaction.SnapshotObject(this, false);

			    // Only these three states count as new; any other state keeps its id and is
			    // handled as an edit.
			    switch (State)
			    {
				    case OperationState.New:
				    case OperationState.NewFinalized:
				    case OperationState.Locked:
					    this.id = CreateNewId();
					    editMode = false;
					    break;
			    }

			    // Lots are evaluated on the details before they are persisted.
			    LotsEvaluate(Details);
			    DataExtensions.DataProviderExtender.PersistRowFields(this, details.ToArray(), BusinessDomain.AppConfiguration.AllowNegativeAvailability, DataField.StoreQuantity);

			    // An edit that brings the total to zero deletes the operation id and logs the
			    // deletion; any other edit is logged as an edit. New operations log nothing here.
			    if (editMode && Number.IsZero(Total))
			    {
				    BusinessDomain.DataAccessProvider.DeleteOperationId(OperationType.GoodsOutClient, id);
				    ApplicationLogEntry.AddNew(string.Format(Translator.GetString(StringTable.GetString42()),
					    GetFormattedOperationNumber(id), BusinessDomain.GetFormattedDate(date)));
			    }
			    else if (editMode)
			    {
				    ApplicationLogEntry.AddNew(string.Format(Translator.GetString(StringTable.GetString43()),
					    GetFormattedOperationNumber(id), BusinessDomain.GetFormattedDate(date)));
			    }

			    if (editMode)
			    {
				    RemoveAllEmptyDetails();
			    }

			    // Complete is reached only if every step above succeeded without throwing.
			    dbTransaction.Complete();
		    }
	    }

	    public static LazyListModel<SaleOperation> ListOperations(DataQuery filter)
	    {
		    AddPartnerLocationFilters(ref filter, false, true);
		    return DataExtensions.DataProviderExtender.CreateScanModel<SaleOperation>(filter);
	    }

	    public static SaleOperation GetById(long id)
	    {
		    var operation = BusinessDomain.DataAccessProvider.GetOperationWithPartnerById<SaleOperation>(OperationType.GoodsOutClient, id);
		    if (operation == null)
			    return null;

		    operation.LoadDetails();
		    // IsDirty is cleared after LoadDetails so a freshly loaded operation does not count as
		    // modified.
		    operation.IsDirty = false;
		    return operation;
	    }

	    public static SaleOperation GetPendingById(long operationId, long stockId)
	    {
		    var operation = BusinessDomain.DataAccessProvider.GetPendingOperation<SaleOperation>(OperationType.GoodsOutClient, operationId, stockId);
		    if (operation == null)
			    return null;

		    operation.LoadDetails();
		    operation.IsDirty = false;
		    return operation;
	    }

	    public override void LoadDetails()
	    {
		    this.LoadDetails(false);
	    }
    }
}
