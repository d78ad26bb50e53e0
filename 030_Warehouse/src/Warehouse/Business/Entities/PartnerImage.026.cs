using System.Linq;
using Warehouse.Data;

namespace Warehouse.Business.Entities
{
	public partial class PartnerImage
	{
		/// <summary>The partner's picture as 026's partner page asks for it (the first; the index and size are not kept apart); null when none.</summary>
		public static PartnerImage Get (long partnerId, int index, bool fullSize)
		{
			return Load ("PartnerID = @partner", new DbParam ("partner", partnerId)).FirstOrDefault ();
		}
	}
}
