namespace Warehouse.Data
{
	/// <summary>
	/// The kind of value a field holds, which decides the filter a report offers for it.
	/// </summary>
	public enum DataType
	{
		Text,
		Date,
		DateTime,
		Int,
		Long,
		Decimal,
		PDecimal,
		Dec,
		Byte,
		ByteArray,
		NInt,
		NIntID,
		Time
	}
}
