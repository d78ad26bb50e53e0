using System.Collections.Generic;

namespace ValtaTro.ePayment.SelveTor
{
    /// <summary>
    /// The payment link's order (SelveTorManager): the body of an external order, the order it makes
    /// and its status. Newtonsoft writes the names as they stand.
    /// </summary>
    public class SelveTorInvoiceRequest
    {
        public double Amount { get; set; }
        public string Currency { get; set; } = "";
        public string Description { get; set; } = "";
        public string ExternalReference { get; set; } = "";
        public string CustomerName { get; set; } = "";
        public string CustomerEmail { get; set; } = "";
        public string CustomerPhone { get; set; } = "";
    }

    public class SelveTorOrderData
    {
        public string Id { get; set; } = "";
    }

    public class SelveTorOrderStatusResponse
    {
        public SelveTorStatus Status { get; set; }
    }

    /// <summary>A store (catalog) of the marketplace and the user who owns it.</summary>
    public class MarketCatalog
    {
        public string Id { get; set; } = "";
        public string UserId { get; set; } = "";
    }

    /// <summary>A product as the sync sends it to the store.</summary>
    public class MarketItem
    {
        public string Code { get; set; } = "";
        public string Name { get; set; } = "";
        public string Category { get; set; } = "";
        public string Unit { get; set; } = "";
        public decimal Price { get; set; }
    }

    public class MarketOrderProduct
    {
        public string ProductCode { get; set; } = "";
        public string ProductName { get; set; } = "";
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
    }

    public class MarketMunicipality
    {
        public string Id { get; set; } = "";
        public string Name { get; set; } = "";
        public List<MarketDeliveryZone> DeliveryZones { get; set; } = new();
    }
}
