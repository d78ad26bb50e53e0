/*
 * Holds gym scheduling settings as a configuration addin registered at the business config
 * extension point. Every property except Mode has a ConfigurationMember default string that
 * matches its in-code initializer, and the four string settings turn null into an empty string, so
 * reading them never yields null. Current and Instance both fetch the registered object from the
 * application's addin table and differ only in how they handle a missing entry.
 */
using ValtaTro.Addins;
using Warehouse.Business;

namespace App.Gym
{
    [Extension("/Warehouse/Business/Config")]
    public class SchedulingConfiguration : IConfigurationAddin
    {
        /// <summary>
        /// Backing fields start empty so the string settings are non-null before any value is
        /// assigned.
        /// </summary>
        private string reminderSubject = string.Empty;
        private string reminderBody = string.Empty;
        private string appointmentReminderSubject = string.Empty;
        private string appointmentReminderBody = string.Empty;

        public static SchedulingConfiguration Current
        {
            get
            {
                // Indexes and casts directly, so it relies on the addin being registered under
                // this type.
                return (SchedulingConfiguration)BusinessDomain.AppConfiguration.Addins[typeof(SchedulingConfiguration)];
            }
        }

        public static SchedulingConfiguration Instance
        {
            get
            {
                IConfigurationAddin addin;
                // Returns null when the configuration, the addin table or the entry is missing; as
                // also gives null for an entry of another type.
                if (BusinessDomain.AppConfiguration?.Addins == null
                    || !BusinessDomain.AppConfiguration.Addins.TryGetValue(typeof(SchedulingConfiguration), out addin))
                    return null;
                return addin as SchedulingConfiguration;
            }
        }

        [ConfigurationMember("True")]
        public bool AutoCheckInOnScan { get; set; } = true;

        [ConfigurationMember("7")]
        public int ExpiryWarningDays { get; set; } = 7;

        [ConfigurationMember("False")]
        public bool PulseDrawerOnCheckIn { get; set; }

        [ConfigurationMember("True")]
        public bool ShowOnCustomerScreen { get; set; } = true;

        [ConfigurationMember("False")]
        public bool SendExpiryReminders { get; set; } = false;

        [ConfigurationMember("3")]
        public int ReminderDaysBefore { get; set; } = 3;

        [ConfigurationMember("9")]
        public int ReminderHour { get; set; } = 9;

        [ConfigurationMember("")]
        public string ReminderSubject
        {
            get { return reminderSubject; }
            // Null is stored as an empty string, which keeps the getter non-null.
            set { reminderSubject = value ?? string.Empty; }
        }

        [ConfigurationMember("")]
        public string ReminderBody
        {
            get { return reminderBody; }
            set { reminderBody = value ?? string.Empty; }
        }

        [ConfigurationMember("0")]
        public long DayPassItemId { get; set; } = 0;

        [ConfigurationMember("True")]
        public bool FreeTrialEnabled { get; set; } = true;

        [ConfigurationMember("True")]
        public bool AllowMemberAccount { get; set; } = true;

        [ConfigurationMember("True")]
        public bool MemberAccountCurrentOnly { get; set; } = true;

        [ConfigurationMember("0")]
        public long LockerItemId { get; set; } = 0;

        /// <summary>
        /// Mode has no initializer, so until configuration assigns it, it holds the enum's default
        /// value rather than the attribute's Gym.
        /// </summary>
        [ConfigurationMember("Gym")]
        public FacilityType Mode { get; set; }

        [ConfigurationMember("False")]
        public bool ShowClassesAndLockers { get; set; } = false;

        [ConfigurationMember("False")]
        public bool SendAppointmentReminders { get; set; } = false;

        [ConfigurationMember("")]
        public string AppointmentReminderSubject
        {
            get { return appointmentReminderSubject; }
            set { appointmentReminderSubject = value ?? string.Empty; }
        }

        [ConfigurationMember("")]
        public string AppointmentReminderBody
        {
            get { return appointmentReminderBody; }
            set { appointmentReminderBody = value ?? string.Empty; }
        }
    }
}
