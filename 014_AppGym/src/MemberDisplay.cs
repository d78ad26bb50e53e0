/*
 * Builds the display text and style keys that describe members, memberships, session passes and
 * bookings, with wording switched between a gym set and a spa set. Most members look up a
 * StringTable entry and pass it through Translator. Mode is read again from
 * SchedulingConfiguration.Instance on every access, and IsSpa and all the word properties depend
 * on it, so no label is cached and each follows the configuration as it is loaded at that moment.
 * GetStatusMessage and GetMembershipDescription branch on a MemberStatus, and the pass text leans
 * on IsDayPass and IsComplimentary to choose between a single-visit form and a remaining-of-total
 * form. Dates pass through FormatDate and times through FormatTimeOfDay, so these texts share the
 * same formatting.
 */
using System;
using System.Linq;
using App.Strings;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Resv;

namespace App.Gym
{
    /// <summary>
    /// The class holds no fields of its own; every value is worked out again on each call from
    /// configuration, caches and the translator.
    /// </summary>
    public static class MemberDisplay
    {
        public const string FreeTrialNote = "Free trial";

        // -- shared display formatting ---------------------------------------

        public static string FormatDate(DateTime date) => BusinessDomain.GetFormattedDate(date);

        /// <summary>
        /// Adds the span to today's midnight so the string-table format pattern can be applied to a
        /// DateTime. Because the date part is today, a span of 24 hours or more lands on a later
        /// day, and what then shows depends on that pattern.
        /// </summary>
        public static string FormatTimeOfDay(TimeSpan time) => DateTime.Today.Add(time).ToString(StringTable.GetString129());

        /// <summary>
        /// Treats the value as minutes after midnight; for example 570 becomes a 9:30 span before
        /// formatting.
        /// </summary>
        public static string FormatMinutes(int minutes) => FormatTimeOfDay(TimeSpan.FromMinutes(minutes));

        // ISO weekday, Monday = 1 ... Sunday = 7 (DayOfWeek counts Sunday as 0).
        public static int GetIsoDayNumber(DateTime date) => date.DayOfWeek != 0 ? (int)date.DayOfWeek : 7;

        /// <summary>
        /// The remainder maps ISO 7 back to DayOfWeek 0 (Sunday), and 1 to 6 pass through
        /// unchanged, so 3 gives Wednesday. Values above 7 wrap around, so 8 gives Monday.
        /// </summary>
        public static string GetDayName(int isoDay) => Translator.GetDayOfWeek((DayOfWeek)(isoDay % 7));

        /// <summary>
        /// Each of the four named kinds has its own text, and every other kind shares the one
        /// default text.
        /// </summary>
        public static string GetStatusLabel(MemberStatusKind kind)
        {
            switch (kind)
            {
                case MemberStatusKind.MembershipPaid:
                    return Translator.GetString(StringTable.GetString907());

                case MemberStatusKind.PassValid:
                    return Translator.GetString(StringTable.GetString908());

                case MemberStatusKind.FeeOverdue:
                    return Translator.GetString(StringTable.GetString909());

                case MemberStatusKind.MembershipFrozen:
                    return Translator.GetString(StringTable.GetString910());

                default:
                    return Translator.GetString(StringTable.GetString114());
            }
        }

        /// <summary>
        /// Paid and pass-valid share a style, so both good states look alike. Any kind not named
        /// here takes the default style.
        /// </summary>
        public static string GetStatusStyle(MemberStatusKind kind)
        {
            switch (kind)
            {
                case MemberStatusKind.MembershipPaid:
                case MemberStatusKind.PassValid:
                    return StringTable.GetString125();

                case MemberStatusKind.FeeOverdue:
                    return StringTable.GetString133();

                case MemberStatusKind.MembershipFrozen:
                    return StringTable.GetString257();

                default:
                    return StringTable.GetString126();
            }
        }

