/*
 * Holds the SelveTor settings as one record stored through CustomConfig, under the
 * epayment-settings category and the selvetor profile. GetConfig loads the first stored record. It
 * returns a new default record when none exists or loading throws. CommitChanges writes this
 * instance back to the same category and profile, and every property setter marks the record
 * dirty.
 */
using System;
using System.Threading;
using System.Xml.Serialization;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace ValtaTro.ePayment;

public class SelveTorXmlConfig : XmlEntityBase<SelveTorXmlConfig>
{
    public static string PROFILE = "selvetor"; 
    public static string CATEGORY_NAME = "epayment-settings";

    private bool enable;
    private string baseUrl = "";
    private string apikey = "";
    private string catalog = "catalog";
    private long paymentTypeId;
    private long currency = 1;
    
    /// <summary>
    /// The base class's file storage is not used: reading EntitiesFile or FileLock throws, and
    /// persistence goes through CustomConfig instead.
    /// </summary>
    protected override string EntitiesFile => throw new NotSupportedException();
    protected override SelveTorXmlConfig[] EntityCache { get; set; }
    protected override Mutex FileLock => throw new NotSupportedException();
    
    public static SelveTorXmlConfig GetConfig()
    {
        try
        {
            var list = CustomConfig.Get<SelveTorXmlConfig>(CATEGORY_NAME, PROFILE, "");
            // Only the first record counts; any others under the profile are ignored.
            if (list.Length > 0) return list[0];
        }
        catch
        {
            // A failed read yields the defaults: disabled, an empty URL and key, catalog "catalog"
            // and payment type 0.
            return new SelveTorXmlConfig();
        }
        return new SelveTorXmlConfig();
    }

    public override SelveTorXmlConfig CommitChanges()
    {
        // The whole record is written as a one-element array, whatever isDirty says.
        CustomConfig.CommitChanges(new[] {this}, CATEGORY_NAME, PROFILE, "");
       return this;
    }

    [DbColumn("Enable")]
    public bool Enable
    {
        get => enable;
        set { enable = value; isDirty = true; }
    }
    
     [DbColumn("PaymentTypeId")]
    public long PaymentTypeId
    {
        get => paymentTypeId;
        set { paymentTypeId = value; isDirty = true; }
    }
     [DbColumn("BaseUrl")]
    public string BaseUrl
    {
        get => baseUrl;
        set { baseUrl = value; isDirty = true; }
    }
     [DbColumn("ApiKey")]
     public string ApiKey
     {
         get => apikey;
         set { apikey = value; isDirty = true; }
     }
     
     [DbColumn("Catalog")]
     public string Catalog
     {
         get => catalog;
         set { catalog = value; isDirty = true; }
     }

     [DbColumn("Currency")]
     public long Currency
     {
         get => currency;
         set { currency = value; isDirty = true; }
     }
}
