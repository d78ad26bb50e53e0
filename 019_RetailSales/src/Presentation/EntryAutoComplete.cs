using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Warehouse.Component
{
	/// <summary>The entity picked from the completion of a cell's text.</summary>
	public class EntryAutoCompleteSelectedEventArgs<T> : EventArgs
	{
		public EntryAutoCompleteSelectedEventArgs (T selectedEntity)
		{
			SelectedEntity = selectedEntity;
		}

		public T SelectedEntity { get; }
	}

	/// <summary>
	/// The completion of a cell's text from a list of entities (<see cref="SourceModel"/>), matched by the
	/// property <see cref="DisplayMember"/>; the list picks one and raises <see cref="Selected"/>.
	/// </summary>
	public class EntryAutoComplete<T>
	{
		public EntryAutoComplete (string displayMember)
		{
			DisplayMember = displayMember;
		}

		public string DisplayMember { get; }

		public IEnumerable<T> SourceModel { get; set; }

		public event EventHandler<EntryAutoCompleteSelectedEventArgs<T>> Selected;

		/// <summary>The entities whose shown text starts with the text typed (at most <paramref name="count"/>).</summary>
		public List<T> Complete (string text, int count = 8)
		{
			if (string.IsNullOrWhiteSpace (text) || SourceModel == null)
				return new List<T> ();
			return SourceModel.Where (e => TextOf (e).StartsWith (text, true, CultureInfo.CurrentCulture)).Take (count).ToList ();
		}

		public string TextOf (T entity)
		{
			return Convert.ToString (typeof (T).GetProperty (DisplayMember)?.GetValue (entity), CultureInfo.CurrentCulture) ?? string.Empty;
		}

		public void Select (T entity)
		{
			Selected?.Invoke (this, new EntryAutoCompleteSelectedEventArgs<T> (entity));
		}
	}
}
