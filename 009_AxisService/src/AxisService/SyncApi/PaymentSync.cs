/*
 * Holds one payment's method, type name and total amount as a double.
 */
namespace AxisService.SyncApi
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class PaymentSync
    {
        public string PaymentMethod { get; set; }
        public string PaymentTypeName { get; set; }
        public double AmountTotal { get; set; }
    }
}
