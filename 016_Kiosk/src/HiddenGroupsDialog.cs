using System.Collections.Generic;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>The item groups the kiosk hides: the core's chooser of groups to hide under the name 016 calls.</summary>
	public class HiddenGroupsDialog : ChooseEditItemsGroupsToHide
	{
		public HiddenGroupsDialog (object parent)
		{
		}

		public void SetHiddenGroups (IEnumerable<long> ids)
		{
			SetSelectedItems (ids);
		}

		public List<long> GetHiddenGroups ()
		{
			return GetSelectedItems ();
		}
	}
}
