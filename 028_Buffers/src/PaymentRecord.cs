/*
 * Row for one payment: its method and type name, amount, location code, account, operation type,
 * dates, partner, user and grouping key, each read from the named database column.
 */
using System;

namespace Buffers
{
    public class PaymentRecord
    {
        [Warehouse.Data.DbColumn("ID")]
        public long ID { get; set; }

        [Warehouse.Data.DbColumn("PaymentMethod")]
        public string PaymentMethod { get; set; }

        [Warehouse.Data.DbColumn("PaymentTypeName")]
        public string PaymentTypeName { get; set; }

        [Warehouse.Data.DbColumn("Amount")]
        public double Amount { get; set; }

        [Warehouse.Data.DbColumn("GroupBy")]
        public string GroupBy { get; set; }

        [Warehouse.Data.DbColumn("ObjectCode")]
        public string ObjectCode { get; set; }

        [Warehouse.Data.DbColumn("Acct")]
        public long Acct { get; set; }

        /// <summary>
        /// OperType is int here but long in OperationRecord and AccountOperationRow, so comparing
        /// values across these rows needs a widening conversion.
        /// </summary>
        [Warehouse.Data.DbColumn("OperType")]
        public int OperType { get; set; }

        /// <summary>
        /// Date and UserRealTime are kept apart, and both default to DateTime.MinValue if unset.
        /// </summary>
        [Warehouse.Data.DbColumn("Date")]
        public DateTime Date { get; set; }

        [Warehouse.Data.DbColumn("UserRealTime")]
        public DateTime UserRealTime { get; set; }

        [Warehouse.Data.DbColumn("PartnerCode")]
        public string PartnerCode { get; set; }

        [Warehouse.Data.DbColumn("UserCode")]
        public string UserCode { get; set; }
    }
}
