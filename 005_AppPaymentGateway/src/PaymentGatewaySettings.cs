using ValtaTro.Addins;
using Warehouse.Business;

namespace App.PaymentGateway
{
    /// <summary>
    /// Where the cloud e-payment gateway is: the setting its manager names (Api.ResourceKeys.Getep_ecuba_url), in
    /// the program's settings file as App.PaymentGateway.PaymentGatewaySettings.CloudEPaymentUrl. The default is
    /// the local stand-in (stubs/PaymentGateway).
    /// </summary>
    [Extension(ConfigurationHolder.AddinPath)]
    public class PaymentGatewaySettings : IConfigurationAddin
    {
        public const string DefaultUrl = "http://127.0.0.1:8089/";

        [ConfigurationMember(DefaultUrl)]
        public string CloudEPaymentUrl { get; set; } = DefaultUrl;
    }
}
