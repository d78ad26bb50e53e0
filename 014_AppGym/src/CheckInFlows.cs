/*
 * Runs front-desk member actions from the POS: check-ins, membership renewal and freezing, pass
 * sales, and partner dialogs. Paid actions build a Sale and hand it to ProcessSale. ProcessSale
 * runs price rules, the payment dialog and FinalizeWithRetry, and only once the sale is committed
 * does it run the caller's callback that applies the renewal or creates the pass. Day-pass
 * check-ins chain GetDayPassItem, a paid or unpaid pass, and CheckInWithSessionPass. Sales are
 * tied to LocationId 1 and to the user logged in at call time.
 */
using System;
using System.Linq;
using App.Strings;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Business.Display;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Business.Resv;
using Warehouse.Data;
using Warehouse.Data.Model;
using Warehouse.Presentation.Dialogs;

namespace App.Gym;

// POS operations on members: check-in, new customer, memberships and passes.

public static class CheckInFlows
{
	/// <summary>
	/// Fixed at 1 and passed to every sale builder here, and also to ApplySaleDetails for the
	/// location names.
	/// </summary>
	public static long LocationId { get; } = 1L;

	public static long UserId => BusinessDomain.LoggedUser.Id;

	/// <summary>
	/// The check-in is registered first, and a failure there propagates to the caller. Drawer and
	/// customer-screen failures are only logged, so the returned check-in stands either way.
	/// </summary>
	public static CheckIn CheckInMember(MemberStatus status, string? note = null)
	{
		CheckIn checkIn = GymService.RegisterCheckIn(status, UserId, note);
		var current = SchedulingConfiguration.Current;
		// The drawer opens only when the setting is on and the member may enter.
		if (current.PulseDrawerOnCheckIn && status.MayEnter)
		{
			try
			{
				BusinessDomain.DeviceManager.OpenCashDrawer(new FinalizeOperationOptions());
			}
			catch (Exception ex)
			{
				ErrorHandling.LogException(ex, ErrorSeverity.Warning);
			}
		}
		if (current.ShowOnCustomerScreen)
		{
			ShowCustomerScreenStatus(status);
		}
		return checkIn;
	}

	/// <summary>
	/// Re-reads today's status from the partner instead of showing the passed object.
	/// </summary>
	private static void ShowCustomerScreenStatus(MemberStatus status)
	{
		try
		{
			MemberStatus memberStatus = GymService.GetStatus(status.Partner, DateTime.Today);
			string name = memberStatus.Partner?.Name ?? string.Empty;
			// A blank or missing name selects the generic message; otherwise the trimmed name is
			// formatted into the other one.
			string message = (string.IsNullOrWhiteSpace(name) ? Translator.GetString(StringTable.GetString9()) : string.Format(Translator.GetString(StringTable.GetString8()), name.Trim()));
			string details;
			CustomerScreenTone tone;
			int warningDays = SchedulingConfiguration.Current.ExpiryWarningDays;
			switch (memberStatus.Kind)
			{
			case MemberStatusKind.Active:
				details = MemberDisplay.GetMembershipDescription(memberStatus) ?? MemberDisplay.GetStatusMessage(memberStatus);
				// Example: with ExpiryWarningDays 7, 5 days left gives Warning and 10 gives
				// Success. A setting of 0 or less never warns.
				tone = ((warningDays > 0 && memberStatus.DaysLeft <= warningDays) ? CustomerScreenTone.Warning : CustomerScreenTone.Success);
				break;
			case MemberStatusKind.Pass:
				details = MemberDisplay.GetPassDescription(memberStatus.Pass) ?? MemberDisplay.GetStatusMessage(memberStatus);
				// Warns when one session or fewer is left, except on a day pass.
				tone = ((memberStatus.PassRemaining <= 1 && !MemberDisplay.IsDayPass(memberStatus.Pass)) ? CustomerScreenTone.Warning : CustomerScreenTone.Success);
				break;
			case MemberStatusKind.NoAccess:
				details = MemberDisplay.GetStatusMessage(memberStatus);
				tone = CustomerScreenTone.Warning;
				break;
			case MemberStatusKind.Inactive:
				details = MemberDisplay.GetStatusMessage(memberStatus);
				tone = CustomerScreenTone.Neutral;
				break;
			default:
				details = MemberDisplay.GetStatusMessage(memberStatus);
				tone = CustomerScreenTone.Info;
				break;
			}
			CustomerScreen.ShowMessage(message, details, tone);
		}
		catch (Exception ex)
		{
			ErrorHandling.LogException(ex, ErrorSeverity.Warning);
		}
	}

	// Membership renewal and pass sales from the member screen.

