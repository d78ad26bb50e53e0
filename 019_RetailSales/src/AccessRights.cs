using System.Collections.Generic;
using AccessRestrictions;

namespace Retail.Sales
{
	/// <summary>The rights 019 checks: the front office's restriction checks (013) under the names 019 calls.</summary>
	public static class AccessRights
	{
		public static string SeeOperationsFromAnotherUsers => RestrictionChecks.SeeOperationsFromAnotherUsers;

		public static string MenuRetail => RestrictionChecks.MenuRetail;

		public static string DeleteRow => RestrictionChecks.DeleteRow;

		public static string DeleteAllRows => RestrictionChecks.DeleteAllRows;

		public static string SaveDraft => RestrictionChecks.SaveDraft;

		public static string ShowDraft => RestrictionChecks.ShowDraft;

		public static string EditSale => RestrictionChecks.EditSale;

		public static string Shift => RestrictionChecks.Shift;

		public static string ChangePartner => RestrictionChecks.ChangePartner;

		public static string ChangeDiscount => RestrictionChecks.ChangeDiscount;

		public static string ChangeVATExempt => RestrictionChecks.ChangeVATExempt;

		public static string SaleReturn => RestrictionChecks.SaleReturn;

		public static string TransferOrder => RestrictionChecks.TransferOrder;

		public static string SalesTouchFinishOperation => RestrictionChecks.SalesTouchFinishOperation;

		/// <summary>The modules the base profile of users gets (a start-up page adds its own).</summary>
		public static List<string> BaseProfileModules { get; } = new List<string> ();

		/// <summary>Whether the restriction applies to the user (and so whether to keep to one's own documents).</summary>
		public static bool RecentAccessPrivilege (string restriction, bool showError, bool askOperator)
		{
			return RestrictionChecks.RequireRestriction (restriction, showError, askOperator);
		}

		/// <summary>Whether the logged user may do it.</summary>
		public static bool HasAccess (string restriction)
		{
			// RestrictionChecks.IsRestrictionDenied answers whether the feature is allowed.
			return RestrictionChecks.IsRestrictionDenied (restriction);
		}

		public static bool Check (string restriction) => HasAccess (restriction);

		public static bool Authorize (string restriction) => HasAccess (restriction);

		/// <summary>Whether the user may not do it (shown and, when asked, another operator's password taken).</summary>
		public static bool IsDenied (string restriction, bool showError, bool askOperator)
		{
			return RestrictionChecks.RequireRestriction (restriction, showError, askOperator);
		}

		public static bool IsRestricted (string restriction, bool showError, bool askOperator) => IsDenied (restriction, showError, askOperator);

		public static bool RequestAccessKey (string restriction, bool showError, bool askOperator) => IsDenied (restriction, showError, askOperator);

		public static void AddBaseProfileModule (string module)
		{
			if (!BaseProfileModules.Contains (module))
				BaseProfileModules.Add (module);
		}
	}

	/// <summary>The permitted actions 019's layout checks: the same restriction checks as <see cref="AccessRights"/>.</summary>
	public static class License
	{
		public static string OpenCashDrawer => RestrictionChecks.OpenCashDrawer;

		public static string Shift => RestrictionChecks.Shift;

		public static string LogoOut => RestrictionChecks.LogoOut;

		public static bool PermittedAction (string action) => AccessRights.HasAccess (action);

		/// <summary>Whether the action is refused (the refusal shown when asked).</summary>
		public static bool EvaluatePermittedAction (string action, bool showError, bool askOperator) => AccessRights.IsDenied (action, showError, askOperator);
	}
}
