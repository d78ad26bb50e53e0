/*
 * Registers an operation editor for ConsignmentIn operations. GetEditorPage opens a
 * WbpConsignmentIn page and passes the argument as a nullable long, so a value of any other type
 * arrives as null.
 */
using ValtaTro.Addins;
using Warehouse.Presentation;

namespace CashBookExtensions
{
	[Extension("/Warehouse/Presentation/OperationEditor")]
	public class DefaultOperationEditor : Warehouse.Presentation.IOperationEditor
	{
		public Warehouse.Data.OperationType SupportedType {
			get
			{ return Warehouse.Data.OperationType.ConsignmentIn; }
		}

		public Warehouse.Presentation.WbpOperationBase GetEditorPage (object aa)
		{
			return new WbpConsignmentIn (aa as long?);
		}
	}
}
