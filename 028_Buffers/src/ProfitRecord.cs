/*
 * Row for one profit entry: dates, description, operation type and a separate Type, a sign, the
 * profit amount, and the user, partner and location codes with a subtype name. Each property comes
 * from the named database column.
 */
namespace Buffers
{
    using System;
    using Warehouse.Data;

    public class ProfitRecord
    {
        #region properties

        [Warehouse.Data.DbColumn("ID")]
        public long ID { get; set; }

        [Warehouse.Data.DbColumn("Date")]
        public DateTime Date { get; set; }

        [Warehouse.Data.DbColumn("UserRealTime")]
        public DateTime UserRealTime { get; set; }

        [Warehouse.Data.DbColumn("Description")]
        public string Description { get; set; }

        [Warehouse.Data.DbColumn("OperType")]
        public int OperType { get; set; }

        [Warehouse.Data.DbColumn("Type")]
        public int Type { get; set; }

        /// <summary>
        /// Sign is kept as its own int column next to Profit, so the stored Profit value and its
        /// sign are read separately. This class combines neither of them.
        /// </summary>
        [Warehouse.Data.DbColumn("Sign")]
        public int Sign { get; set; }

        /// <summary>
        /// Profit is a double and carries floating-point rounding.
        /// </summary>
        [Warehouse.Data.DbColumn("Profit")]
        public double Profit { get; set; }

        [Warehouse.Data.DbColumn("UserCode")]
        public string UserCode { get; set; }

        [Warehouse.Data.DbColumn("PartnerCode")]
        public string PartnerCode { get; set; }

        [Warehouse.Data.DbColumn("ObjectCode")]
        public string ObjectCode { get; set; }

        /// <summary>
        /// SubTypeName is a string, so when it is never set it stays null.
        /// </summary>
        [Warehouse.Data.DbColumn("SubTypeName")]
        public string SubTypeName { get; set; }
        #endregion
    }
}