        /// <summary>
        /// The text depends on both the kind and, for most kinds, the Spa or Gym mode. The paid
        /// case returns FeePaid, which makes that mode choice itself.
        /// </summary>
        public static string GetStatusMessage(MemberStatus status)
        {
            switch (status.Kind)
            {
                case MemberStatusKind.MembershipPaid:
                    return FeePaid;

                case MemberStatusKind.PassValid:
                    // IsDayPass is false for a null Pass, so a status with no pass gets the
                    // multi-session wording.
                    return IsDayPass(status.Pass)
                        ? Translator.GetString(StringTable.GetString123(), null)
                        : Translator.GetString(StringTable.GetString911(), null);

                case MemberStatusKind.FeeOverdue:
                    // DaysOverdue fills placeholder {0} of whichever template the mode selects.
                    return string.Format(IsSpa
                        ? Translator.GetString(StringTable.GetString913())
                        : Translator.GetString(StringTable.GetString912()), status.DaysOverdue);

                case MemberStatusKind.MembershipFrozen:
                    return IsSpa
                        ? Translator.GetString(StringTable.GetString915())
                        : Translator.GetString(StringTable.GetString914());

                default:
                    return IsSpa
                        ? Translator.GetString(StringTable.GetString917())
                        : Translator.GetString(StringTable.GetString916());
            }
        }

        /// <summary>
        /// Returns null when there is no membership, so a caller can leave the line out. The checks
        /// run in a fixed order: frozen, then estimate, then overdue, then zero days left, then the
        /// normal case. Only the first match is used.
        /// </summary>
        public static string GetMembershipDescription(MemberStatus status)
        {
            Membership membership = status.Membership;
            if (membership is null) return null;

            Item item = Item.Cache.GetById(membership.ItemId);
            // When the item is found, its name is joined to the text by GetString29. An unknown
            // item gives an empty prefix, so the text starts directly with the state.
            string name = item is not null ? item.Name + StringTable.GetString29() : string.Empty;

            // This branch relies on FrozenAt having a value whenever IsFrozen is set, because the
            // cast from the nullable throws otherwise. It shows both the freeze date and the
            // paid-through date.
            if (status.IsFrozen)
                return name
                    + string.Format(Translator.GetString(StringTable.GetString918()), FormatDate((DateTime)membership.FrozenAt))
                    + StringTable.GetString29()
                    + string.Format(Translator.GetString(StringTable.GetString919()), FormatDate(membership.PaidThrough));

            // An estimate is checked before the day counts, so it shows its paid-through date even
            // when DaysOverdue is positive.
            if (membership.Status == MembershipStatus.Estimate)
                return name + Translator.GetString(StringTable.GetString920())
                    + StringTable.GetString29()
                    + string.Format(Translator.GetString(StringTable.GetString919()), FormatDate(membership.PaidThrough));

            // With DaysOverdue 3, the template gets {0}=3 and {1}=the formatted PaidThrough date.
            if (status.DaysOverdue > 0)
                return name + string.Format(Translator.GetString(StringTable.GetString921()), status.DaysOverdue, FormatDate(membership.PaidThrough));

            // Zero days left gets a fixed text with no date or count.
            if (status.DaysLeft == 0)
                return name + Translator.GetString(StringTable.GetString922());

            // The argument order is the reverse of the overdue case: {0} is the date and {1} is
            // DaysLeft.
            return name + string.Format(Translator.GetString(StringTable.GetString923()), FormatDate(membership.PaidThrough), status.DaysLeft);
        }

        // -- day-pass / session-pass display ---------------------------------

        public static bool IsDayPass(SessionPass pass)
        {
            // A missing configuration or a non-positive item id gives 0, and the next check then
            // treats no pass as a day pass.
            long dayPassItemId = SchedulingConfiguration.Instance?.DayPassItemId ?? 0L;
            // A pass must match the configured item and hold exactly one session. A pass for the
            // same item with TotalSessions 2 is described as a regular pass.
            return pass != null && dayPassItemId > 0L && pass.ItemId == dayPassItemId && pass.TotalSessions == 1;
        }

        // A manually recorded pass (not tied to a sale) that carries the standard note.
        public static bool IsComplimentary(SessionPass pass)
            => pass != null && pass.SaleId is null
            && string.Equals(pass.Note, StringTable.GetString15(), StringComparison.Ordinal);

