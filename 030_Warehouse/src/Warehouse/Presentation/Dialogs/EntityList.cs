using System.Collections;
using System.Collections.Generic;
using Warehouse.Data.Model;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>
	/// The entities of a <see cref="ChooseEdit{T,TGroup}"/>: a list or a list model (whose
	/// <see cref="FilterProperties"/> a find text searches), whichever its GetAllEntities reads.
	/// </summary>
	public class EntityList<T> : IReadOnlyList<T>, IListModel, IFilterable
	{
		private readonly IReadOnlyList<T> rows;

		private EntityList (IReadOnlyList<T> rows, List<string> filterProperties)
		{
			this.rows = rows;
			FilterProperties = filterProperties ?? new List<string> ();
		}

		/// <summary>The properties a find text looks in.</summary>
		public List<string> FilterProperties { get; }

		public int Count => rows.Count;

		public T this [int index] => rows [index];

		object IListModel.this [int index] => rows [index];

		public IEnumerator<T> GetEnumerator () => rows.GetEnumerator ();

		IEnumerator IEnumerable.GetEnumerator () => GetEnumerator ();

		public static implicit operator EntityList<T> (List<T> list) => list == null ? null : new EntityList<T> (list, null);

		public static implicit operator EntityList<T> (LazyListModel<T> model) => model == null ? null : new EntityList<T> (model, model.FilterProperties);
	}
}