	public static bool RenewMembership(MemberStatus status)
	{
		// The flow stops when IsDenied returns true (the sale is not allowed).
		if (GymAccessRestrictions.IsDenied(StringTable.GetString10()))
		{
			return false;
		}
		// A missing status or membership returns false with no dialog.
		if (status?.Membership == null)
		{
			return false;
		}
		Membership membership = status.Membership;
		if (membership.Status == MembershipStatus.Cancelled)
		{
			MessageError.ShowDialog(Translator.GetString(StringTable.GetString11()), ErrorSeverity.Info);
			return false;
		}
		// A frozen membership is set to Active and saved before the sale is built, so this stays
		// in effect even if the payment is later cancelled.
		if (membership.Status == MembershipStatus.Frozen)
		{
			membership.Status = MembershipStatus.Active;
			membership.CommitChanges();
		}
		Sale sale;
		try
		{
			// Build errors arrive as InvalidOperationException and are shown as info messages,
			// ending the flow.
			sale = ResvBookingService.BuildRenewalSale(membership, LocationId, UserId);
		}
		catch (InvalidOperationException ex)
		{
			MessageError.ShowDialog(ex.Message, ErrorSeverity.Info);
			return false;
		}
		// ApplyRenewal runs only from the commit callback, so a cancelled or failed payment never
		// calls it.
		return ProcessSale(sale, status.Partner, delegate
		{
			ResvBookingService.ApplyRenewal(membership);
		});
	}

	public static bool SellPass(Partner partner, long itemId, int sessions, DateTime? expiresAt)
	{
		return PurchasePass(partner, itemId, sessions, expiresAt) != null;
	}

	/// <summary>
	/// Returns the pass made inside the commit callback. Returns null for a missing partner, a sale
	/// that cannot be built, or a sale that never commits, because the result of ProcessSale is not
	/// read.
	/// </summary>
	private static SessionPass? PurchasePass(Partner partner, long itemId, int sessions, DateTime? expiresAt)
	{
		if (partner == null)
		{
			return null;
		}
		Sale sale;
		try
		{
			sale = ResvBookingService.BuildPassSale(partner.Id, itemId, LocationId, UserId);
		}
		catch (InvalidOperationException ex)
		{
			MessageError.ShowDialog(ex.Message, ErrorSeverity.Info);
			return null;
		}
		SessionPass? created = null;
		ProcessSale(sale, partner, delegate
		{
			// The pass is linked to the sale only when the sale id is positive; otherwise null is
			// passed.
			created = ResvBookingService.CreatePass(partner.Id, itemId, sessions, expiresAt, (sale.Id > 0) ? new long?(sale.Id) : null, UserId);
		});
		return created;
	}

	// Sale payment and finalization shared by membership renewal and pass sales.

	public static bool ProcessSale(Sale sale, Partner partner, Action onCommitted)
	{
		// The steps run in order: partner and location details, price rules before saving (false
		// ends the flow), the payment dialog (any result other than -5 ends with false), then
		// finalization.
		ApplySaleDetails(sale, partner);
		IManageableListModel<PriceRule> rules = PriceRule.GetAll();
		// This flag makes the after-save price rules and onCommitted run at most once across
		// finalize retries. The failure callback returns it.
		bool applied = false;
		if (!PriceRule.ApplyBeforeOperationSaved(sale, null, false, rules))
		{
			return false;
		}
		// The first cash payment type, or null if there is none, is passed to the payment dialog.
		PaymentType cashType = PaymentType.GetAll().FirstOrDefault((PaymentType p) => p.BaseType == BasePaymentType.Cash);
		EditNewPayment editNewPayment = new EditNewPayment(sale, cashType, false);
		if ((int)((DialogBase)editNewPayment).Run() != -5)
		{
			return false;
		}
		// Replaces any external payments on the sale with those entered in the dialog.
		sale.ExternalPayments.Clear();
		sale.ExternalPayments.AddRange(editNewPayment.ExternalPayments);
		// Entities are always committed; a fiscal receipt is added only when the dialog asks to
		// print one.
		FinalizeAction finalizeAction = FinalizeAction.CommitEntities;
		if (((EditNewPaymentBase)editNewPayment).PrintCashReceipt)
		{
			finalizeAction |= FinalizeAction.PrintFiscalReceipt;
		}
		return FinalizeWithRetry(new FinalizeOperationOptions
		{
			Sale = sale.GetSale(),
			Action = finalizeAction,
			// The payments made before (a booking's deposit) are on the receipt with the one received.
			FinalPayments = new Warehouse.Data.DataBinding.BindList<Payment>(sale.Payments.Where((Payment p) => p.Id > 0).Concat(editNewPayment.OriginalPayments)),
			OnSaleCommitted = delegate
			{
				if (!applied)
				{
					applied = true;
					PriceRule.ApplyAfterOperationSaved(sale, rules);
					onCommitted();
				}
			}
		}, () => applied);
	}

