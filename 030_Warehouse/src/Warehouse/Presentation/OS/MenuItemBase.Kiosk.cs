using Warehouse.Business;
using Warehouse.Business.Entities;

namespace Warehouse.Presentation.OS
{
	public partial class MenuItemBase
	{
		/// <summary>The state of the item's restriction node (its <see cref="Name"/>) for the user of that id.</summary>
		public UserRestrictionState GetRestriction (long userId)
		{
			return BusinessDomain.RestrictionTree.GetRestriction (Name, userId);
		}
	}
}
