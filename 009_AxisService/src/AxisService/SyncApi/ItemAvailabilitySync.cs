/*
 * Pairs an item code with Amount and PriceIn values, both held as double.
 */
namespace AxisService.SyncApi
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class ItemAvailabilitySync
    {
        public string Code { get; set; }
        public double Amount { get; set; }
        public double PriceIn { get; set; }
    }
}
