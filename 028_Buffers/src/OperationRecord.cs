/*
 * Flat row for one operation line, carrying the good, location, partner, user, document, pricing
 * and quantity details together with several grouping fields. Each property takes its value from
 * the database column named in its attribute.
 */
namespace Buffers
{
    using System;
    using Warehouse.Data;

    public class OperationRecord
    {
        /// <summary>
        /// IDs and Acct are long, while codes and names are strings, so an unset string stays null.
        /// </summary>
        [Warehouse.Data.DbColumn("ID")]
        public long ID { get; set; }

        [Warehouse.Data.DbColumn("GoodID")]
        public long GoodID { get; set; }

        [Warehouse.Data.DbColumn("GoodCode")]
        public string GoodCode { get; set; }

        [Warehouse.Data.DbColumn("GoodBarcode1")]
        public string GoodBarcode1 { get; set; }

        [Warehouse.Data.DbColumn("ItemGroup")]
        public string ItemGroup { get; set; }

        [Warehouse.Data.DbColumn("ItemGroupRoot")]
        public string ItemGroupRoot { get; set; }

        [Warehouse.Data.DbColumn("GoodName")]
        public string GoodName { get; set; }

        [Warehouse.Data.DbColumn("ObjectID")]
        public long ObjectID { get; set; }

        [Warehouse.Data.DbColumn("ObjectCode")]
        public string ObjectCode { get; set; }

        [Warehouse.Data.DbColumn("ObjectName")]
        public string ObjectName { get; set; }

        [Warehouse.Data.DbColumn("PartnerCode")]
        public string PartnerCode { get; set; }

        [Warehouse.Data.DbColumn("PartnerName")]
        public string PartnerName { get; set; }

        [Warehouse.Data.DbColumn("UserCode")]
        public string UserCode { get; set; }

        [Warehouse.Data.DbColumn("Acct")]
        public long Acct { get; set; }

        [Warehouse.Data.DbColumn("InvoiceNumber")]
        public string InvoiceNumber { get; set; }

        /// <summary>
        /// InvoiceDate, Date and UserRealTime are separate DateTime values. Any of them that is
        /// never assigned holds DateTime.MinValue.
        /// </summary>
        [Warehouse.Data.DbColumn("InvoiceDate")]
        public DateTime InvoiceDate { get; set; }

        [Warehouse.Data.DbColumn("Date")]
        public DateTime Date { get; set; }

        [Warehouse.Data.DbColumn("UserRealTime")]
        public DateTime UserRealTime { get; set; }

        /// <summary>
        /// OperType is long here, as in AccountOperationRow, but int in PaymentRecord and
        /// ProfitRecord.
        /// </summary>
        [Warehouse.Data.DbColumn("OperType")]
        public long OperType { get; set; }

        /// <summary>
        /// Prices, VAT amounts, quantity and discount are doubles, so they carry binary
        /// floating-point rounding.
        /// </summary>
        [Warehouse.Data.DbColumn("PriceIn")]
        public double PriceIn { get; set; }

        [Warehouse.Data.DbColumn("PriceOut")]
        public double PriceOut { get; set; }

        [Warehouse.Data.DbColumn("VATIn")]
        public double VATIn { get; set; }

        [Warehouse.Data.DbColumn("VATOut")]
        public double VATOut { get; set; }

        [Warehouse.Data.DbColumn("Qtty")]
        public double Qtty { get; set; }

        [Warehouse.Data.DbColumn("Discount")]
        public double Discount { get; set; }

        [Warehouse.Data.DbColumn("Currency")]
        public string Currency { get; set; }

        [Warehouse.Data.DbColumn("Note")]
        public string Note { get; set; }

        /// <summary>
        /// Total and TotalIn sit beside PriceOut and PriceIn as two separate stored amounts.
        /// Neither is computed from the other fields in this class.
        /// </summary>
        [Warehouse.Data.DbColumn("Total")]
        public double Total { get; set; }

        [Warehouse.Data.DbColumn("TotalIn")]
        public double TotalIn { get; set; }

        [Warehouse.Data.DbColumn("GroupBy")]
        public string GroupBy { get; set; }

        [Warehouse.Data.DbColumn("TransferToObjectCode")]
        public string TransferToObjectCode { get; set; }

        /// <summary>
        /// AvailableEnd is typed as string, not as a number, so whatever the column holds arrives
        /// as text.
        /// </summary>
        [Warehouse.Data.DbColumn("AvailableEnd")]
        public string AvailableEnd { get; set; }
    }
}
