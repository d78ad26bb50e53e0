using AccessRestrictions;

namespace Retail.Sales
{
	/// <summary>The rights 019 checks: the front office's restriction checks (013) under the names 019 calls.</summary>
	public static class AccessRights
	{
		public static string SeeOperationsFromAnotherUsers => RestrictionChecks.SeeOperationsFromAnotherUsers;

		/// <summary>Whether the restriction applies to the user (and so whether to keep to one's own documents).</summary>
		public static bool RecentAccessPrivilege (string restriction, bool showError, bool askOperator)
		{
			return RestrictionChecks.RequireRestriction (restriction, showError, askOperator);
		}
	}
}
