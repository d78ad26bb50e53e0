using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Business.Operations
{
	/// <summary>
	/// A transfer made from another document (019's transfer order: a sale's lines to be sent to a location): the
	/// core's transfer with the header taken from that document and the location the goods are to go to.
	/// </summary>
	public class TransferOperation : Transfer
	{
		/// <summary>The name of the location the goods go to.</summary>
		public string TargetLocation { get; set; }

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

		/// <summary>
		/// Saves the order as a document of its own type (019's transfer order, <see cref="OperationType.RetailTransfer"/>):
		/// its lines are what is to move, so no stock moves until the transfer itself is made.
		/// </summary>
		public override void Commit ()
		{
			CommitDetails (Details);
		}

		public new TransferDetail AddNewDetail ()
		{
			TransferDetail detail = new TransferDetail ();
			Details.Add (detail);
			return detail;
		}
	}

}
