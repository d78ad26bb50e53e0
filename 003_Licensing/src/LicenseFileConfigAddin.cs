/*
 * Declares a configuration add-in with one string setting, LastLicenseFileLocation, registered
 * under the business configuration extension path.
 */
using ValtaTro.Addins;
using Warehouse.Business;

namespace Licensing;

[Extension("/Warehouse/Business/Config")]
internal sealed class LicenseFileConfigAddin : IConfigurationAddin
{
    [ConfigurationMember("")]
    public string LastLicenseFileLocation { get; set; }
}
