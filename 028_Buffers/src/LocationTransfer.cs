/*
 * Persists and loads an operation registered under OperationType.PartnerOrder that carries a
 * target location id and name alongside its LocationTransferDetail lines. Commit first rewrites
 * the note so it starts with the target id and name. Then, inside one DbTransaction, it snapshots
 * the object, allocates an id for the New, NewSuspended or Pending states, evaluates lots, merges
 * detail quantities through MergeFieldValues, logs or deletes the id depending on the total, and
 * completes. GetById and GetPendingById load details and clear IsDirty.
 */
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Data;
using Warehouse.Data.Model;
using System;
using ValtaTro.Addins;
using App.Text;

namespace Buffers
{
	[Extension(provider: "/Warehouse/Business/Operations")]
	public class LocationTransfer : Operation<LocationTransferDetail>, IAdditionalOperation
    {
        /// <summary>
        /// The target id defaults to -1 and the name to an empty string until a caller sets them;
        /// Commit writes whatever values are present into the note.
        /// </summary>
        private long targetLocationId = -1;
        private string targetLocation = "";

        public long TargetLocationId
        {
            get { return targetLocationId; }
            set { targetLocationId = value;} 
        }

        public string TargetLocation
        {
            get { return targetLocation; }
            set { targetLocation = value;} 
        }

		static LocationTransfer()
		{
			Operation.getByIdHandlers.Add(OperationType.PartnerOrder, GetById);
		}

		public LocationTransfer()
		{
			operationType = OperationType.PartnerOrder;
		}
		
		public override void Commit() {
			bool isNew = true;
			using (DbTransaction transaction = new DbTransaction(BusinessDomain.DataAccessProvider)) {
				// Gives the separator's index in the existing note, or 0 when the note is null or
				// empty. A missing separator (-1) or one at position 0 fails the check below, so
				// nothing is stripped.
				int ndx = string.IsNullOrEmpty(note) ? 0 : note.IndexOf(StringTable.GetString75());
				if (ndx > 0)
				{
					// Drops everything up to and including the separator's first character,
					// keeping the rest of the note.
					Note = Note.Substring(ndx + 1);
				}
				// The new note is the target id, a separator, the target name, a second marker and
				// then the remaining note text, in that order.
				Note = targetLocationId.ToString() + StringTable.GetString3() + TargetLocation + StringTable.GetString76() + Note;

				transaction.SnapshotObject(this);

				if (state == OperationState.New || state == OperationState.NewSuspended || state == OperationState.Pending) 
				{
					id = CreateNewId();
					isNew = false;
				}

				LotsEvaluate(Details);
				// The AllowNegativeAvailability setting and the itemsQuantity field are passed
				// along, so merging detail quantities follows the configured availability rule.
				DataProviderExtensions.DataProviderExtender.MergeFieldValues(this, Details.ToArray(), BusinessDomain.AppConfiguration.AllowNegativeAvailability, DataField.itemsQuantity);

				if (isNew)
				{
					if (Total.IsZero())
					{
						BusinessDomain.DataAccessProvider.DeleteOperationId(OperationType.PartnerOrder, id);
						ApplicationLogEntry.AddNew(string.Format(Translator.GetString(StringTable.GetString77()), GetFormattedOperationNumber(this.id), BusinessDomain.GetFormattedDate(date)));
					} else
					{
						ApplicationLogEntry.AddNew(string.Format(Translator.GetString(StringTable.GetString78()), GetFormattedOperationNumber(this.id), BusinessDomain.GetFormattedDate(date)));
			}
				}

				if (isNew)
				{
					RemoveAllEmptyDetails();
				}

				transaction.Complete();
		}
	}

		public Operation GetByOperationId(long id)
		{
			return GetById(id);
		}

		public Operation GetPendingOperation(long locationId, long scheduleId)
		{
			return GetPendingById(locationId, scheduleId);
		}

		public static LazyListModel<LocationTransfer> GetList(DataQuery dq)
		{
			AddPartnerLocationFilters(ref dq);
			// Partner and location filters are added to the query before the model is built from
			// it.
			return DataProviderExtensions.DataProviderExtender.CreateHistoryModel<LocationTransfer>(dq);
		}

		public static LocationTransfer GetById(long id)
		{
			// Null is returned as is when no PartnerOrder operation has this id; a found one gets
			// its details loaded and IsDirty cleared.
			LocationTransfer item = BusinessDomain.DataAccessProvider.GetOperationWithPartnerById<LocationTransfer>(OperationType.PartnerOrder, id);
			if (item != null)
			{
				item.LoadDetails();
				item.IsDirty = false;
			}

			return item;
		}

		public static LocationTransfer GetPendingById(long locationId, long scheduleId)
		{
			LocationTransfer item = BusinessDomain.DataAccessProvider.GetPendingOperation<LocationTransfer>(OperationType.PartnerOrder, locationId, scheduleId);
			if (item != null)
			{
				item.LoadDetails();
				item.IsDirty = false;
			}

			return item;
		}

		public override PriceType TotalsPriceType
		{
			get { return BusinessDomain.LoggedUser.HideItemsPurchasePrice ? PriceType.Price1 : PriceType.Costs; }
		}

		public override void LoadDetails()
		{
			// Passes true only when the logged user may see purchase prices.
			LoadDetails(!BusinessDomain.LoggedUser.HideItemsPurchasePrice);
		}

		public Warehouse.Data.OperationType Type
		{
			get { return OperationType; }
		}
	}
}
