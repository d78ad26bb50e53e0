using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Data;

namespace Warehouse.Business.Entities
{
	/// <summary>A currency and its rate to the default one (the first).</summary>
	public partial class Currency : DbEntity<Currency>
	{
		protected override string TableName => "currencies";

		[DbColumn ("Name")]
		public string Name { get; set; } = string.Empty;

		[DbColumn ("Description")]
		public string Description { get; set; } = string.Empty;

		[DbColumn ("ExchangeRate")]
		public double ExchangeRate { get; set; } = 1;

		[DbColumn ("ExchangeRateOut")]
		public double ExchangeRateOut { get; set; } = 1;

		[DbColumn ("Symbol")]
		public string Symbol { get; set; } = string.Empty;

		[DbColumn ("SymbolFormat")]
		public string SymbolFormat { get; set; } = string.Empty;

		[DbColumn ("UnitName")]
		public string UnitName { get; set; } = string.Empty;

		[DbColumn ("MinorUnitName")]
		public string MinorUnitName { get; set; } = string.Empty;

		[DbColumn ("BankNotesAndCoins")]
		public string BankNotesAndCoins { get; set; } = string.Empty;

		[DbColumn ("MinorUnitDigits")]
		public int MinorUnitDigits { get; set; } = 2;

		[DbColumn ("Options")]
		public CurrencyOptions Options { get; set; }

		/// <summary>The program's own currency, the first one.</summary>
		public static Currency Default => GetAll ().FirstOrDefault ();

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

		/// <summary>The amount of an expression typed (see <see cref="ParseExpression"/>); false when the text is none.</summary>
		public static bool TryParseExpression (string text, out double value, PriceType priceType = PriceType.Sale)
		{
			value = ParseExpression (text, priceType);
			return !value.IsZero () || double.TryParse (text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out _);
		}

		/// <summary>An amount of the price type as text, to cents.</summary>
		public static string ToString (double value, PriceType priceType)
		{
			return Number.ToString (value, 2);
		}

		/// <summary>An amount as text with that many decimals, followed by the symbol when one is given.</summary>
		public static string ToString (double value, int precision, string symbol = null)
		{
			string text = Number.ToString (value, precision);
			return string.IsNullOrEmpty (symbol) ? text : text + " " + symbol;
		}

		/// <summary>The amount as typed in an entry, without thousands separators.</summary>
		public static string ToEditString (double amount, PriceType priceType = PriceType.Sale)
		{
			return amount.ToString ("0.00", System.Globalization.CultureInfo.CurrentCulture);
		}
	}
}