        /// <summary>
        /// Returns null before loading any passes when no day-pass item is set up. Otherwise it
        /// keeps the day passes that expire today and returns the most recently purchased one, or
        /// null if none match.
        /// </summary>
        public static SessionPass GetLatestPartnerPass(long partnerId)
        {
            long dayPassItemId = SchedulingConfiguration.Instance?.DayPassItemId ?? 0L;
            if (dayPassItemId <= 0L) return null;
            // Today is read once, so every pass is compared against the same date even if the
            // query runs across midnight. A pass with no ExpiresAt compares unequal and is left
            // out.
            var today = DateTime.Today;

            return SessionPass.GetByPartner(partnerId)
                .Where(p => IsDayPass(p) && p.ExpiresAt?.Date == today)
                .OrderByDescending(p => p.PurchasedAt)
                .FirstOrDefault();
        }

        /// <summary>
        /// A null pass gives null. Day passes get a name plus a state, and other passes get a
        /// remaining-of-total count with an optional expiry.
        /// </summary>
        public static string GetPassDescription(SessionPass pass)
        {
            if (pass is null) return null;

            Item item = Item.Cache.GetById(pass.ItemId);
            if (IsDayPass(pass))
            {
                // For the name, a complimentary pass uses its note text, otherwise the item name
                // is used, and when the item is missing the generic day-pass text from
                // GetStatusMessage is used.
                string name = IsComplimentary(pass)
                    ? Translator.GetString(StringTable.GetString15())
                    : item != null ? item.Name : Translator.GetString(StringTable.GetString123());

                string state;
                // A used-up pass is split by purchase date: one bought today gets a different text
                // from one bought earlier.
                if (pass.Remaining <= 0)
                    state = pass.PurchasedAt.Date == DateTime.Today
                        ? Translator.GetString(StringTable.GetString925())
                        : Translator.GetString(StringTable.GetString924());
                else if (pass.ExpiresAt.HasValue && pass.ExpiresAt.Value.Date == DateTime.Today)
                    state = Translator.GetString(StringTable.GetString926());
                else
                    state = pass.ExpiresAt.HasValue
                        ? string.Format(Translator.GetString(StringTable.GetString342()), FormatDate(pass.ExpiresAt.Value))
                        : Translator.GetString(StringTable.GetString927());

                // The name and the state are joined by GetString29.
                return name + StringTable.GetString29() + state;
            }

            // The placeholders are {0}=name, {1}=Remaining and {2}=TotalSessions, so a ten-session
            // pass with seven left fills 7 and 10. A missing item falls back to the same text that
            // GetStatusMessage uses for a valid multi-session pass.
            string description = string.Format(Translator.GetString(StringTable.GetString928()),
                item != null ? item.Name : Translator.GetString(StringTable.GetString911()), pass.Remaining, pass.TotalSessions);
            // The expiry is appended only when the pass has one, using the same template as the
            // day-pass case.
            if (pass.ExpiresAt.HasValue)
                description = description + StringTable.GetString29()
                    + string.Format(Translator.GetString(StringTable.GetString342()), FormatDate(pass.ExpiresAt.Value));

            return description;
        }

        /// <summary>
        /// Weekly, monthly and yearly each have their own text, and any other periodicity shares
        /// the default.
        /// </summary>
        public static string GetPeriodicityLabel(MembershipPeriodicity periodicity)
        {
            switch (periodicity)
            {
                case MembershipPeriodicity.Weekly:
                    return Translator.GetString(StringTable.GetString929());

                case MembershipPeriodicity.Monthly:
                    return Translator.GetString(StringTable.GetString930());

                case MembershipPeriodicity.Yearly:
                    return Translator.GetString(StringTable.GetString931());

                default:
                    return Translator.GetString(StringTable.GetString932());
            }
        }

        /// <summary>
        /// Attended and Completed share one label. Waitlisted, and any other value not named here,
        /// gets the default label.
        /// </summary>
        public static string GetBookingStatusLabel(BookingStatus status)
        {
            switch (status)
            {
                case BookingStatus.Tentative:
                    return Translator.GetString(StringTable.GetString933());

                case BookingStatus.Confirmed:
                    return Translator.GetString(StringTable.GetString934());

                case BookingStatus.Attended:
                case BookingStatus.Completed:
                    return Translator.GetString(StringTable.GetString40());

                case BookingStatus.NoShow:
                    return Translator.GetString(StringTable.GetString935());

                case BookingStatus.Cancelled:
                    return Translator.GetString(StringTable.GetString936());

                default:
                    return Translator.GetString(StringTable.GetString26());
            }
        }

