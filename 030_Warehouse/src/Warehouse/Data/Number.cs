using System;
using System.Globalization;

namespace Warehouse.Data
{
	/// <summary>
	/// Plain numbers as the user types and reads them: in the current culture, and typed as an
	/// arithmetic expression ("2*3.5", "(10-2)/4").
	/// </summary>
	public static partial class Number
	{
		/// <summary>
		/// The value of an expression of numbers, + - * / and brackets. Both '.' and the culture's
		/// decimal separator mark decimals; text that is no expression gives 0.
		/// </summary>
		public static double ParseExpression (string text)
		{
			if (string.IsNullOrWhiteSpace (text))
				return 0;

			string expression = text.Replace (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, ".").Replace (" ", string.Empty);
			int position = 0;
			double value;
			if (!TryParseSum (expression, ref position, out value) || position < expression.Length || double.IsNaN (value) || double.IsInfinity (value))
				return 0;
			return value;
		}

		/// <summary>Whether the value is zero, to a hundred-thousandth.</summary>
		public static bool IsZero (this double value)
		{
			return Math.Abs (value) < 0.00001;
		}

		public static bool IsEqualTo (this double value, double other)
		{
			return IsZero (value - other);
		}

		/// <summary>How many decimals the value has (up to ten): 2.5 has 1, 3.125 has 3.</summary>
		public static int GetNumberOfSignificantDigits (double value)
		{
			string text = Math.Abs (value).ToString ("0.##########", CultureInfo.InvariantCulture);
			int point = text.IndexOf ('.');
			return point < 0 ? 0 : text.Length - point - 1;
		}

		/// <summary>The value with as many decimals as it has, up to ten.</summary>
		public static string ToString (double value)
		{
			return value.ToString ("0.##########", CultureInfo.CurrentCulture);
		}

		/// <summary>The value with exactly <paramref name="precision"/> decimals.</summary>
		public static string ToString (double value, int precision)
		{
			return value.ToString ("F" + precision, CultureInfo.CurrentCulture);
		}

		static bool TryParseSum (string s, ref int i, out double value)
		{
			if (!TryParseProduct (s, ref i, out value))
				return false;
			while (i < s.Length && (s [i] == '+' || s [i] == '-')) {
				char op = s [i++];
				double right;
				if (!TryParseProduct (s, ref i, out right))
					return false;
				value = op == '+' ? value + right : value - right;
			}
			return true;
		}

		static bool TryParseProduct (string s, ref int i, out double value)
		{
			if (!TryParseFactor (s, ref i, out value))
				return false;
			while (i < s.Length && (s [i] == '*' || s [i] == '/')) {
				char op = s [i++];
				double right;
				if (!TryParseFactor (s, ref i, out right))
					return false;
				value = op == '*' ? value * right : value / right;
			}
			return true;
		}

		static bool TryParseFactor (string s, ref int i, out double value)
		{
			value = 0;
			if (i >= s.Length)
				return false;
			if (s [i] == '+' || s [i] == '-') {
				bool negative = s [i++] == '-';
				if (!TryParseFactor (s, ref i, out value))
					return false;
				value = negative ? -value : value;
				return true;
			}
			if (s [i] == '(') {
				i++;
				if (!TryParseSum (s, ref i, out value) || i >= s.Length || s [i] != ')')
					return false;
				i++;
				return true;
			}
			int start = i;
			while (i < s.Length && (char.IsDigit (s [i]) || s [i] == '.'))
				i++;
			return double.TryParse (s.AsSpan (start, i - start), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out value);
		}
	}
}
