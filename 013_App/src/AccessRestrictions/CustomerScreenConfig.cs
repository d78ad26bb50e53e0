/*
 * Keeps the customer-screen settings as a configuration add-in registered under the business
 * config extension point, and each property carries the default that the configuration applies.
 * Callers reach the one live object through Instance, which looks it up by type in the application
 * configuration's add-in table. The settings dialog edits that live object directly. It therefore
 * takes a Snapshot before editing, and when the user backs out it restores the values by calling
 * CopyFrom on the snapshot with the live object as the target.
 */
using System.Reflection;
using Warehouse.Business;
using ValtaTro.Addins;

namespace AccessRestrictions
{
    /// <summary>
    /// Settings of the customer-facing screen, stored as member-annotated configuration properties.
    /// </summary>
    [Extension("/Warehouse/Business/Config")]
    public sealed class CustomerScreenConfig : IConfigurationAddin
    {
        /// <summary>
        /// These are sentinels for CustomerScreenMonitor: -1 (the default) turns the screen off and
        /// -2 shows it in a window. Any value of 0 or more is read as a zero-based monitor index.
        /// </summary>
        public const int MonitorOff = -1;
        public const int MonitorWindow = -2;

        /// <summary>Gets the shared settings instance, or null when the configuration does not hold it.</summary>
        public static CustomerScreenConfig Instance
        {
            get
            {
                // The null-conditional guards against a missing configuration or add-in table, and
                // a registered entry of another type also yields null through the as cast.
                return BusinessDomain.AppConfiguration?.Addins != null &&
                    BusinessDomain.AppConfiguration.Addins.TryGetValue(typeof(CustomerScreenConfig), out var addin)
                        ? addin as CustomerScreenConfig
                        : null;
            }
        }

        [ConfigurationMember(defaultValue: "-1")]
        public int CustomerScreenMonitor { get; set; }
        [ConfigurationMember(defaultValue: "")]
        public string CustomerScreenImagesFolder { get; set; }
        [ConfigurationMember(defaultValue: "8")]
        public int CustomerScreenSlideSeconds { get; set; }
        [ConfigurationMember(defaultValue: "")]
        public string CustomerScreenLogo { get; set; }
        [ConfigurationMember(defaultValue: "True")]
        public bool CustomerScreenShowFooter { get; set; }
        [ConfigurationMember(defaultValue: "")]
        public string CustomerScreenFacebook { get; set; }
        [ConfigurationMember(defaultValue: "")]
        public string CustomerScreenInstagram { get; set; }
        [ConfigurationMember(defaultValue: "")]
        public string CustomerScreenWhatsApp { get; set; }
        [ConfigurationMember(defaultValue: "")]
        public string CustomerScreenQrText { get; set; }
        [ConfigurationMember(defaultValue: "")]
        public string CustomerScreenQrImage { get; set; }
        [ConfigurationMember(defaultValue: "")]
        public string CustomerScreenQrCaption { get; set; }
        [ConfigurationMember(defaultValue: "")]
        public string CustomerScreenWelcome { get; set; }
        [ConfigurationMember(defaultValue: "")]
        public string CustomerScreenThanks { get; set; }
        [ConfigurationMember(defaultValue: "8")]
        public int CustomerScreenThanksSeconds { get; set; }
        [ConfigurationMember(defaultValue: "True")]
        public bool CustomerScreenDark { get; set; }

        /// <summary>Creates an independent copy of the current settings.</summary>
        public CustomerScreenConfig Snapshot()
        {
            // A shallow copy is enough because every property is an int, bool or string.
            return (CustomerScreenConfig)MemberwiseClone();
        }

        /// <summary>Copies all property values into the other settings instance.</summary>
        public void CopyFrom(CustomerScreenConfig target)
        {
            foreach (var p in typeof(CustomerScreenConfig).GetProperties())
            {
                // This skips get-only properties such as the static Instance, which GetProperties
                // also returns; every settings property has a setter and is copied.
                if (!p.CanRead || !p.CanWrite)
                    continue;
                // Values flow from this object into target, so the snapshot calls this with the
                // live settings as target to roll them back.
                p.SetValue(target, p.GetValue(this));
            }
        }
    }
}