        /// <summary>
        /// The style groups differ from the label groups: Completed and NoShow share a style, and
        /// Attended and Confirmed fall to the default style.
        /// </summary>
        public static string GetBookingStatusStyle(BookingStatus status)
        {
            switch (status)
            {
                case BookingStatus.Completed:
                case BookingStatus.NoShow:
                    return StringTable.GetString125();

                case BookingStatus.Cancelled:
                    return StringTable.GetString126();

                case BookingStatus.Tentative:
                case BookingStatus.Waitlisted:
                    return StringTable.GetString133();

                default:
                    return StringTable.GetString257();
            }
        }

        // -- Gym / Spa labels for the same facility concepts -----------------

        public static string Title => Translator.GetString(StringTable.GetString937());

        // Which concept set to show; falls back to Gym when no configuration is loaded.
        public static FacilityType Mode => SchedulingConfiguration.Instance?.Mode ?? FacilityType.Gym;

        /// <summary>
        /// This is re-evaluated on each read through Mode, so every property built on it reflects
        /// the configuration at the time it is called.
        /// </summary>
        public static bool IsSpa => Mode == FacilityType.Spa;

        // A spa only offers classes and lockers when configured to.
        public static bool ShowClassesAndLockers => !IsSpa || (SchedulingConfiguration.Instance?.ShowClassesAndLockers ?? false);

