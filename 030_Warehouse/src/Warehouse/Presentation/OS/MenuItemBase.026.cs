using Warehouse.Business.Entities;

namespace Warehouse.Presentation.OS
{
	public partial class MenuItemBase
	{
		/// <summary>The item's own restriction (026's automatic transfers): a restricted item is hidden.</summary>
		public UserRestriction Restriction { get; private set; }

		public void SetRestriction (UserRestriction restriction)
		{
			Restriction = restriction;
			Widget.Visible = restriction.State != UserRestrictionState.Restricted;
		}
	}
}
