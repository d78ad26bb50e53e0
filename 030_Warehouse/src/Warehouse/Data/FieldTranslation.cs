using System.Collections.Generic;
using System.Linq;

namespace Warehouse.Data
{
	/// <summary>
	/// Translates <see cref="DataField"/>s to the table columns or expressions of the database; a
	/// query names a field as "expression AS alias", the alias being the field's name.
	/// </summary>
	public class FieldTranslation
	{
		private readonly Dictionary<DataField, string> fields = new Dictionary<DataField, string> ();

		public FieldTranslation (IDictionary<DataField, string> fullNames)
		{
			foreach (var pair in fullNames)
				fields [pair.Key] = pair.Value;
		}

		/// <summary>The fields that have a column or expression.</summary>
		public IEnumerable<DataField> Keys => fields.Keys;

		/// <summary>Adds or replaces the expression of a field.</summary>
		public void Add (DataField field, string expression)
		{
			fields [field] = expression;
		}

		public string GetFieldAlias (DataField field)
		{
			return field.ToString ();
		}

		public string GetFieldAlias (DbField field)
		{
			return field.ToString ();
		}

		/// <summary>The "table.Column" or expression of the field; a text field is itself.</summary>
		public string GetFieldFullName (DbField field)
		{
			if (field.StrongField == null)
				return field.Field;
			return fields.TryGetValue (field.StrongField.Value, out string name) ? name : field.StrongField.ToString ();
		}

		/// <summary>The table of the field, or empty when it is an expression.</summary>
		public string GetFieldTable (DbField field)
		{
			string name = GetFieldFullName (field);
			int dot = name.IndexOf ('.');
			return dot > 0 && name.Skip (dot + 1).All (c => char.IsLetterOrDigit (c) || c == '_') ? name.Substring (0, dot) : string.Empty;
		}

		/// <summary>The column the alias stands for, or null when the alias is no plain column.</summary>
		internal string GetAliasColumn (string alias)
		{
			if (!System.Enum.TryParse (alias, out DataField field) || GetFieldTable (field).Length == 0)
				return null;
			string name = GetFieldFullName (field);
			return name.Substring (name.IndexOf ('.') + 1);
		}
	}
}
