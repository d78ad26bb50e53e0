/*
 * Maps rows of the registration table to company details through DbEntity. GetDefault picks the
 * row flagged as the default.
 */
using System.Linq;
using Warehouse.Data;

namespace Warehouse.Business.Entities
{
	/// <summary>The details of a company using the program; the default one prints on documents.</summary>
	public class CompanyRecord : DbEntity<CompanyRecord>
	{
		protected override string TableName => "registration";

		/// <summary>
		/// The base class reads the name from the Company column, the same column that Name is
		/// mapped to.
		/// </summary>
		protected override string NameColumn => "Company";

		[DbColumn ("Code")]
		public string Code { get; set; } = string.Empty;

		[DbColumn ("Company")]
		public string Name { get; set; } = string.Empty;

		[DbColumn ("Address")]
		public string Address { get; set; } = string.Empty;

		[DbColumn ("Phone")]
		public string Telephone { get; set; } = string.Empty;

		[DbColumn ("eMail")]
		public string Email { get; set; } = string.Empty;

		[DbColumn ("TaxNo")]
		public string TaxNumber { get; set; } = string.Empty;

		[DbColumn ("IsDefault")]
		public bool IsDefault { get; set; }

		public static CompanyRecord GetDefault ()
		{
			// Returns null when no row has IsDefault = 1. When several rows are flagged, it
			// returns whichever row Load gives first.
			return Load ("IsDefault = 1").FirstOrDefault ();
		}
	}
}
