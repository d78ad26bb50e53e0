using System;
using System.Collections.Generic;
using System.Threading;
using GLib;
using ValtaTro.Addins;
using App.Strings;
using Warehouse.Business;
using Warehouse.Business.Resv;
using Warehouse.Data;
using Warehouse.Presentation;

namespace App.Gym
{
    /// <summary>
    /// Checks shortly after start-up and then every hour whether the
    /// membership expiry and appointment reminder batches are due, and
    /// sends the due ones in the background.
    /// </summary>
    [Extension("/Warehouse/Presentation/StartUp")]
    sealed public class GymReminderLauncher : IStartupLauncher
    {
        // shortly after login, then hourly
        const uint FirstCheckMs = 1000u * 90u;
        /// <summary>
        /// One hour is 1000 * 60 * 60 = 3,600,000 ms.
        /// </summary>
        const uint CheckEveryMs = 1000u * 60u * 60u;

        /// <summary>
        /// Guards against a second Launch adding a second pair of timers.
        /// </summary>
        static bool started = false;
        /// <summary>
        /// Counts batches still in flight; reset to zero by the catch below and never allowed below
        /// zero by the callback.
        /// </summary>
        static int sending = 0;
        static DateTime smtpWarnedOn = DateTime.MinValue;

        public void Launch(Warehouse.Presentation.MessageHandler x)
        {
            if (started) return;
            started = true;
            try
            {
                // The first timer returns false so it fires once; the hourly timer it adds returns
                // true so it keeps repeating.
                GLib.Timeout.Add(FirstCheckMs, () => { CheckAndSendReminders(); GLib.Timeout.Add(CheckEveryMs, () => { CheckAndSendReminders(); return true; }); return false; });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogException(ex, ErrorSeverity.Warning);
            }
        }

        /// <summary>
        /// One reminder pass: the membership expiry batch and the next-day
        /// appointment batch, each once a day and local hour permitting.
        /// The two are checked independently. A slow mail server must not
        /// queue a second pass behind the first.
        /// </summary>
        public static void CheckAndSendReminders()
        {
            try
            {
                // Skipped while a batch is in flight or nobody is logged in; the next hourly tick
                // tries again.
                if (sending > 0 || BusinessDomain.LoggedUser == null) return;
                SchedulingConfiguration profile = SchedulingConfiguration.Instance;
                DateTime now = DateTime.Now;
                bool expiryDue = GymReminderService.IsExpiryDue(profile, now);
                bool apptDue = GymReminderService.IsAppointmentDue(profile, now);
                if (!expiryDue && !apptDue) return;
                // a missing/broken SMTP setup is logged at most once a day
                EmailResult mail = GymReminderService.CheckSmtp();
                if (mail != EmailResult.Sent)
                {
                    // Comparing dates, not times, allows one warning per calendar day however many
                    // hourly checks fail.
                    if (smtpWarnedOn.Date < now.Date)
                    {
                        smtpWarnedOn = now;
                        ErrorHandling.LogError(StringTable.GetSmtpWarning() + GymReminderService.DescribeSmtp(mail), ErrorSeverity.Warning);
                    }
                    // Neither batch is marked sent, so both are retried on the next tick once mail
                    // works.
                    return;
                }
                if (expiryDue)
                {
                    IList<MemberStatus> list = GymReminderService.GetRecipients(profile.ReminderDaysBefore, now);
                    // Marked before sending, so a failed or empty batch is not resent the same
                    // day; failures surface only through the logged outcome.
                    GymReminderService.MarkExpirySent(now.Date);
                    if (list.Count > 0) SendBatch(GymReminderService.ComposeExpiryMails(list, GymReminderService.BuildOptions(profile)), false);
                }
                if (apptDue)
                {
                    // Tomorrow's appointments: for a check on the 10th, the batch covers the 11th.
                    IList<GymReminderMail> queue = GymReminderService.ComposeAppointmentMails(now.Date.AddDays(1), profile.AppointmentReminderSubject, profile.AppointmentReminderBody);
                    // As with expiry, the day is marked before the send starts.
                    GymReminderService.MarkSent(GymReminderService.AppointmentsLastSentKey, now.Date);
                    if (queue.Count > 0) SendBatch(queue, true);
                }
            }
            catch (Exception ex)
            {
                // After an exception no batch counts as in flight, so the next check is not
                // blocked.
                sending = 0;
                ErrorHandling.LogException(ex, ErrorSeverity.Warning);
            }
        }

        static void SendBatch(IList<GymReminderMail> x, bool y)
        {
            // Incremented on the glib loop; the decrement runs in the outcome callback, also on
            // the loop.
            sending++;
            GymReminderService.SendMailsInBackground(x, y, o => { sending = Math.Max(0, sending - 1); GymReminderService.LogOutcome(o); });
        }
    }
}
