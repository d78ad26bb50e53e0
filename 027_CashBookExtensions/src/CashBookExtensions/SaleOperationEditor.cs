/*
 * Registers, at the OperationEditor extension point, an editor that declares ConsignmentOut as the
 * operation type it handles.
 */
using ValtaTro.Addins;
using Warehouse.Presentation;

namespace CashBookExtensions
{
	[Extension("/Warehouse/Presentation/OperationEditor")]
	internal sealed partial class SaleOperationEditor : Warehouse.Presentation.IOperationEditor
	{
		public Warehouse.Data.OperationType SupportedType {
			get
			{ return Warehouse.Data.OperationType.ConsignmentOut; }
		}
	}
}
