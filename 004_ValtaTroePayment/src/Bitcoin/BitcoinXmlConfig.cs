/*
 * Holds the Bitcoin payment settings as one record stored through CustomConfig under the
 * ewallet-settings category and the Bitcoin profile, not through the base class's own entity file.
 * GetConfig reads that record or falls back to defaults. Each property setter flags the object
 * dirty, and CommitChanges writes the whole object back under the same keys.
 */
using System;
using System.Threading;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace ValtaTro.ePayment.Bitcoin;

public class BitcoinXmlConfig : XmlEntityBase<BitcoinXmlConfig>
{
    public static string PROFILE = "Bitcoin";
    public static string CATEGORY_NAME = "ewallet-settings";
    
    private bool enable;
    private long paymentTypeId;
    private string clientId = "SyneVik";
    private string clientSecret = "YOUR_BITCOIN_ADDRESS";
    private long currency = 1;

    public BitcoinXmlConfig()
    {
    }

    /// <summary>
    /// File-based storage members throw, so only the CustomConfig path may be used for loading and
    /// saving.
    /// </summary>
    protected override string EntitiesFile => throw new NotSupportedException();

    protected override BitcoinXmlConfig[] EntityCache { get; set; }

    protected override Mutex FileLock => throw new NotSupportedException();

    public static BitcoinXmlConfig GetConfig()
    {
        try
        {
            var customConfig = CustomConfig.Get<BitcoinXmlConfig>(CATEGORY_NAME, PROFILE);
            // Only the first stored record counts; with none, or if reading throws, a fresh object
            // with the field defaults is returned and nothing is saved until CommitChanges.
            if (customConfig.Length > 0)
                return customConfig[0];
        }
        catch
        {
            return new BitcoinXmlConfig();
        }

        return new BitcoinXmlConfig();
    }


    public override BitcoinXmlConfig CommitChanges()
    {
        CustomConfig.CommitChanges(new[] { this }, CATEGORY_NAME, PROFILE);
        return this;
    }

    [DbColumn("Enable")]
    public bool Enable
    {
        get => enable;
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
}