        /// <summary>
        /// In spa mode DeskTitle and DeskHeading return the same text, but in gym mode they use two
        /// different entries.
        /// </summary>
        public static string DeskTitle => IsSpa
            ? Translator.GetString(StringTable.GetString939()) : Translator.GetString(StringTable.GetString938());
        public static string DeskHeading => IsSpa
            ? Translator.GetString(StringTable.GetString939()) : Translator.GetString(StringTable.GetString940());
        public static string DeskHint => IsSpa
            ? Translator.GetString(StringTable.GetString942()) : Translator.GetString(StringTable.GetString941());
        /// <summary>
        /// Each of these word properties chooses between two table entries on every read, with the
        /// spa entry always the one that comes second.
        /// </summary>
        public static string MemberWord => IsSpa ? Translator.GetString(StringTable.GetString944()) : Translator.GetString(StringTable.GetString943());
        public static string MembersWord => IsSpa ? Translator.GetString(StringTable.GetString945()) : Translator.GetString(StringTable.GetString757());
        public static string StaffWord => IsSpa ? Translator.GetString(StringTable.GetString947()) : Translator.GetString(StringTable.GetString946());
        public static string RoomWord => IsSpa ? Translator.GetString(StringTable.GetString949()) : Translator.GetString(StringTable.GetString948());
        /// <summary>
        /// The format text here is a literal translated directly, not a StringTable entry.
        /// StaffWord and RoomWord fill it already switched for the current mode.
        /// </summary>
        public static string AlsoStaffOrRoom => string.Format(Translator.GetString("Also: {0} or {1}"), StaffWord, RoomWord);
        public static string FeePaid => IsSpa ? Translator.GetString(StringTable.GetString951()) : Translator.GetString(StringTable.GetString950());
        public static string FeeOverdue => IsSpa ? Translator.GetString(StringTable.GetString953()) : Translator.GetString(StringTable.GetString952());
        public static string RenewFee => IsSpa ? Translator.GetString(StringTable.GetString955()) : Translator.GetString(StringTable.GetString954());
        public static string NewMembership => IsSpa ? Translator.GetString(StringTable.GetString957()) : Translator.GetString(StringTable.GetString956());
        public static string MembershipItem => IsSpa ? Translator.GetString(StringTable.GetString959()) : Translator.GetString(StringTable.GetString958());
        public static string ChargeFirstFee => IsSpa ? Translator.GetString(StringTable.GetString961()) : Translator.GetString(StringTable.GetString960());
        public static string NewMember => IsSpa ? Translator.GetString(StringTable.GetString963()) : Translator.GetString(StringTable.GetString962());
        public static string NewMemberWithCard => IsSpa ? Translator.GetString(StringTable.GetString965()) : Translator.GetString(StringTable.GetString964());
        public static string NoMemberMatches => IsSpa ? Translator.GetString(StringTable.GetString967()) : Translator.GetString(StringTable.GetString966());
        public static string WhichMember => IsSpa ? Translator.GetString(StringTable.GetString969()) : Translator.GetString(StringTable.GetString968());
        public static string MemberCard => IsSpa ? Translator.GetString(StringTable.GetString971()) : Translator.GetString(StringTable.GetString970());
        public static string MembersCount => IsSpa ? Translator.GetString(StringTable.GetString973()) : Translator.GetString(StringTable.GetString972());
        public static string NoMembersMatch => IsSpa ? Translator.GetString(StringTable.GetString975()) : Translator.GetString(StringTable.GetString974());
        public static string ChooseMember => IsSpa ? Translator.GetString(StringTable.GetString977()) : Translator.GetString(StringTable.GetString976());
        public static string ChooseMemberForAppointment => IsSpa ? Translator.GetString(StringTable.GetString979()) : Translator.GetString(StringTable.GetString978());
        public static string AdvanceStaysAsBalance => IsSpa ? Translator.GetString(StringTable.GetString981()) : Translator.GetString(StringTable.GetString980());
        public static string EnrollMember => IsSpa ? Translator.GetString(StringTable.GetString983()) : Translator.GetString(StringTable.GetString982());
        public static string AssignToMember => IsSpa ? Translator.GetString(StringTable.GetString985()) : Translator.GetString(StringTable.GetString984());
        public static string ChargeToMemberAccount => IsSpa ? Translator.GetString(StringTable.GetString987()) : Translator.GetString(StringTable.GetString986());
        public static string OnlyStaff => IsSpa ? Translator.GetString(StringTable.GetString989()) : Translator.GetString(StringTable.GetString988());
        public static string NewStaff => IsSpa ? Translator.GetString(StringTable.GetString991()) : Translator.GetString(StringTable.GetString990());
        public static string NewRoom => IsSpa ? Translator.GetString(StringTable.GetString993()) : Translator.GetString(StringTable.GetString992());
        public static string EditStaffOrRoom => IsSpa ? Translator.GetString(StringTable.GetString995()) : Translator.GetString(StringTable.GetString994());
        public static string StaffOrRoom => IsSpa ? Translator.GetString(StringTable.GetString997()) : Translator.GetString(StringTable.GetString996());
        public static string EnterStaffOrRoomName => IsSpa ? Translator.GetString(StringTable.GetString999()) : Translator.GetString(StringTable.GetString998());
        public static string NoStaffYet => IsSpa ? Translator.GetString(StringTable.GetString1001()) : Translator.GetString(StringTable.GetString1000());
        public static string NoStaffHint => IsSpa ? Translator.GetString(StringTable.GetString1003()) : Translator.GetString(StringTable.GetString1002());
        public static string NoStaffAddNow => IsSpa ? Translator.GetString(StringTable.GetString1005()) : Translator.GetString(StringTable.GetString1004());
        public static string AddStaffOrRoom => IsSpa ? Translator.GetString(StringTable.GetString1007()) : Translator.GetString(StringTable.GetString1006());

        /// <summary>
        /// The partner is dereferenced without a check, so it must not be null. With a card number,
        /// the result is the card text, GetString25 and the number. Without one, a fallback text is
        /// used. A non-empty Code is then appended after GetString29, so card "1234" with code "A7"
        /// ends in "1234", the joiner and "A7".
        /// </summary>
        public static string GetPartnerLabel(Partner partner)
        {
            string label = string.IsNullOrEmpty(partner.CardNumber)
                ? Translator.GetString(StringTable.GetString1009())
                : Translator.GetString(StringTable.GetString1008()) + StringTable.GetString25() + partner.CardNumber;
            return string.IsNullOrEmpty(partner.Code) ? label : label + StringTable.GetString29() + partner.Code;
        }
    }
}
