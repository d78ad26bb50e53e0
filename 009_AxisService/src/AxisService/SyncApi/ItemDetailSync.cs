/*
 * Holds one item's ID, code, category and name, with its quantity, discount, Price and PriceIn
 * values and the totals for each.
 */
using System;

namespace AxisService.SyncApi
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class ItemDetailSync
    {
        public Int64 ItemId { get; set; }
        public string ItemCode { get; set; }
        public String Category { get; set; }
        public string ItemName { get; set; }
        public double Quantity { get; set; }
        public double Discount { get; set; }
        public double Price { get; set; }
        public double PriceIn { get; set; }
        public double AmountTotal { get; set; }
        public double AmountTotalIn { get; set; }
        /// <summary>
        /// Only the VAT values are nullable, so a missing VAT stays null instead of reading as
        /// zero.
        /// </summary>
        public double? VatOut { get; set; }
        public double? VatIn { get; set; }
        public ItemDetailSync() { }

    }
}