	/// <summary>
	/// Loops while the hardware error handler asks for a retry. A refusal of retry, or any other
	/// exception (after a warning dialog), returns onFailure().
	/// </summary>
	internal static bool FinalizeWithRetry(FinalizeOperationOptions options, Func<bool> onFailure)
	{
		HardwareErrorResponse hardwareErrorResponse;
		do
		{
			// Reset on each pass so a stale retry flag cannot carry over.
			hardwareErrorResponse = default(HardwareErrorResponse);
			try
			{
				BusinessDomain.DeviceManager.FinalizeOperation(options);
				return true;
			}
			catch (HardwareErrorException ex)
			{
				hardwareErrorResponse = BusinessDomain.DeviceManager.HandleHardwareError(ex);
				if (!hardwareErrorResponse.Retry)
				{
					return onFailure();
				}
				if (hardwareErrorResponse.RetryWithoutPrint)
				{
					// Clears the Print bits from the action so the next attempt runs without them;
					// all other bits are kept.
					options.Action &= ~FinalizeAction.Print;
				}
			}
			catch (Exception ex2)
			{
				MessageError.ShowDialog(Translator.GetString(StringTable.GetString12()), ErrorSeverity.Warning, ex2);
				return onFailure();
			}
		}
		while (hardwareErrorResponse.Retry);
		return true;
	}

	/// <summary>
	/// A location that is not found leaves both location names null.
	/// </summary>
	internal static void ApplySaleDetails(Sale sale, Partner partner)
	{
		Location location = Location.GetById(LocationId);
		sale.PartnerName = partner.Name;
		sale.PartnerName2 = partner.Name2;
		sale.Location = location?.Name;
		sale.Location2 = location?.Name2;
		sale.UserId = BusinessDomain.LoggedUser.Id;
		sale.LoggedUserName = BusinessDomain.LoggedUser.Name;
	}

	/// <summary>
	/// Shows a message and returns null when the setting is 0 or less, the item is not found, or
	/// the item is deleted.
	/// </summary>
	public static Item? GetDayPassItem()
	{
		long dayPassItemId = SchedulingConfiguration.Current.DayPassItemId;
		Item item = ((dayPassItemId > 0) ? Item.GetById(dayPassItemId) : null);
		if (item == null || item.Deleted)
		{
			MessageError.ShowDialog(Translator.GetString(StringTable.GetString13()), ErrorSeverity.Info);
			return null;
		}
		return item;
	}

	public static CheckIn? CheckInWithPass(Partner partner)
	{
		if (GymAccessRestrictions.IsDenied(StringTable.GetString10()))
		{
			return null;
		}
		if (partner == null)
		{
			return null;
		}
		Item item = GetDayPassItem();
		if (item == null)
		{
			return null;
		}
		// One session expiring today, sold through the normal paid sale flow.
		SessionPass sessionPass = PurchasePass(partner, item.Id, 1, DateTime.Today);
		if (sessionPass == null)
		{
			return null;
		}
		return CheckInWithSessionPass(partner, sessionPass, null);
	}

	/// <summary>
	/// Eligible only when the feature is on, there is no membership or current pass, and the
	/// partner has no passes and no check-ins since 1900, which in practice covers the whole
	/// history.
	/// </summary>
	public static bool IsFreeTrialEligible(MemberStatus status)
	{
		if (status?.Partner == null || !SchedulingConfiguration.Current.FreeTrialEnabled || status.HasMembership || status.Pass != null)
		{
			return false;
		}
		int passCount = SessionPass.GetByPartner(status.Partner.Id).Count;
		int checkInCount = CheckIn.GetByPartner(status.Partner.Id, new DateTime(1900, 1, 1)).Count;
		return passCount == 0 && checkInCount == 0;
	}

	public static CheckIn? CheckInNewPass(Partner partner)
	{
		if (GymAccessRestrictions.IsDenied(StringTable.GetString14()))
		{
			return null;
		}
		if (partner == null)
		{
			return null;
		}
		Item item = GetDayPassItem();
		if (item == null)
		{
			return null;
		}
		SessionPass sessionPass;
		try
		{
			// Creates a one-session pass with no sale behind it, since the sale id argument is
			// null.
			sessionPass = ResvBookingService.CreatePass(partner.Id, item.Id, 1, DateTime.Today, null, UserId);
			// The pass note stores the untranslated string, while the check-in note below gets its
			// translation.
			sessionPass.Note = StringTable.GetString15();
			sessionPass.CommitChanges();
		}
		catch (Exception ex)
		{
			MessageError.ShowDialog(ex.Message, ErrorSeverity.Warning, ex);
			return null;
		}
		return CheckInWithSessionPass(partner, sessionPass, Translator.GetString(StringTable.GetString15()));
	}

