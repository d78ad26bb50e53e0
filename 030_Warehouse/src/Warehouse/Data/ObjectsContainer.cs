namespace Warehouse.Data
{
	/// <summary>The values of a query row, in the order of its columns Value1, Value2...</summary>
	public class ObjectsContainer<T1, T2>
	{
		public T1 Value1 { get; set; }

		public T2 Value2 { get; set; }
	}

	public class ObjectsContainer<T1, T2, T3> : ObjectsContainer<T1, T2>
	{
		public T3 Value3 { get; set; }
	}

	public class ObjectsContainer<T1, T2, T3, T4, T5> : ObjectsContainer<T1, T2, T3>
	{
		public T4 Value4 { get; set; }

		public T5 Value5 { get; set; }
	}

	/// <summary>How items are told apart in the stock.</summary>
	public enum ItemsManagementType
	{
		AveragePrice,
		LotSerial,
		EAN13,
		Restaurant
	}
}
