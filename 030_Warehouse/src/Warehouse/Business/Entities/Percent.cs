using System;
using Warehouse.Data;

namespace Warehouse.Business.Entities
{
	/// <summary>Percentages as the user types them, with or without a trailing '%'.</summary>
	public static class Percent
	{
		public static double ParseExpression (string text)
		{
			return Number.ParseExpression (text?.Trim ().TrimEnd ('%'));
		}

		/// <summary>The percentage as the user reads it, with a trailing '%'.</summary>
		public static string ToString (double value)
		{
			return Number.ToString (Math.Round (value, 2, MidpointRounding.AwayFromZero)) + "%";
		}
	}
}
