/*
 * Forwards the gym reminder work to GymReminders and adds little logic of its own. Expiry and
 * appointment batches keep their last-send day under two separate config keys. Each batch counts
 * as due only when the profile exists and its feature flag is on, and both share ReminderHour.
 * SendMailsInBackground composes nothing itself: it sends an already composed batch on a
 * fire-and-forget worker, turns any exception into an outcome where every mail failed, and passes
 * the outcome to the callback through PresentationDomain.Invoke.
 */
using System;
using System.Collections.Generic;
using App.Strings;
using Warehouse.Business;
using Warehouse.Business.Resv;
using Warehouse.Data;
using Warehouse.Presentation;

namespace App.Gym
{
    /// <summary>
    /// Thin layer over the shared reminder core (<see cref="GymReminders"/>):
    /// the profile reshaped into core options, the daily send marks, and the
    /// mail work kept off the glib loop, which is where the result is handed
    /// back.
    /// </summary>
    public static class GymReminderService
    {
        /// <summary>
        /// These are the keys passed to GetLastSent, MarkSent and IsDue. Because the keys are
        /// separate, sending one batch does not mark the other as done for the day.
        /// </summary>
        public const string LastSentKey = "GymRemindersLastSent";
        public const string AppointmentsLastSentKey = "GymApptRemindersLastSent";

        public static string DefaultSubject { get { return GymReminders.DefaultSubject; } }
        public static string DefaultBody { get { return GymReminders.DefaultBody; } }
        public static string DefaultAppointmentSubject { get { return GymReminders.DefaultAppointmentSubject; } }
        public static string DefaultAppointmentBody { get { return GymReminders.DefaultAppointmentBody; } }

        /// <summary>The gym's name as the members see it on the mail.</summary>
        public static string GymName { get { return GymReminders.GymName; } }

        /// <summary>
        /// Only the days-before count, the subject and the body are copied; no other profile field
        /// reaches the core options.
        /// </summary>
        public static GymReminderOptions BuildOptions(SchedulingConfiguration x)
        {
            return new GymReminderOptions { DaysBefore = x.ReminderDaysBefore, Subject = x.ReminderSubject, Body = x.ReminderBody };
        }

        public static DateTime? GetLastSentForExpiry()
        { return GymReminders.GetLastSent(LastSentKey); }

        public static DateTime? GetLastSent(string x)
        { return GymReminders.GetLastSent(x); }

        public static void MarkExpirySent(DateTime x)
        { GymReminders.MarkSent(LastSentKey, x); }

        public static void MarkSent(string x, DateTime y)
        { GymReminders.MarkSent(x, y); }

        /// <summary>
        /// A null profile or a disabled flag returns false before GymReminders.IsDue is reached, so
        /// the last-sent mark is not consulted at all.
        /// </summary>
        public static bool IsExpiryDue(SchedulingConfiguration x, DateTime y)
        { return x != null && x.SendExpiryReminders && GymReminders.IsDue(LastSentKey, x.ReminderHour, y); }

        public static bool IsAppointmentDue(SchedulingConfiguration x, DateTime y)
        { return x != null && x.SendAppointmentReminders && GymReminders.IsDue(AppointmentsLastSentKey, x.ReminderHour, y); }

        public static EmailResult CheckSmtp()
        { return GymReminders.CheckSmtp(); }

        public static string DescribeSmtp(EmailResult x)
        { return GymReminders.Describe(x); }

        public static IList<MemberStatus> GetRecipients(int x, DateTime y)
        { return GymReminders.GetRecipients(x, y); }

        public static string FillTemplate(string x, MemberStatus y, string z)
        { return GymReminders.Fill(x, y, z); }

        /// <summary>The appointment batch for a day, composed but not sent.</summary>
        public static IList<GymReminderMail> ComposeAppointmentMails(DateTime x, string y, string z)
        { return GymReminders.ComposeAppointments(x, y, z); }

        public static IList<GymReminderMail> ComposeExpiryMails(IList<MemberStatus> x, GymReminderOptions y)
        { return GymReminders.ComposeExpiry(x, y); }

        /// <summary>
        /// This runs synchronously on the calling thread and always passes false for the
        /// appointments flag, like every expiry path here.
        /// </summary>
        public static GymReminderOutcome SendExpiryReminders(IList<MemberStatus> x, GymReminderOptions y)
        { return GymReminders.Send(ComposeExpiryMails(x, y), false); }

        /// <summary>Any queued batch, expiry or appointment.</summary>
        public static GymReminderOutcome SendMailBatch(IList<GymReminderMail> x, bool y)
        { return GymReminders.Send(x, y); }

        public static string SummarizeOutcome(GymReminderOutcome x)
        { return GymReminders.Summarize(x); }

        public static void LogOutcome(GymReminderOutcome x)
        { GymReminders.Log(x); }

        /// <summary>
        /// Runs <paramref name="x"/>'s batch on a pool thread and hands the
        /// outcome back on the glib loop.
        /// </summary>
        public static void SendExpiryInBackground(IList<MemberStatus> x, GymReminderOptions y, Action<GymReminderOutcome> z)
        { SendMailsInBackground(ComposeExpiryMails(x, y), false, z); }

        public static void SendMailsInBackground(IList<GymReminderMail> x, bool y, Action<GymReminderOutcome> z)
        {
            // The send runs off the calling thread, so the caller returns at once and only the
            // callback sees the result.
            DataHelper.FireAndForget(() =>
            {
                GymReminderOutcome outcome;
                try
                {
                    // The mails come from the caller as given; nothing is composed or filtered
                    // here.
                    outcome = GymReminders.Send(x, y);
                }
                catch (Exception ex)
                {
                    ErrorHandling.LogException(ex, ErrorSeverity.Warning);
                    // A thrown send counts every mail as failed. Example: a batch of 12 gives
                    // Recipients 12 and Failed 12. A null batch gives 0 and 0.
                    outcome = new GymReminderOutcome { Appointments = y, Recipients = x?.Count ?? 0, Failed = x?.Count ?? 0, FirstError = ex.Message };
                }
                // A null callback drops the outcome, which was already logged here if the send
                // threw. Otherwise the callback runs through PresentationDomain.Invoke, not on the
                // worker.
                if (z != null) PresentationDomain.Invoke(() => z(outcome), false, false);
            });
        }
    }
}
