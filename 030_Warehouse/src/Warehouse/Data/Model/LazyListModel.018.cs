using System;

namespace Warehouse.Data.Model
{
	/// <summary>A list sorted again: by which property and which way.</summary>
	public class SortChangedEventArgs : EventArgs
	{
		public SortChangedEventArgs (string property, SortDirection direction)
		{
			Property = property;
			Direction = direction;
		}

		public string Property { get; }

		public SortDirection Direction { get; }
	}

	public partial class LazyListModel<T>
	{
		/// <summary>Raised once the rows are sorted again (018's reservations chooser chooses its first row then).</summary>
		public event EventHandler<SortChangedEventArgs> SortChanged;
	}
}
