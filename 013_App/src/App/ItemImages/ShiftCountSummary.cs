/*
 * Holds a saved count. FinalDic and WithdrawalDic map a currency name to its panel amounts keyed
 * by denomination. CurrencyRate maps the name to its exchange rate and is filled only for the
 * final count.
 */
using System.Collections.Generic;

namespace App.ItemImages
{
    public class ShiftCountSummary
    {
        public Dictionary<string, Dictionary<double, double>> FinalDic { get; set; }
        public Dictionary<string, Dictionary<double, double>> WithdrawalDic { get; set; }
        public Dictionary<string, double> CurrencyRate { get; set; }
        /// <summary>
        /// All three dictionaries are created empty, so callers can Add to them without null
        /// checks.
        /// </summary>
        public ShiftCountSummary()
        {
            FinalDic = new Dictionary<string, Dictionary<double, double>>();
            WithdrawalDic = new Dictionary<string, Dictionary<double, double>>();
            CurrencyRate = new Dictionary<string, double>();
        }
    }
}
