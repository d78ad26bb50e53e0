/*
 * Declares the restriction ids for the gym screens and actions and builds their restriction tree,
 * with MenuGym as the root and every other id as a direct child. GrantRestrictions gives the
 * PortalOnly logins a Granted entry for chosen ids, once per config flag, and then reloads the
 * live tree. IsAccessAllowed and IsDenied read the current user's state for an id from that tree
 * or from the shared restriction checks. The tree's title delegates are only evaluated when a
 * title is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Strings;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Presentation;

namespace App.Gym
{
    /// <summary>
    /// Restriction ids of the gym screens, their restriction tree and a
    /// one-time grant of restrictions to the logins of the lowest level.
    /// </summary>
    public static class GymAccessRestrictions
    {
        /// <summary>
        /// These values are the node ids in the tree and the names under which GrantRestrictions
        /// stores UserRestriction rows, so changing one stops it matching rows saved under the old
        /// value.
        /// </summary>
        public const string MenuGym = "mnuGym";
        public const string Desk = "mnuGymDesk";
        public const string Members = "mnuGymMembers";
        public const string Passes = "mnuGymPasses";
        public const string Classes = "mnuGymClasses";
        public const string Appointments = "mnuGymAppointments";
        public const string Lockers = "mnuGymLockers";
        public const string Equipment = "mnuGymEquipment";
        public const string Exercises = "mnuGymExercises";
        public const string Routines = "mnuGymRoutines";
        public const string EditMembers = "mnuGymEditMembers";
        public const string Sell = "mnuGymSell";
        public const string FreeTrial = "mnuGymFreeTrial";
        public const string Freeze = "mnuGymFreeze";
        public const string Account = "mnuGymAccount";
        public const string BookAppointments = "mnuGymBookAppointments";
        public const string ChargeAppointments = "mnuGymChargeAppointments";
        public const string CancelAppointments = "mnuGymCancelAppointments";
        public const string Setup = "mnuGymSetup";

        /// <summary>
        /// A new tree is built on every call. Because each title is a Func, the text is looked up
        /// each time it is read rather than fixed here.
        /// </summary>
        public static RestrictionNode CreateRestrictionTree()
        {
            // Only the Setup node gets a default restriction, for PortalOnly users; the other
            // children keep whatever default RestrictionNode gives them.
            return new RestrictionNode(MenuGym,
                () => MemberDisplay.Title,
                new RestrictionNode(Desk, () => MemberDisplay.DeskTitle),
                new RestrictionNode(Members, () => MemberDisplay.MembersWord),
                new RestrictionNode(Passes, () => Translator.GetString(StringTable.GetPassesTitle())),
                new RestrictionNode(Classes, () => Translator.GetString(StringTable.GetClassesTitle())),
                new RestrictionNode(Appointments, () => Translator.GetString(StringTable.GetAppointmentsTitle())),
                new RestrictionNode(Lockers, () => Translator.GetString(StringTable.GetString357())),
                new RestrictionNode(Equipment, () => Translator.GetString(StringTable.GetEquipmentTitle())),
                new RestrictionNode(Exercises, () => Translator.GetString(StringTable.GetExercisesTitle())),
                new RestrictionNode(Routines, () => Translator.GetString(StringTable.GetString173())),
                new RestrictionNode(EditMembers, () => Translator.GetString(StringTable.GetEditMembersTitle())),
                new RestrictionNode(Sell, () => Translator.GetString(StringTable.GetSellTitle())),
                new RestrictionNode(FreeTrial, () => Translator.GetString(StringTable.GetFreeTrialTitle())),
                new RestrictionNode(Freeze, () => Translator.GetString(StringTable.GetFreezeTitle())),
                new RestrictionNode(Account, () => Translator.GetString(StringTable.GetAccountTitle())),
                new RestrictionNode(BookAppointments, () => Translator.GetString(StringTable.GetBookAppointmentsTitle())),
                new RestrictionNode(ChargeAppointments, () => Translator.GetString(StringTable.GetChargeAppointmentsTitle())),
                new RestrictionNode(CancelAppointments, () => Translator.GetString(StringTable.GetCancelAppointmentsTitle())),
                new RestrictionNode(Setup, () => Translator.GetString(StringTable.GetSetupTitle()))
                    .RestrictByDefaultFor(UserAccessLevel.PortalOnly)
                );
        }

        /// <summary>
        /// Grants the named restrictions to every portal-only login that has
        /// no entry for them yet, once: the flag <paramref name="done"/>
        /// records that the grant has been made.
        /// </summary>
        public static void GrantRestrictions(string done, params string[] names)
        {
            // Any failure is logged as a warning and swallowed. The flag is then not saved, so a
            // later call retries; rows already committed stay, and the existing-entry check below
            // keeps the retry from adding them twice.
            try
            {
                // The flag is read with the same -1L scope that SaveValue uses below. Without a
                // data provider nothing is read or written.
                if (BusinessDomain.DataAccessProvider == null || ConfigEntry.GetBoolValue(done, -1L, false)) return;
                // The login ids are collected once and reused for every name.
                System.Collections.Generic.List<long> logins = User.GetAll()
                    .Where(u => u.UserLevel == UserAccessLevel.PortalOnly)
                    .Select(u => u.Id).ToList();
                foreach (string name in names)
                {
                    // This collects the users who already have a row for this name in any state,
                    // so an existing entry, even a denial, is left alone. Example: logins {5, 7,
                    // 9} with a row for user 7 means only 5 and 9 get a new Granted row.
                    System.Collections.Generic.HashSet<long> existing = new System.Collections.Generic.HashSet<long>(
                        UserRestriction.GetByName(name).Select(r => r.UserId));
                    foreach (long login in logins.Where(id => !existing.Contains(id)))
                        new UserRestriction(login, name, UserRestrictionState.Granted).CommitChanges();
                }
                // The flag is set only after every name has been processed. The reload then makes
                // the in-memory tree see the new rows.
                ConfigEntry.SaveValue(done, true, -1L);
                BusinessDomain.RestrictionTree.ReloadRestrictions();
            }
            catch (Exception ex)
            {
                ErrorHandling.LogException(ex, ErrorSeverity.Warning);
            }
        }

        /// <summary>True when nobody is logged in or <paramref name="x"/> has no restriction state for the logged user.</summary>
        public static bool IsAccessAllowed(string x)
        { return BusinessDomain.LoggedUser == null || BusinessDomain.RestrictionTree.GetRestriction(x) == UserRestrictionState.None; }

        /// <summary>
        /// Unlike IsAccessAllowed, this adds no logged-user check here; the result is whatever
        /// RequireRestriction returns for these arguments.
        /// </summary>
        public static bool IsDenied(string x)
        { return global::AccessRestrictions.RestrictionChecks.RequireRestriction(x, true, true); }
    }
}
