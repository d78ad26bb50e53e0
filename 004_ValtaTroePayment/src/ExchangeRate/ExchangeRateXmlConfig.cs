/*
 * Stores the exchange-rate settings as one CustomConfig record in the ewallet-settings category
 * under an ExchangeRate profile rather than the Bitcoin one. GetConfig returns the first stored
 * record, or a default object when none exists or reading throws. Setters mark it dirty, and
 * CommitChanges writes it back under the same keys.
 */
using System;
using System.Threading;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace ValtaTro.ePayment.ExchangeRate;

public class ExchangeRateXmlConfig : XmlEntityBase<ExchangeRateXmlConfig>
{

    private bool enable;
    private long paymentTypeId;
    private long currency = 1;

    public ExchangeRateXmlConfig()
    {
    }

    /// <summary>
    /// The base class's file storage is disabled by throwing; all persistence goes through
    /// CustomConfig.
    /// </summary>
    protected override string EntitiesFile => throw new NotSupportedException();

    protected override ExchangeRateXmlConfig[] EntityCache { get; set; }

    protected override Mutex FileLock => throw new NotSupportedException();

    public static ExchangeRateXmlConfig GetConfig()
    {
        try
        {
            var customConfig = CustomConfig.Get<ExchangeRateXmlConfig>(CATEGORY_NAME, PROFILE);
            if (customConfig.Length > 0)
                return customConfig[0];
        }
        catch
        {
            return new ExchangeRateXmlConfig();
        }

        return new ExchangeRateXmlConfig();
    }


    public override ExchangeRateXmlConfig CommitChanges()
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

    /// <summary>
    /// GetConfig and CommitChanges both use these keys, so saved settings are found again on the
    /// next load only while both keep reading the same values.
    /// </summary>
    public static string PROFILE = "ExchangeRate";
    public static string CATEGORY_NAME = "ewallet-settings";
}
