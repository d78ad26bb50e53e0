using System;
using System.Collections.Generic;
using Warehouse.Data;

namespace Warehouse.Business.Entities
{
	/// <summary>A currency and its rate to the default one (the first).</summary>
	public class Currency : DbEntity<Currency>
	{
		protected override string TableName => "currencies";

		[DbColumn ("Name")]
		public string Name { get; set; } = string.Empty;

		[DbColumn ("Description")]
		public string Description { get; set; } = string.Empty;

		[DbColumn ("ExchangeRate")]
		public double ExchangeRate { get; set; } = 1;

		public static List<Currency> GetAll ()
		{
			return Load ("1 = 1");
		}

		/// <summary>
		/// An amount typed as an expression (see <see cref="Number.ParseExpression"/>), rounded to
		/// cents, which every price type is kept to.
		/// </summary>
		public static double ParseExpression (string text, PriceType priceType = PriceType.Sale)
		{
			return Math.Round (Number.ParseExpression (text), 2, MidpointRounding.AwayFromZero);
		}
	}
}
