/*
 * Row describing one lot of a good, with its buy and sell prices, VAT value, lot name and
 * identifier, and the quantity on hand.
 */
namespace Buffers
{
    public class GoodLotRow
    {
        #region properties

        [Warehouse.Data.DbColumn("GoodID")]
        public long GoodID { get; set; }

        [Warehouse.Data.DbColumn("PriceOut")]
        public double PriceOut { get; set; }

        [Warehouse.Data.DbColumn("PriceIn")]
        public double PriceIn { get; set; }

        [Warehouse.Data.DbColumn("Lot")]
        public string Lot { get; set; }

        [Warehouse.Data.DbColumn("LotId")]
        public long LotId { get; set; }

        [Warehouse.Data.DbColumn("VATValue")]
        public double VATValue { get; set; }

        [Warehouse.Data.DbColumn("QttyToDate")]
        public double QttyToDate { get; set; }

        /// <summary>
        /// Location has no DbColumn attribute, unlike every other property here, so no column name
        /// is attached to it.
        /// </summary>
        public double Location { get; set; }
        #endregion
    }
}
