using Warehouse.Business.Operations;

namespace Restaurant
{
	/// <summary>
	/// A table locked from the waiters' app: the table's items moved (as a document of the type set, a location
	/// movement) from the order's location to the discount location, which the restaurant keeps as the reason of
	/// the lock. Made from the order (its partner, user and note), saved as a document of its own.
	/// </summary>
	public class DiscountReasonDialog : Sale<SaleDetail>
	{
		/// <summary>Where the items go: the discount location's name and id.</summary>
		public string TargetLocation { get; set; } = string.Empty;

		public long TargetLocationId { get; set; }

		/// <summary>Takes the header of the order: its partner, location, user and note.</summary>
		public void Populate (Operation source)
		{
			PartnerId = source.PartnerId;
			PartnerName = source.PartnerName;
			LocationId = source.LocationId;
			UserId = source.UserId;
			Note = source.Note;
			Date = source.Date;
			TimeStamp = source.TimeStamp;
		}
	}
}
