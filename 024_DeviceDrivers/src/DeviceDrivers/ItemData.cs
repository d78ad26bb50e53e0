/*
 * Plain data holder for one sale line: name, code, group, four price variants, quantity, four
 * total variants, VAT code and percent, discount percent and totals, and measuring unit. It has no
 * logic, so keeping the net, full and total figures consistent with each other is left to whoever
 * fills it in.
 */
namespace DeviceDrivers;

public class ItemData
{
    /// <summary>
    /// Every string starts empty and every number at zero, so reading an unset property never gives
    /// null. IsComponent is not assigned and keeps its default of false.
    /// </summary>
    public ItemData()
    {
        this.ItemName = string.Empty;
        this.ItemCode = string.Empty;
        this.ItemGroup = string.Empty;
        this.ItemPrice = 0;
        this.ItemPriceFull = 0;
        this.ItemPriceNet = 0;
        this.ItemPriceNetFull = 0;
        this.ItemQtty = 0;
        this.ItemTotal = 0;
        this.ItemTotalFull = 0;
        this.ItemTotalNet = 0;
        this.ItemTotalNetFull = 0;
        this.ItemVATCode = string.Empty;
        this.ItemVATPercent = 0;
        this.ItemDiscountPercent = 0;
        this.ItemDiscountTotal = 0;
        this.ItemDiscountTotalNet = 0;
        this.ItemMeasUnit = string.Empty;
    }

    public string ItemName { get; set; }
    public bool IsComponent { get; set; }
    public string ItemCode { get; set; }

    public string ItemGroup { get; set; }

    public double ItemPrice { get; set; }

    public double ItemPriceNet { get; set; }

    public double ItemPriceFull { get; set; }

    public double ItemPriceNetFull { get; set; }

    public double ItemQtty { get; set; }

    public double ItemTotal { get; set; }

    public double ItemTotalNet { get; set; }

    public double ItemTotalFull { get; set; }

    public double ItemTotalNetFull { get; set; }

    public string ItemVATCode { get; set; }

    public double ItemVATPercent { get; set; }

    public double ItemDiscountTotal { get; set; }

    public double ItemDiscountPercent { get; set; }

    public double ItemDiscountTotalNet { get; set; }

    public string ItemMeasUnit { get; set; }
}
