using Warehouse.Business;
using Warehouse.Business.Entities;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>The groups of locations: code and name.</summary>
	public class ChooseEditLocationsGroup : ChooseEditGroup<LocationsGroup>
	{
		/// <summary>The group of that id is selected (none when null or not found).</summary>
		public ChooseEditLocationsGroup (long? selectedId) : base (Translator.GetString ("Locations groups"), selectedId)
		{
		}
	}
}
