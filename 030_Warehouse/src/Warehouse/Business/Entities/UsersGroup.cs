/*
 * Maps rows of usersgroups to a code and a name through DbEntity, with no queries of its own.
 */
using Warehouse.Data;

namespace Warehouse.Business.Entities
{
	/// <summary>A group of users (table usersgroups).</summary>
	public class UsersGroup : DbEntity<UsersGroup>
	{
		protected override string TableName => "usersgroups";

		[DbColumn ("Code")]
		public string Code { get; set; } = string.Empty;

		[DbColumn ("Name")]
		public string Name { get; set; } = string.Empty;
	}
}
