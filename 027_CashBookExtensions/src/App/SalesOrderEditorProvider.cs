/*
 * Registers an operation editor for sales orders. Its page is a SalesOrderPage built from the
 * given id, which is null unless the id is a boxed long.
 */
using Warehouse.Data;
using Warehouse.Presentation;

namespace App
{
    [ValtaTro.Addins.ExtensionAttribute("/Warehouse/Presentation/OperationEditor")]
    public class SalesOrderEditorProvider : IOperationEditor
    {
        #region IOperationEditor Membri di

		public OperationType SupportedType
		{
			get
			{
				return OperationType.SalesOrder;
			}
		}

		public WbpOperationBase GetEditorPage(object idOperation)
		{
			return new SalesOrderPage(idOperation as long?);
		}

        #endregion
    }
}
