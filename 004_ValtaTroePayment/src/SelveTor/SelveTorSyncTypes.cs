/*
 * Data shapes exchanged with the SelveTor market service: login, catalogs, items, operations,
 * availability, orders and order status updates. Most strings and lists are initialized, so a
 * newly constructed object holds empty values rather than null. Properties without an initializer,
 * such as Note, ObjectCode, SyncId and PaymentInfo, stay null unless set. The SelveTorStatus enum
 * gives typed names for the three order status strings listed on MarketOrder.Status.
 */
using System;
using Warehouse.Component;
using System.Collections.Generic;

namespace ValtaTro.ePayment.SelveTor
{
    public class SelveTorOrderResponse
    {
        /// <summary>
        /// Order starts as an empty object, so callers can read its members without a null check.
        /// </summary>
        public SelveTorOrderData Order { get; set; } = new SelveTorOrderData();
        public string ShortUrl { get; set; } = string.Empty;
        /// <summary>
        /// Without a value this is default(DateTime), that is DateTime.MinValue.
        /// </summary>
        public DateTime ReservedUntil { get; set; }
    }

    public class MarketLoginRequest
    {
        public string User { get; set; } = "";
        public string Password { get; set; } = "";
    }

    public class MarketLoginResponse
    {
        public string Id { get; set; } = "";
        public string Token { get; set; } = "";
    }

    public class MarketCatalogsPage
    {
        public List<MarketCatalog> Data { get; set; } = new();
    }

    public class MarketItemsRequest
    {
        public List<MarketItem> data { get; set; } = new();
    }

    public class MarketItemsResponse
    {
        public List<MarketItem> Data { get; set; } = new();
    }

    public class MarketOperationsResponse
    {
        /// <summary>
        /// Has no initializer, so it is null when the response omits it.
        /// </summary>
        public string SyncId { get; set; }
        public List<MarketOperation> Operations { get; set; } = new();
    }

    public class MarketOperation
    {
        public string OperationId { get; set; } = "";
        public string InvoiceNumber { get; set; } = "";
        public DateTime Date { get; set; }
        public DateTime DateIssued { get; set; }
        public string Note { get; set; }
        public string ObjectCode { get; set; }
        /// <summary>
        /// A plain int, with no enum mapping in these types.
        /// </summary>
        public int OperType { get; set; }
        public List<MarketOperationItem> Items { get; set; } = new();
        public List<MarketOperationPayment> Payments { get; set; } = new();
    }

    public class MarketOperationItem
    {
        public string ItemCode { get; set; } = "";
        /// <summary>
        /// Quantities and prices are double here, while payment amounts are decimal, so arithmetic
        /// that mixes the two needs an explicit conversion.
        /// </summary>
        public double Qtty { get; set; }
        public double Price { get; set; }
    }

    public class MarketOperationPayment
    {
        public string PaymentTypeName { get; set; }
        public decimal AmountTotal { get; set; }
    }

    public class MarketAvailabilityRequest
    {
        public List<MarketLocationAvailability> LocationItemAvailabilities { get; set; } = new();
    }

    public class MarketLocationAvailability
    {
        public string objectCode { get; set; } = "";
        public List<MarketItemAvailability> ItemsAvailability { get; set; } = new();
    }

    public class MarketItemAvailability
    {
        public string Code { get; set; } = "";
        public double Amount { get; set; }
        /// <summary>
        /// Amount is double and Price is decimal, matching the split between quantities and money
        /// used elsewhere.
        /// </summary>
        public decimal Price { get; set; }
    }

    public class MarketOrdersPage
    {
        public int PageNumber { get; set; }
        /// <summary>
        /// Together with PageNumber, this lets a caller request pages until the last one is
        /// reached.
        /// </summary>
        public int TotalPages { get; set; }
        public List<MarketOrder> Data { get; set; } = new();
    }

    public class MarketOrder
    {
        public string Id { get; set; } = "";
        /// <summary>
        /// Kept as a string. Mapping it to SelveTorStatus means matching by name, and an unknown
        /// value will not map.
        /// </summary>
        public string Status { get; set; } = ""; // AwaitingPayment | Confirmed | Cancelled
        public DateTime CreatedAt { get; set; }
        public List<MarketOrderProduct> Products { get; set; } = new();
        public string OrderNumber { get; set; } = "";
        public decimal SubTotalPrice { get; set; }
        public decimal DeliveryPrice { get; set; }
        public decimal TotalPrice { get; set; }
        public MarketOrderCustomer Customer { get; set; } = new();
        public string Currency { get; set; } = "";
        public decimal ExchangeRate { get; set; }
        public string Payment { get; set; } = "";
        /// <summary>
        /// Unlike Customer, this has no default, so an order without payment info keeps it null.
        /// </summary>
        public MarketOnlinePayment PaymentInfo { get; set; }
    }

    public class MarketOrderCustomer
    {
        public string Name { get; set; }
        public string PhoneNumber { get; set; }
        public string WhatsappNumber { get; set; }
        public string Note { get; set; }
        public string Address { get; set; }
        public string DeliveryZoneId { get; set; }
        public string MunicipalityId { get; set; }
        public string DeliveryType { get; set; } = "";
        public string Email { get; set; }
        public string BuyerName { get; set; }
        /// <summary>
        /// Nullable coordinates keep a missing location separate from a real 0.0.
        /// </summary>
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
    }

    public class MarketOnlinePayment
    {
        public string Provider { get; set; }
        public string Status { get; set; }
    }

    public class MarketDeliveryZone
    {
        public string Id { get; set; } = "";
        public string Name { get; set; } = "";
    }

    public class MarketOrderStatusRequest
    {
        /// <summary>
        /// A string, so any value is sent as given. SelveTorStatus names give the three known
        /// values.
        /// </summary>
        public string Status { get; set; } = "";
    }

    public enum SelveTorStatus
    {
        /// <summary>
        /// As the first member, this is also default(SelveTorStatus), the value an uninitialized
        /// status field holds.
        /// </summary>
        AwaitingPayment,
        Confirmed,
        Cancelled
    }
}
