using System.Collections.Generic;

namespace Warehouse.Data.Model
{
	/// <summary>Rows a list shows that can be searched (<see cref="IFilterable"/>), ordered and read by property.</summary>
	public interface ISortableListModel : IListModel, IFilterable
	{
		void Sort (string property, SortDirection direction);

		object this [int index, string property] { get; }
	}

	public partial class LazyListModel<T> : ISortableListModel
	{
	}

	/// <summary>The search and order of a list's rows, on the rows a chooser holds whatever their model.</summary>
	public static class ListModelExtensions
	{
		extension (IListModel model)
		{
			/// <summary>The properties a search looks in; a model that can't be searched takes none.</summary>
			public List<string> FilterProperties => (model as IFilterable)?.FilterProperties ?? new List<string> ();

			/// <summary>Orders the rows by the property, when the model can.</summary>
			public void Sort (string property, SortDirection direction)
			{
				(model as ISortableListModel)?.Sort (property, direction);
			}
		}
	}
}
