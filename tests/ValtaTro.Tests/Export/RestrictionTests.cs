using Warehouse.Business;
using Warehouse.Business.Entities;
using Xunit;

namespace ValtaTro.Tests.Export
{
	/// <summary>The restrictions 026's menus give their items (restricted by default, allowed for a level).</summary>
	public class RestrictionTests : DatabaseTest
	{
		[Fact]
		public void ALevelAllowedInCodeStaysAllowedWhenTheStoredRestrictionsAreReadAgain ()
		{
			Assert.True (BusinessDomain.LoginUser (BusinessDomain.DefaultAdminName, string.Empty));
			RestrictionNode node = new RestrictionNode ("mnuRepairCostOfThisTest", () => "Repair cost...").RestrictByDefaultFor (UserAccessLevel.Admin);
			BusinessDomain.RestrictionTree.InsertAfter ("mnuToolsSettings", node);
			Assert.Equal (UserRestrictionState.Restricted, BusinessDomain.RestrictionTree.GetRestriction ("mnuRepairCostOfThisTest"));
			node.SetRestriction (UserAccessLevel.Admin, "mnuRepairCostOfThisTest", UserRestrictionState.Allow);
			Assert.Equal (UserRestrictionState.Allowed, BusinessDomain.RestrictionTree.GetRestriction ("mnuRepairCostOfThisTest"));

			// Another part's menu reads the stored restrictions again (FrmMain.RefreshRestrictions (true)).
			BusinessDomain.RestrictionTree.ReloadRestrictions ();
			Assert.Equal (UserRestrictionState.Allowed, BusinessDomain.RestrictionTree.GetRestriction ("mnuRepairCostOfThisTest"));
		}
	}
}
