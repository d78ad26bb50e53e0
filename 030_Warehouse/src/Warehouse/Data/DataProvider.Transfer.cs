using System.Linq;
using Warehouse.Business;
using Warehouse.Business.Operations;

namespace Warehouse.Data
{
	public abstract partial class DataProvider
	{
		/// <summary>
		/// Writes a transfer's lines in place of those it had, inside a transaction: each line twice, leaving the
		/// transfer's location (sign -1) and entering the target (sign +1), the stock moved both ways. Without
		/// allowNegative, a line that leaves less than nothing at the source fails the save.
		/// </summary>
		public void SaveTransfer (Transfer transfer, OperationDetail [] lines, long targetLocationId, bool allowNegative)
		{
			using DbTransaction transaction = new DbTransaction (this);
			RemoveOperationRows (OperationType.Transfer, transfer.Id);
			System.DateTime now = BusinessDomain.Now;
			foreach (OperationDetail line in lines.Where (l => !Number.IsZero (l.Quantity)))
				foreach ((long location, int sign) in new [] { (transfer.LocationId, -1), (targetLocationId, 1) }) {
					long rowId = Run ("INSERT INTO operations (OperType, Acct, ObjectID, GoodID, PartnerID, OperatorID, Qtty, Sign, PriceIn, PriceOut, " +
						"VATOut, Discount, Date, Lot, LotID, Note, SrcDocID, UserID, UserRealTime, State) VALUES (@type, @acct, @loc, @item, @partner, @user, " +
						"@qtty, @sign, @pin, @pout, @vat, @discount, @date, @lot, @lotid, @note, @src, @user, @now, @state)", new [] {
							new DbParam ("type", OperationType.Transfer), new DbParam ("acct", transfer.Id), new DbParam ("loc", location),
							new DbParam ("item", line.ItemId), new DbParam ("partner", transfer.PartnerId), new DbParam ("user", transfer.UserId),
							new DbParam ("qtty", line.Quantity), new DbParam ("sign", sign), new DbParam ("pin", line.PriceIn),
							new DbParam ("pout", line.PriceOut), new DbParam ("vat", line.VAT), new DbParam ("discount", line.Discount),
							new DbParam ("date", transfer.Date), new DbParam ("lot", line.Lot), new DbParam ("lotid", line.LotId),
							new DbParam ("note", transfer.Note), new DbParam ("src", line.ReferenceDocumentId), new DbParam ("now", now),
							new DbParam ("state", OperationState.Saved)
						}, command => {
							command.ExecuteNonQuery ();
							return GetLastInsertId (command);
						});
					if (sign < 0)
						line.DetailId = rowId;
					MoveStock (location, line.ItemId, line.LotId, line.Lot, sign * line.Quantity, line.PriceIn,
						allowNegative || sign > 0 ? null : line.ItemName);
				}
			foreach (OperationDetail line in lines)
				line.IsDirty = false;
			transfer.State = OperationState.Saved;
			transfer.IsDirty = false;
			transaction.Complete ();
		}
	}
}
