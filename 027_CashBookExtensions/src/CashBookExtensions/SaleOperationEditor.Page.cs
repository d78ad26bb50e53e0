using Warehouse.Presentation;

namespace CashBookExtensions
{
	internal sealed partial class SaleOperationEditor
	{
		/// <summary>The consignment-sale page of the document of that number (a long), or of a new one.</summary>
		public WbpOperationBase GetEditorPage (object parameter)
		{
			return new MenuIds (parameter as long?);
		}
	}
}
