/*
 * Maps rows of the partnersgroups table to objects with a code and a name, checks for members
 * through GroupHolds with the partners table and this group's id, and loads every group.
 */
using System.Collections.Generic;
using Warehouse.Data;

namespace Warehouse.Business.Entities
{
	/// <summary>A group of partners (table partnersgroups).</summary>
	public partial class PartnersGroup : DbEntity<PartnersGroup>, IEntityGroup<PartnersGroup>
	{
		protected override string TableName => "partnersgroups";

		[DbColumn ("Code")]
		public string Code { get; set; } = string.Empty;

		[DbColumn ("Name")]
		public string Name { get; set; } = string.Empty;

		public bool HasMembers () => GroupHolds ("partners", Id);

		/// <summary>All the groups, as one list.</summary>
		public static List<PartnersGroup> GetAllFlat ()
		{
			// "1 = 1" is always true, so Load applies no filter and every group row comes back.
			return Load ("1 = 1");
		}
	}
}
