using Warehouse.Business;
using Warehouse.Business.Entities;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>The groups of partners: code and name.</summary>
	public class ChooseEditPartnersGroup : ChooseEditGroup<PartnersGroup>
	{
		/// <summary>The group of that id is selected (none when null or not found).</summary>
		public ChooseEditPartnersGroup (long? selectedId) : base (Translator.GetString ("Partners groups"), selectedId)
		{
		}
	}
}
