using Warehouse.Business;
using Warehouse.Business.Entities;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>The groups of items: code and name (the item list's Groups...).</summary>
	public class ChooseEditItemsGroup : ChooseEditGroup<ItemsGroup>
	{
		/// <summary>The group of that id is selected (none when null or not found).</summary>
		public ChooseEditItemsGroup (long? selectedId) : base (Translator.GetString ("Item groups"), selectedId)
		{
		}
	}
}
