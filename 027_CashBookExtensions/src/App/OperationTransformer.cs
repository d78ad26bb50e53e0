/*
 * Converts a set of selected operations into an operation of another type by opening the matching
 * document form prefilled from the first operation, then acting only once the user saves it. In
 * annul mode the save annuls every selected operation, unless one falls before the close time.
 * Otherwise the save is recorded as an OperationTransformation row linking the source to the new
 * operation. Each save handler removes itself on its first call, so it runs once per form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business;
using Warehouse.Business.Operations;
using Warehouse.Business.Parameters;
using Warehouse.Data;
using Warehouse.Component;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using App.Localization;

namespace App
{
    internal static class OperationTransformer
    {
        private static Func<Operation, Operation> FuncClone;
        private static Operation CloneOperation(Operation operation)
        {
            return (Operation)operation.Clone();
        }
        
        public static void TransformOperations(IEnumerable<Operation> operations, OperationType operationTypeTo, OperationDetailsType resultTypeResponse = OperationDetailsType.None, bool annul = false)
        {
            List<Operation> FunList = operations.ToList();
            // Only the first operation seeds the form and the link record; the rest of the list is
            // used only when annulling.
            var FromOperation = FunList.FirstOrDefault();
            if (annul)
            {
                // When the factory returns null, the method does nothing in either branch.
                WbpOperationBase WbpOperBase = WbpOperationFactory.Create(operationTypeTo, resultTypeResponse);

                if (WbpOperBase != null)
                {
                    EventHandler<OperationSavedEventArgs> OperationSavedHandler = null;
                    OperationSavedHandler = delegate (object sender, OperationSavedEventArgs e)
                    {
                        // Unsubscribing first keeps a later save on the same form from repeating
                        // the annulment.
                        WbpOperBase.OperationSaved -= OperationSavedHandler;

                        DateTime closeDatetime = BusinessDomain.GetCloseOperationsDatetime();
                        foreach (Operation operation in FunList)
                        {
                            // In 24-hour mode the full TimeStamp is compared with the close time;
                            // otherwise only Date is. Example: with 24-hour mode off, an operation
                            // dated one day before closeDatetime is rejected.
                            if ((BusinessDomain.AppConfiguration.Mode24Hours ? operation.TimeStamp : operation.Date).CompareTo(closeDatetime) < 0)
                            {
                                MessageError.ShowDialog(string.Format(Translator.GetString(StringTable.GetString432()), BusinessDomain.GetFormattedDateTime(closeDatetime)));
                                // This stops at the first operation in a closed period, before any
                                // operation in the list is annulled.
                                return;
                            }
                        }
                        // Reached only when no operation fell before the close time.
                        foreach (Operation operation in FunList)
                            operation.Annul(true);
                    };
                    WbpOperBase.OperationSaved += OperationSavedHandler;
                    Operation operationToShow = WbpOperationFactory.CloneForEquivalent(FromOperation, operationTypeTo);
                    WbpOperBase.ShowForm(operationToShow);

                }
            }
            else {

                WbpOperationBase WbpOperBase = WbpOperationFactory.Create(operationTypeTo, resultTypeResponse);

                if (WbpOperBase != null)
                {
                    EventHandler<OperationSavedEventArgs> OperationSavedHandler = null;
                    OperationSavedHandler = delegate (object sender, OperationSavedEventArgs e)
                    {
                        WbpOperBase.OperationSaved -= OperationSavedHandler;
                        Operation operationReferenced = e.Operation;
                        // If the pending save does not complete, the handler returns without
                        // writing any link record.
                        if(!WbpOperBase.WaitForPendingOperationCompletion(operationReferenced, e.LocationId))
                            return;

                        // Root and From are both set to the first selected operation.
                        OperationTransformation oTrans = new OperationTransformation
                        {
                            RootOperationId = FromOperation.Id,
                            RootOperationType = FromOperation.OperationType,
                            FromOperationId = FromOperation.Id,
                            FromOperationType = FromOperation.OperationType,
                            ToOperationId = operationReferenced.Id,
                            ToOperationType = operationReferenced.OperationType,
                            UserId = BusinessDomain.LoggedUser.Id,
                        };
                        oTrans.A();
                    };
                    WbpOperBase.OperationSaved += OperationSavedHandler;
                    Operation operationToShow = WbpOperationFactory.CloneForEquivalent(FromOperation, operationTypeTo);
                    WbpOperBase.ShowForm(operationToShow);
                }
            }
        }
    }
}
