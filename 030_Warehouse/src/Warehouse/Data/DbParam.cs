namespace Warehouse.Data
{
	/// <summary>
	/// A named value of a query; the name is written without the leading "@".
	/// </summary>
	public class DbParam
	{
		public DbParam (string parameterName, object value)
		{
			ParameterName = parameterName;
			Value = value;
		}

		public string ParameterName { get; set; }

		public object Value { get; set; }
	}
}
