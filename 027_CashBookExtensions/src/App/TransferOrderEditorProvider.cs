/*
 * Registers an operation editor for transfer orders. Its page is a WbpTransferOrder built from the
 * given id, which is null unless the id is a boxed long.
 */
using Warehouse.Data;
using Warehouse.Presentation;

namespace App
{
    [ValtaTro.Addins.ExtensionAttribute("/Warehouse/Presentation/OperationEditor")]
    public class TransferOrderEditorProvider : IOperationEditor
    {
        #region IOperationEditor Membri di

		public OperationType SupportedType
		{
			get
			{
				return OperationType.TransferOrder;
			}
		}

		public WbpOperationBase GetEditorPage(object idOperation)
		{
			return new WbpTransferOrder(idOperation as long?);
		}

        #endregion
    }
}
