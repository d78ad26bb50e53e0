/*
 * Row pairing a good's code with a quantity, both read from database columns.
 */
namespace Buffers
{
    using Warehouse.Data;

    public class GoodQuantityRow
    {
        [Warehouse.Data.DbColumn("GoodCode")]
        public string GoodCode { get; set; }

        [Warehouse.Data.DbColumn("Qtty")]
        public double Qtty { get; set; }
    }
}
