using System.Collections.Generic;
using System.Linq;
using Warehouse.Data;

namespace Warehouse.Business.Entities
{
	/// <summary>A customer or supplier.</summary>
	public partial class Partner : DbEntity<Partner>
	{
		protected override string TableName => "partners";

		protected override string NameColumn => "Company";

		[DbColumn ("Code")]
		public string Code { get; set; } = string.Empty;

		[DbColumn ("Company")]
		public string Name { get; set; } = string.Empty;

		/// <summary>The partner's second (printed) name.</summary>
		[DbColumn ("Company2")]
		public string Name2 { get; set; } = string.Empty;

		[DbColumn ("Address")]
		public string Address { get; set; } = string.Empty;

		[DbColumn ("Phone")]
		public string Telephone { get; set; } = string.Empty;

		[DbColumn ("eMail")]
		public string Email { get; set; } = string.Empty;

		[DbColumn ("TaxNo")]
		public string TaxNumber { get; set; } = string.Empty;

		[DbColumn ("CardNumber")]
		public string CardNumber { get; set; } = string.Empty;

		[DbColumn ("GroupID")]
		public long GroupId { get; set; } = 1;

		[DbColumn ("City")]
		public string City { get; set; } = string.Empty;

		[DbColumn ("Note1")]
		public string Note { get; set; } = string.Empty;

		[DbColumn ("PriceGroup")]
		public PriceGroup PriceGroup { get; set; }

		public string GroupName => GroupNameOf ("partnersgroups", GroupId);

		/// <summary>The partners, all or those of the group.</summary>
		/// <summary>The logged user's default partner, else the one the first start makes (code 1); 0: none.</summary>
		public static long GetDefaultId ()
		{
			long userDefault = BusinessDomain.LoggedUser?.DefaultPartnerId ?? 0;
			return userDefault > 0 ? userDefault : GetByCode ("1")?.Id ?? 0;
		}

		/// <summary>Saves the partner; one without a code gets the next free one.</summary>
		public override Partner CommitChanges ()
		{
			if (string.IsNullOrWhiteSpace (Code))
				Code = NextCode ();
			return base.CommitChanges ();
		}

		public static List<Partner> GetAll (long? groupId = null)
		{
			return groupId == null ? Load ("1 = 1") : Load ("GroupID = @group", new DbParam ("group", groupId));
		}

		public static Partner GetByCard (string cardNumber)
		{
			return string.IsNullOrEmpty (cardNumber) ? null : Load ("CardNumber = @card", new DbParam ("card", cardNumber)).FirstOrDefault ();
		}

		/// <summary>The person who answers for the partner.</summary>
		[DbColumn ("MOL")]
		public string LiablePerson { get; set; } = string.Empty;
	}
}
