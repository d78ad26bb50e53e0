namespace Restaurant
{
	/// <summary>The text helpers the restaurant's screens call.</summary>
	internal static class TextExtensions
	{
		/// <summary>The text with its first letter in capitals.</summary>
		public static string ToFirstUpperWord (this string text)
		{
			return Warehouse.Data.Str.ToFirstUpperWord (text);
		}
	}
}
