using System.Collections.Generic;

namespace Warehouse.Data
{
	/// <summary>A dictionary kept in the settings (the device attributes and parameters).</summary>
	public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
	{
	}
}
