using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Warehouse.Data
{
	/// <summary>
	/// Builds the column lists of a statement from an object's <see cref="DbColumnAttribute"/>
	/// members, each value a parameter named after its column; the time-stamp fields take the
	/// database's current time.
	/// </summary>
	public class SqlHelper
	{
		private object target;
		private List<(MemberInfo member, string column)> members = new List<(MemberInfo, string)> ();

		public List<DbField> TimeStamps { get; } = new List<DbField> ();

		public string CurrentDateTimeFunction => "datetime('now', 'localtime')";

		public void AddObject (object entity)
		{
			target = entity;
			members = entity.GetType ().GetMembers (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.Where (m => m is PropertyInfo || m is FieldInfo)
				.Select (m => (member: m, column: m.GetCustomAttribute<DbColumnAttribute> ()?.Column))
				.Where (m => m.column != null).ToList ();
		}

		public DbParam [] Parameters => members.Select (m => new DbParam (m.column, GetValue (m.member))).ToArray ();

		private IEnumerable<string> Columns (DbField except)
		{
			return members.Select (m => m.column).Where (c => !string.Equals (c, except?.ToString (), StringComparison.OrdinalIgnoreCase))
				.Except (TimeStamps.Select (t => t.ToString ()), StringComparer.OrdinalIgnoreCase);
		}

		/// <summary>"Column = @Column, ..." without the key field, then the time stamps.</summary>
		public string GetSetStatement (DbField key)
		{
			return string.Join (", ", Columns (key).Select (c => $"{c} = @{c}").Concat (TimeStamps.Select (t => $"{t} = {CurrentDateTimeFunction}")));
		}

		/// <summary>"(Columns) VALUES (@Columns)" without the key field, the time stamps included.</summary>
		public string GetColumnsAndValuesStatement (DbField key)
		{
			var columns = Columns (key).ToList ();
			return $"({string.Join (", ", columns.Concat (TimeStamps.Select (t => t.ToString ())))}) VALUES (" +
				string.Join (", ", columns.Select (c => "@" + c).Concat (TimeStamps.Select (t => CurrentDateTimeFunction))) + ")";
		}

		/// <summary>Sets the member of the object that maps the field's column.</summary>
		public void SetObjectValue (DataField field, object value)
		{
			var member = members.FirstOrDefault (m => string.Equals (m.column, field.ToString (), StringComparison.OrdinalIgnoreCase)).member;
			if (member is PropertyInfo p)
				p.SetValue (target, DataProvider.ConvertValue (value, p.PropertyType));
			else if (member is FieldInfo f)
				f.SetValue (target, DataProvider.ConvertValue (value, f.FieldType));
		}

		private object GetValue (MemberInfo member)
		{
			return member is PropertyInfo p ? p.GetValue (target) : ((FieldInfo) member).GetValue (target);
		}
	}
}
