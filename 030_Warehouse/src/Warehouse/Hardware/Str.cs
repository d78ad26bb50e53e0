namespace Warehouse.Data
{
	/// <summary>Text helpers of the data layer (here what the device drivers call).</summary>
	public static partial class Str
	{
		/// <summary>The text without the spaces around it, cut to at most maxLength characters.</summary>
		public static string Trim (string text, int maxLength)
		{
			text = (text ?? string.Empty).Trim ();
			return text.Length > maxLength ? text.Substring (0, maxLength) : text;
		}
	}
}
