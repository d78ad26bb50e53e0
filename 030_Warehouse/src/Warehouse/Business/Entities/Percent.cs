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

		/// <summary>A percentage as text, e.g. "12.5%".</summary>
		public static string ToString (double value)
		{
			return Number.ToString (Math.Round (value, 2)) + "%";
		}
	}
}
