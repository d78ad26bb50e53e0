using Warehouse.Business.Entities;

namespace Warehouse.Business.Operations
{
	/// <summary>
	/// A transfer made from another document (019's transfer order: a sale's lines sent to a location): the
	/// core's transfer with the header taken from that document and the location the goods go to.
	/// </summary>
	public class TransferOperation : Transfer
	{
		/// <summary>The name of the location the goods go to.</summary>
		public string TargetLocation { get; set; }

		public long TargetLocationId { get; set; }

		/// <summary>Takes the header of the other document (partner, location, user, date) as a new document.</summary>
		public void Populate (Operation operation)
		{
			PartnerId = operation.PartnerId;
			PartnerName = operation.PartnerName;
			LocationId = operation.LocationId;
			UserId = operation.UserId;
			Note = operation.Note;
			Date = operation.Date;
			TimeStamp = operation.TimeStamp;
		}

		public new TransferDetail AddNewDetail ()
		{
			TransferDetail detail = new TransferDetail ();
			Details.Add (detail);
			return detail;
		}
	}

}
