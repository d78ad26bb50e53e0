using System;
using Warehouse.Data;

namespace Warehouse.Business.Entities
{
	/// <summary>Amounts as the receipt printers round and print them: to cents.</summary>
	public partial class Currency
	{
		public static double Round (double value, PriceType priceType = PriceType.Sale)
		{
			return Math.Round (value, 2, MidpointRounding.AwayFromZero);
		}

		public static string ToString (double value)
		{
			return Number.ToString (Round (value), 2);
		}
	}
}
