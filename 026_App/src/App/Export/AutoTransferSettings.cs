/*
 * Configuration add-in that holds the on/off switch and interval for automatic transfer.
 * GetInstance returns the object the application configuration keeps for this type, so every
 * caller reads and writes the same values.
 */
using ValtaTro.Addins;
using Warehouse.Business;
namespace App.Export
{
    [Extension("/Warehouse/Business/Config")]
    internal sealed class AutoTransferSettings : IConfigurationAddin
    {
        public static AutoTransferSettings GetInstance()
        {
            // The new instance is used only to get the type key. The object returned is the one
            // stored in the configuration.
            return (AutoTransferSettings)BusinessDomain.AppConfiguration.Addins[(new AutoTransferSettings()).GetType()];
        }


        [ConfigurationMember("false")]
        public bool AutoTransferEnable
        {
            get;
            set;
        }

        /// <summary>
        /// Minutes between transfers. RunJobLoop multiplies the value by 60000 ms, so the default
        /// 10 gives 600000 ms.
        /// </summary>
        [ConfigurationMember("10")]
        public int AutoTransferInterval
        {
            get;
            set;
        }
    }
}
