/*
 * Holds the gateway settings: the enable flag, the payment type used, the client id and the client
 * secret. They are read and written through CustomConfig under a fixed category, profile and key.
 * Each setter marks the entity dirty. Below it sit the token request and response shapes that the
 * manager turns into JSON and back.
 */
using System;
using Warehouse.Business.Entities;

namespace App.PaymentGateway
{
    public class EPaymentConfig : XmlEntityBase<EPaymentConfig>
    {
        /// <summary>
        /// Load and CommitChanges use the same category, profile and key, so what one saves the
        /// other finds.
        /// </summary>
        public static string PROFILE = Api.ResourceKeys.Get_ePaymentCubaName();
        public static string CATEGORY_NAME = Api.ResourceKeys.Get_ePaymentCubaCategory();
        private bool enable;
        /// <summary>
        /// 0 means no payment type has been chosen; the dialog sets the label only when the value
        /// is above 0.
        /// </summary>
        private long paymentTypeId = 0;
        private string clientId = Api.ResourceKeys.Get_ePaymentCubaClientIDDefaultValue();
        private string clientSecret = Api.ResourceKeys.Get_PaymentMonederoClientSecretDefaultValue();

        protected override string EntitiesFile => throw new NotImplementedException();

        protected override EPaymentConfig[] EntityCache { get; set; }

        protected override System.Threading.Mutex FileLock => throw new NotImplementedException();

        /// <summary>
        /// Returns the first stored config, or a new one with default values when none is stored or
        /// the read throws.
        /// </summary>
        public static EPaymentConfig Load()
        {
            try
            {
                var configs = CustomConfig.Get<EPaymentConfig>(CATEGORY_NAME, PROFILE, Api.ResourceKeys.Get_ePaymentCuba());
                if (configs.Length > 0)
                    return configs[0];
            }
            catch
            {
                return new EPaymentConfig();
            }
            return new EPaymentConfig();
        }
        /// <summary>
        /// Saves this one instance and returns it.
        /// </summary>
        public override EPaymentConfig CommitChanges()
        {

            CustomConfig.CommitChanges(new[] { this }, CATEGORY_NAME, PROFILE, Api.ResourceKeys.Get_ePaymentCuba());
            return this;

        }

        [Warehouse.Data.DbColumn("Enable")]
        public bool Enable
        {
            get { return enable; }
            set
            {
                enable = value;
                // Set on every assignment, even one with an unchanged value.
                isDirty = true;
            }
        }

        [Warehouse.Data.DbColumn("PaymentTypeId")]
        public long PaymentTypeId
        {
            get { return paymentTypeId; }
            set
            {
                paymentTypeId = value;
                isDirty = true;
            }
        }

        [Warehouse.Data.DbColumn("ClientId")]
        public string ClientId
        {
            get { return clientId; }
            set
            {
                clientId = value;
                isDirty = true;
            }
        }

        [Warehouse.Data.DbColumn("ClientSecret")]
        public string ClientSecret
        {
            get { return clientSecret; }
            set
            {
                clientSecret = value;
                isDirty = true;
            }
        }



    }

    /// <summary>
    /// The property names are used as the JSON field names when the request is serialized.
    /// </summary>
    public class TokenRequest2
    {
        public TokenRequest2()
        {
            grant_type = Api.ResourceKeys.GetePaymentCubaGrantTypeDefaultValue();
        }
        public string grant_type { get; set; }
        public string client_id { get; set; }
        public string client_secret { get; set; }
    }
    /// <summary>
    /// The manager reads only access_token; expires_in is not checked, so a token is used until the
    /// gateway answers 401.
    /// </summary>
    public class TokenResponse
    {
        public string access_token { get; set; }
        public string refresh_token { get; set; }
        public string token_type { get; set; }
        public long expires_in { get; set; }
        public string scope { get; set; }
    }
}
