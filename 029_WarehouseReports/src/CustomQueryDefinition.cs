using Warehouse.Data;
using Warehouse.Component;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business;

namespace Warehouse.Reports
{
	/// <summary>
	/// What a custom query is - stored with the report and edited through the
	/// query designer. Column fields are stored by name and resolved at query
	/// time, so the format survives the addition and removal of fields.
	/// </summary>
	public class CustomQueryDefinition
	{
		public string SourceId { get; set; } = "operations";
		public List<CustomQueryColumn> Columns { get; set; } = new List<CustomQueryColumn>();
		public List<string> Filters { get; set; } = new List<string>();

		public CustomQuerySource Source => CustomQuerySource.Find(SourceId);

		public bool HasAggregates => Columns.Any(c => c.Aggregate != CustomQueryAggregate.None);

		/// <summary>
		/// The DataField a saved name refers to, or null when this version no longer
		/// has such a field - callers skip missing ones instead of failing the query.
		/// </summary>
		public static DbField ParseField(string name)
		{
			// Null or empty names and unknown names all give null.
			return string.IsNullOrEmpty(name) || !DataField.TryParse(name, out DataField field)
				? null
				: new DbField(field);
		}

		/// <summary>
		/// Copy for the designer to edit - the run works on the saved instance and a
		/// cancelled dialog must not leave it half changed.
		/// </summary>
		public CustomQueryDefinition Clone() => new CustomQueryDefinition {
			SourceId = SourceId,
			Columns = Columns.Select(c => c.Clone()).ToList(),
			Filters = new List<string>(Filters),
		};

		/// <summary>
		/// Filters whose field no longer exists are dropped silently.
		/// </summary>
		public IEnumerable<DbField> FilterFields => Filters.Select(ParseField).Where(f => f != null);
	}
}
