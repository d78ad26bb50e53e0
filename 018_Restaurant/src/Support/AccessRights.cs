/*
 * Forwards each restriction name and check the restaurant uses to RestrictionChecks, adding no
 * logic of its own, so both modules share the same names and the same admin login. Each name
 * property reads RestrictionChecks again on every get. HasAccess, HasRestriction and IsGranted
 * return IsRestrictionDenied's answer unchanged, and IsActionAllowed returns the per-user form of
 * it. The checks that take two flags return RequireRestriction's answer, and only Authorize
 * negates it.
 */
using AccessRestrictions;
using Warehouse.Data;

namespace Restaurant
{
	/// <summary>
	/// The rights the restaurant checks: the front office's restriction checks (013) under the names 018 calls.
	/// The names that ask whether a user may (HasAccess, HasRestriction, IsGranted, IsActionAllowed, Authorize)
	/// answer true when allowed; the names that ask whether an action is barred (IsDenied, IsRestricted,
	/// CheckRestriction, DisplayAccess, A) answer true when barred, and show the error or ask another
	/// operator's password as their flags say.
	/// </summary>
	public static class AccessRights
	{
		public static string SalesTouchFinishOperation => RestrictionChecks.SalesTouchFinishOperation;
		public static string SeeOperationsFromAnotherUsers => RestrictionChecks.SeeOperationsFromAnotherUsers;
		public static string AddAdvancedPayment => RestrictionChecks.AddAdvancedPayment;
		public static string ChangePartner => RestrictionChecks.ChangePartner;
		public static string ChangeDiscount => RestrictionChecks.ChangeDiscount;
		public static string ChangeSalePrice => RestrictionChecks.ChangeSalePrice;
		public static string ChangeVATExempt => RestrictionChecks.ChangeVATExempt;
		public static string Shift => RestrictionChecks.Shift;
		public static string NewOperation => RestrictionChecks.NewOperation;
		public static string SaveOperation => RestrictionChecks.SaveOperation;
		public static string CancelOperation => RestrictionChecks.CancelOperation;
		public static string SplitOperation => RestrictionChecks.SplitOperation;
		public static string OpenBottleOperation => RestrictionChecks.OpenBottleOperation;
		public static string MergeOperation => RestrictionChecks.MergeOperation;
		public static string ReloadAllOrders => RestrictionChecks.ReloadAllOrders;
		public static string PrintReceipt => RestrictionChecks.PrintReceipt;
		public static string OpenCashDrawer => RestrictionChecks.OpenCashDrawer;
		public static string EditSavedOrder => RestrictionChecks.EditSavedOrder;
		public static string EditModifiers => RestrictionChecks.EditModifiers;
		public static string Reservations => RestrictionChecks.Reservations;
		public static string NewReservation => RestrictionChecks.NewReservation;
		public static string EditReservation => RestrictionChecks.EditReservation;
		public static string StartReservation => RestrictionChecks.StartReservation;
		public static string DeleteReservation => RestrictionChecks.DeleteReservation;
		public static string TransferOrder => RestrictionChecks.TransferOrder;

		/// <summary>
		/// Both get and set go to RestrictionChecks, so a value set here is the one that module
		/// reads.
		/// </summary>
		public static long AdminLoginUserId {
			get => RestrictionChecks.AdminLoginUserId;
			set => RestrictionChecks.AdminLoginUserId = value;
		}

		/// <summary>
		/// All three return IsRestrictionDenied's value as it is, so they always agree for the same
		/// name.
		/// </summary>
		public static bool HasAccess (string name) => RestrictionChecks.IsRestrictionDenied (name);

		public static bool HasRestriction (string name) => RestrictionChecks.IsRestrictionDenied (name);

		public static bool IsGranted (string name) => RestrictionChecks.IsRestrictionDenied (name);

		/// <summary>
		/// The user id is passed on, so this asks about that user rather than the logged one.
		/// </summary>
		public static bool IsActionAllowed (string name, long userId) => RestrictionChecks.IsRestrictionDeniedForUser (name, userId);

		/// <summary>
		/// This is the only negated forward: for the same name and flags, Authorize and IsDenied
		/// always return opposite values.
		/// </summary>
		public static bool Authorize (string name, bool showError, bool askOperator) => !RestrictionChecks.RequireRestriction (name, showError, askOperator);

		public static bool IsDenied (string name, bool showError, bool askOperator) => RestrictionChecks.RequireRestriction (name, showError, askOperator);

		public static bool IsRestricted (string name, bool showError, bool askOperator) => RestrictionChecks.RequireRestriction (name, showError, askOperator);

		public static bool CheckRestriction (string name, bool showError, bool askOperator) => RestrictionChecks.RequireRestriction (name, showError, askOperator);

		public static bool DisplayAccess (string name, bool showError, bool askOperator) => RestrictionChecks.RequireRestriction (name, showError, askOperator);

		/// <summary>
		/// Passes forceDisabled and keySensitive in the places where IsDenied passes showError and
		/// askOperator.
		/// </summary>
		public static bool A (string name, bool forceDisabled, bool keySensitive) => RestrictionChecks.RequireRestriction (name, forceDisabled, keySensitive);

		/// <summary>Whether the logged user may take payments of the kind.</summary>
		public static bool A (BasePaymentType paymentType) => RestrictionChecks.IsPaymentTypeAllowed (paymentType);
	}

}
