namespace Warehouse.Data
{
	/// <summary>
	/// A field of a query: a known <see cref="DataField"/> or a column named in text.
	/// </summary>
	public class DbField
	{
		public DbField ()
		{
		}

		public DbField (DataField field)
		{
			StrongField = field;
		}

		public DbField (string field)
		{
			Field = field;
		}

		public DataField? StrongField { get; set; }

		/// <summary>The column named in text, when the field is not a <see cref="DataField"/>.</summary>
		public string Field { get; set; }

		public static implicit operator DbField (DataField field)
		{
			return new DbField (field);
		}

		public static explicit operator DbField (string field)
		{
			return new DbField (field);
		}

		public override string ToString ()
		{
			return StrongField?.ToString () ?? Field;
		}
	}
}
