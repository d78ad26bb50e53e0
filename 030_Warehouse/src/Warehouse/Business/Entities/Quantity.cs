using System;

namespace Warehouse.Business.Entities
{
	/// <summary>Quantities of goods, kept to thousandths (grams of a kilogram).</summary>
	public static class Quantity
	{
		const int Precision = 3;

		public static double Round (double value)
		{
			return Math.Round (value, Precision, MidpointRounding.AwayFromZero);
		}

		/// <summary>The quantity as the user reads it, to thousandths.</summary>
		public static string ToString (double value)
		{
			return Data.Number.ToString (Round (value));
		}

		/// <summary>A quantity typed as an expression (see <see cref="Data.Number.ParseExpression"/>), to thousandths.</summary>
		public static double ParseExpression (string text)
		{
			return Round (Data.Number.ParseExpression (text));
		}
	}
}
