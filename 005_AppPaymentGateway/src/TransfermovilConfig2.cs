/*
 * Holds the Transfermovil settings edited by TransfermovilSettingsDialog and persists them through
 * CustomConfig instead of a file of its own. Load reads entries for CATEGORY_NAME, PROFILE and a
 * fixed key, and the setters flag the object dirty. CommitChanges writes this single object back
 * with the same three arguments.
 */
using System;
using System.Xml.Serialization;
using Warehouse.Business.Entities;
using Warehouse.Data;
using ResourceKeys = Api.ResourceKeys;

namespace App.PaymentGateway
{
    /// <summary>
    /// Represents the config of the Transfermovil payment method.
    /// </summary>
    public class TransfermovilConfig2 : XmlEntityBase<TransfermovilConfig2>
    {
        private bool enable;
        private long paymentTypeId;
        /// <summary>
        /// A new object, including the fallback from Load, carries these resource defaults and
        /// currency id 1 until a setter replaces them.
        /// </summary>
        private string clientId = ResourceKeys.x();
        private string clientSecret = ResourceKeys.Y();
        private long currency = 1;
        
        /// <summary>
        /// Gets an instance from the XML cache file.
        /// </summary>
        public static TransfermovilConfig2 Load()
        {
            // Both an exception and an empty result fall back to a new default object; when
            // several entries come back, only the first is returned.
            try
            {
                TransfermovilConfig2[] getList = CustomConfig.Get<TransfermovilConfig2>(CATEGORY_NAME, PROFILE, ResourceKeys.h(), null);
                if (getList.Length != 0)
                    return getList[0];
            }
            catch
            {
                return new TransfermovilConfig2();
            }

            return new TransfermovilConfig2();
        }

        /// <inheritdoc />
        public override TransfermovilConfig2 CommitChanges()
        {
            // Wraps this object in a one-element array for CustomConfig, then returns this for
            // chaining.
            CustomConfig.CommitChanges<TransfermovilConfig2>(new[]
            {
                this
            }, CATEGORY_NAME, PROFILE, ResourceKeys.h(), null);

            return this;
        }
        
        [DbColumn("Enable")]
        public bool Enable
        {
            get => enable;
            // Sets isDirty even if the value is the same, as every setter here does.
            set
            {
                enable = value;
                isDirty = true;
            }
        }
        
        [DbColumn("PaymentTypeId")]
        public long PaymentTypeId
        {
            get => paymentTypeId;
            set
            {
                paymentTypeId = value;
                isDirty = true;
            }
        }
        
        [DbColumn("ClientId")]
        public string ClientId
        {
            get => clientId;
            set
            {
                clientId = value;
                isDirty = true;
            }
        }
        
        [DbColumn("ClientSecret")]
        public string ClientSecret
        {
            get => clientSecret;
            set
            {
                clientSecret = value;
                isDirty = true;
            }
        }
        
        [DbColumn("Currency")]
        public long Currency
        {
            get => currency;
            set
            {
                currency = value;
                isDirty = true;
            }
        }

        public TransfermovilConfig2()
        {
        }

        /// <summary>
        /// These mutable static fields are read on each Load and CommitChanges call, so reassigning
        /// them changes the arguments of later calls.
        /// </summary>
        public static string PROFILE = ResourceKeys.y();
        public static string CATEGORY_NAME = ResourceKeys.n();

        /// <summary>
        /// This type does not provide the base file and lock; reading either property throws
        /// NotSupportedException.
        /// </summary>
        protected override string EntitiesFile => throw new NotSupportedException();

        protected override TransfermovilConfig2[] EntityCache { get; set; }

        protected override System.Threading.Mutex FileLock => throw new NotSupportedException();
    }
}
