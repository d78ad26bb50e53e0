namespace Warehouse.Business.Entities
{
	public partial class Partner
	{
		/// <summary>The partner of the name a queued receipt gives (026's print server); null when none has it.</summary>
		public static Partner GetByName2 (string name)
		{
			return Cache.GetByName2 (name);
		}
	}
}
