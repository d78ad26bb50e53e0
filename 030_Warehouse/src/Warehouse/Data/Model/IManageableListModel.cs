using System.Collections.Generic;

namespace Warehouse.Data.Model
{
	/// <summary>A list of rows a page shows and manages.</summary>
	public interface IManageableListModel<T> : IReadOnlyList<T>
	{
	}
}
