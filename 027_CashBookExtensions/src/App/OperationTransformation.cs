/*
 * Maps one row of the transformations table: each property is bound through DbColumn to a column,
 * recording which operation was turned into which, the root of that chain, the user who did it and
 * a time.
 */
using System;
using Warehouse.Business;
using Warehouse.Business.Operations;
using Warehouse.Data;

namespace App
{
    internal sealed class OperationTransformation
    {
        [DbColumn("transformations.ID")]
        public long Id { get; set; }
        
        [DbColumn("transformations.RootOperType")]
        public OperationType RootOperationType { get; set; }
        
        /// <summary>
        /// The Acct columns hold operation ids, each paired with the type column beside it.
        /// </summary>
        [DbColumn("transformations.RootAcct")]
        public long RootOperationId { get; set; }
        
        [DbColumn("transformations.FromOperType")]
        public OperationType FromOperationType { get; set; }

        [DbColumn("transformations.FromAcct")]
        public long FromOperationId { get; set; }
        
        [DbColumn("transformations.ToOperType")]
        public OperationType ToOperationType { get; set; }
        
        [DbColumn("transformations.ToAcct")]
        public long ToOperationId { get; set; }
        
        [DbColumn("transformations.UserID")]
        public long UserId { get; set; }
        
        [DbColumn("transformations.UserRealTime")]
        public DateTime TimeStamp { get; set; }
    }
}
