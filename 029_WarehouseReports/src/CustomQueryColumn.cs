using Warehouse.Data;

namespace Warehouse.Reports
{
	/// <summary>
	/// One column of a custom query - a field and how it is aggregated.
	/// </summary>
	public class CustomQueryColumn
	{
		/// <summary>
		/// Stored as the enum name, not the value, so a saved definition still resolves after
		/// fields are added.
		/// </summary>
		public string Field { get; set; }
		public CustomQueryAggregate Aggregate { get; set; }

		public CustomQueryColumn() { }

		public CustomQueryColumn(DbField field, CustomQueryAggregate aggregate = CustomQueryAggregate.None)
		{
			// StrongField's name is what ParseField later reads back.
			Field = field.StrongField.ToString();
			Aggregate = aggregate;
		}

		/// <summary>
		/// The field this column refers to. Null for columns left over from a
		/// definition saved by a newer version (with fields this one lacks).
		/// </summary>
		public DbField DbField => CustomQueryDefinition.ParseField(Field);

		/// <summary>
		/// Copies the value object.
		/// </summary>
		public CustomQueryColumn Clone() => (CustomQueryColumn)MemberwiseClone();
	}
}
