/*
 * Checks RestrictionChecks against a Reports node that the test places in the core's restriction
 * tree, restricted by default for operators. The logged user is swapped for an administrator and
 * then an operator. The saved user is restored and the node removed in finally, so later tests see
 * the tree and the user as before. For the administrator RequireRestriction gives false and
 * IsRestrictionDenied true, and for the operator the reverse.
 */
using AccessRestrictions;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Xunit;

namespace ValtaTro.Tests.Sales
{
	/// <summary>013's restriction checks on the core's restriction tree.</summary>
	public class RestrictionChecksTests : DatabaseTest
	{
		[Fact]
		public void ReportsAllowedForTheAdministratorAndDeniedForAnOperator ()
		{
			// A node of that name another test's menu left in the program's tree would be found first.
			foreach (RestrictionNode node in System.Linq.Enumerable.ToList (BusinessDomain.RestrictionTree.Root.GetAllNodes ()))
				node.RemoveNode (RestrictionChecks.Reports);
			BusinessDomain.RestrictionTree.Root.RemoveNode (RestrictionChecks.Reports);
			BusinessDomain.RestrictionTree.InsertAfter (null, new RestrictionNode (RestrictionChecks.Reports, null).RestrictByDefaultFor (UserAccessLevel.Operator));
			User saved = BusinessDomain.LoggedUser;
			try {
				// The users are built in memory. Only their level differs for the checks.
				BusinessDomain.LoggedUser = new User { Id = 1, UserLevel = UserAccessLevel.Administrator };
				Assert.False (RestrictionChecks.RequireRestriction (RestrictionChecks.Reports, false, false));
				Assert.True (RestrictionChecks.IsRestrictionDenied (RestrictionChecks.Reports));

				BusinessDomain.LoggedUser = new User { Id = 7, UserLevel = UserAccessLevel.Operator };
				Assert.True (RestrictionChecks.RequireRestriction (RestrictionChecks.Reports, false, false));
				Assert.False (RestrictionChecks.IsRestrictionDenied (RestrictionChecks.Reports));
			} finally {
				BusinessDomain.LoggedUser = saved;
				BusinessDomain.RestrictionTree.Root.RemoveNode (RestrictionChecks.Reports);
			}
		}
	}
}
