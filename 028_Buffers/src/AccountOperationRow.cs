/*
 * Row pairing an operation type with an account number, both read from database columns.
 */
namespace Buffers
{
    public class AccountOperationRow
    {
        [Warehouse.Data.DbColumn("OperType")]
        public long OperType { get; set; }

        [Warehouse.Data.DbColumn("Acct")]
        public long Acct { get; set; }
    }
}