	/// <summary>
	/// Puts the pass on a fresh status so CheckInMember sees it. A session is used only after the
	/// check-in succeeds. A failed session use is shown, but the check-in is still returned.
	/// </summary>
	private static CheckIn? CheckInWithSessionPass(Partner partner, SessionPass pass, string? note)
	{
		MemberStatus status = GymService.GetStatus(partner, DateTime.Today);
		status.Pass = pass;
		CheckIn checkIn;
		try
		{
			checkIn = CheckInMember(status, note);
		}
		catch (Exception ex)
		{
			MessageError.ShowDialog(ex.Message, ErrorSeverity.Warning, ex);
			return null;
		}
		try
		{
			ResvBookingService.UsePassSession(pass);
		}
		catch (Exception ex2)
		{
			MessageError.ShowDialog(ex2.Message, ErrorSeverity.Info, ex2);
		}
		return checkIn;
	}

	/// <summary>
	/// Uses one session of the current pass. Exceptions other than InvalidOperationException
	/// propagate to the caller.
	/// </summary>
	public static bool UsePass(MemberStatus status)
	{
		if (status?.Pass == null)
		{
			return false;
		}
		try
		{
			ResvBookingService.UsePassSession(status.Pass);
			return true;
		}
		catch (InvalidOperationException ex)
		{
			MessageError.ShowDialog(ex.Message, ErrorSeverity.Info);
			return false;
		}
	}

	public static bool ToggleMembershipFreeze(MemberStatus status)
	{
		if (GymAccessRestrictions.IsDenied(StringTable.GetString16()))
		{
			return false;
		}
		Membership membership = status?.Membership;
		if (membership == null)
		{
			return false;
		}
		try
		{
			// Active memberships are frozen after confirmation. Otherwise the membership is
			// unfrozen only when the status reports frozen, and false is returned for any other
			// state.
			if (membership.Status == MembershipStatus.Active)
			{
				using (MessageOkCancel messageOkCancel = new MessageOkCancel(Translator.GetString(StringTable.GetString17()), string.Empty, string.Format(Translator.GetString(StringTable.GetString18()), status.Partner.Name), StringTable.GetString6()))
				{
					if ((int)((DialogBase)messageOkCancel).Run() != -5)
					{
						return false;
					}
				}
				ResvBookingService.FreezeMembership(membership);
			}
			else
			{
				if (!status.IsFrozen)
				{
					return false;
				}
				ResvBookingService.UnfreezeMembership(membership);
			}
			return true;
		}
		catch (InvalidOperationException ex)
		{
			MessageError.ShowDialog(ex.Message, ErrorSeverity.Info);
			return false;
		}
	}

	public static bool EditPartner(Partner partner)
	{
		if (GymAccessRestrictions.IsDenied(StringTable.GetString19()))
		{
			return false;
		}
		if (partner == null)
		{
			return false;
		}
		using EditNewPartner editNewPartner = new EditNewPartner(partner);
		if ((int)((DialogBase)editNewPartner).Run() != -5)
		{
			return false;
		}
		// Clearing the cache makes later Partner.Cache lookups, such as BookingView.PartnerName,
		// load fresh data.
		editNewPartner.GetPartner().CommitChanges();
		Partner.Cache.Clear();
		return true;
	}

	public static Partner? CreatePartner(string? cardNumber = null)
	{
		if (GymAccessRestrictions.IsDenied(StringTable.GetString19()))
		{
			return null;
		}
		Partner partner = new Partner();
		// A supplied card number pre-fills the new partner.
		if (!string.IsNullOrEmpty(cardNumber))
		{
			partner.CardNumber = cardNumber;
		}
		using EditNewPartner editNewPartner = new EditNewPartner(partner, null, false);
		if ((int)((DialogBase)editNewPartner).Run() != -5)
		{
			return null;
		}
		Partner result = editNewPartner.GetPartner().CommitChanges();
		Partner.Cache.Clear();
		return result;
	}

	public static Partner? ChoosePartner()
	{
		using ChooseEditPartner dialog = new ChooseEditPartner(true, string.Empty);
		if ((int)((DialogBase)dialog).Run() != -5)
		{
			return null;
		}
		// Returns the first selected partner, or null if nothing was chosen or the dialog ended
		// with a result other than -5.
		return dialog.SelectedItems.FirstOrDefault();
	}
}
