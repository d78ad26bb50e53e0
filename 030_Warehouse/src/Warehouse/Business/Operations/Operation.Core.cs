using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Business.Operations
{
	public enum OperationState
	{
		New, NewSaved, NewSuspended, NewFinalized, NewPushed, Pending, Locked, Saved,
		Closed, General, Invoiced, Issued, NotSynced, Nothing,
		/// <summary>A sale kept for its delivery (019 lists it apart from the drafts).</summary>
		WaitingForTransport
	}

	/// <summary>The operation types the add-ins add (registered under "/Warehouse/Business/Operations").</summary>
	public interface IAdditionalOperation
	{
		OperationType Type { get; }

		Operation GetByOperationId (long id);

		Operation GetPendingOperation (long first, long second);
	}

	public abstract partial class Operation
	{
		public const string OperationsAddinPath = "/Warehouse/Business/Operations";

		public delegate Operation GetByIdHandler (long id);

		/// <summary>
		/// The loaders of documents by type; each operation type adds its own in its static
		/// constructor, which the core runs at start for the registered types.
		/// </summary>
		public static readonly Dictionary<OperationType, GetByIdHandler> getByIdHandlers = new Dictionary<OperationType, GetByIdHandler> ();

		protected long id = -1;
		protected OperationState state = OperationState.New;
		protected OperationType operationType;
		protected long partnerId;
		protected string partnerName = string.Empty;
		protected long locationId;
		protected long userId;
		protected string note = string.Empty;
		protected DateTime date = BusinessDomain.Today;
		protected DateTime timeStamp = BusinessDomain.Now;
		protected long referenceDocumentId;
		private bool isDirty;
		/// <summary>Whether the last save was of a document saved before (an edit), not of a new one.</summary>
		private bool savedBefore;
		private readonly List<Payment> payments = new List<Payment> ();

		protected Operation ()
		{
			userId = BusinessDomain.LoggedUser?.Id ?? 0;
		}

		/// <summary>The number of the document among those of its type (operations.Acct); -1 before it is saved.</summary>
		[DbColumn ("Acct")]
		public long Id { get => id; set => id = value; }

		[DbColumn ("OperType")]
		public OperationType OperationType { get => operationType; set => operationType = value; }

		public OperationState State { get => state; set => state = value; }

		[DbColumn ("PartnerID")]
		public long PartnerId { get => partnerId; set { partnerId = value; isDirty = true; } }

		public string PartnerName { get => partnerName; set => partnerName = value ?? string.Empty; }

		[DbColumn ("ObjectID")]
		public long LocationId { get => locationId; set { locationId = value; isDirty = true; } }

		/// <summary>The name of the document's location.</summary>
		public string Location { get => locationName ?? Entities.Location.Cache.GetById (locationId)?.Name ?? string.Empty; set => locationName = value; }

		private string locationName;

		[DbColumn ("UserID")]
		public long UserId { get => userId; set => userId = value; }

		[DbColumn ("Date")]
		public DateTime Date { get => date; set { date = value; isDirty = true; } }

		[DbColumn ("UserRealTime")]
		public DateTime TimeStamp { get => timeStamp; set => timeStamp = value; }

		[DbColumn ("Note")]
		public string Note { get => note; set { note = value ?? string.Empty; isDirty = true; } }

		public long ReferenceDocumentId { get => referenceDocumentId; set => referenceDocumentId = value; }

		public virtual bool IsDirty { get => isDirty || DetailsBase.Cast<OperationDetail> ().Any (d => d.IsDirty); set => isDirty = value; }

		protected internal void CopyHeaderTo (Operation copy)
		{
			copy.id = id;
			copy.state = state;
			copy.partnerId = partnerId;
			copy.partnerName = partnerName;
			copy.locationId = locationId;
			copy.userId = userId;
			copy.note = note;
			copy.date = date;
			copy.timeStamp = timeStamp;
			copy.referenceDocumentId = referenceDocumentId;
		}

		internal void SetDirty ()
		{
			isDirty = true;
		}

		/// <summary>The payments of the document; a payment not saved yet has a negative id.</summary>
		public List<Payment> Payments => payments;

		public abstract OperationDetailsList DetailsBase { get; }

		/// <summary>The price the document's total is counted in; none: each line's own.</summary>
		public virtual PriceType TotalsPriceType => PriceType.None;

		/// <summary>Whether paying more than the total gives change.</summary>
		public virtual bool UseChange => true;

		public double Total => listedTotal != null && DetailsBase.Count == 0 ? listedTotal.Value : DetailsBase.Cast<OperationDetail> ().Sum (d => d.GetTotal (TotalsPriceType));

		public double VAT => listedVAT != null && DetailsBase.Count == 0 ? listedVAT.Value : DetailsBase.Cast<OperationDetail> ().Sum (d => d.VAT * d.Quantity);

		/// <summary>The total and VAT of the lines of a document read in a list without them (<see cref="Data.DataProvider.GetAllOperations{T}"/>).</summary>
		[DbColumn ("ListedTotal")]
		protected double? listedTotal;

		[DbColumn ("ListedVAT")]
		protected double? listedVAT;

		public double TotalPlusVAT => Total + VAT;

		public string FormattedOperationNumber => GetFormattedOperationNumber (id);

		public static string GetFormattedOperationNumber (long id)
		{
			return id.ToString ("D10");
		}

		/// <summary>
		/// Which way a document of the type moves stock: +1 in, -1 out, 0 not at all. A line of
		/// sign -1 moves it the other way.
		/// </summary>
		public static int GetStockSign (OperationType type)
		{
			switch (type) {
			case OperationType.Purchase:
			case OperationType.StockIn:
			case OperationType.SaleReturn:
			case OperationType.AdminRevision:
			case OperationType.GoodsInClient:
			case OperationType.SaleTransferBack:
			case OperationType.ConsignmentReturn:
			case OperationType.ComplexProducing:
				return 1;
			case OperationType.Sale:
			case OperationType.Waste:
			case OperationType.WriteOff:
			case OperationType.PurchaseReturn:
			case OperationType.RetailSale:
			case OperationType.GoodsOutClient:
			case OperationType.Consignment:
				return -1;
			default:
				return 0;
			}
		}

		/// <summary>
		/// Whether a line of the document is shown and printed in its purchase price: a line of a
		/// purchase-price kind, or any line of a purchase-side document (purchase, purchase order and
		/// return, consignment in).
		/// </summary>
		public bool ShowsPriceIn (OperationDetail line)
		{
			switch (operationType) {
			case OperationType.Purchase:
			case OperationType.PurchaseOrder:
			case OperationType.PurchaseReturn:
			case OperationType.ConsignmentIn:
				return true;
			default:
				return line is PriceInOperationDetail;
			}
		}

		public virtual void LoadDetails ()
		{
			LoadDetails (false);
		}

		protected abstract void LoadDetails (bool usePriceIn);

		/// <summary>Saves the document with its lines (and payments where it has them).</summary>
		public abstract void Commit ();

		/// <summary>
		/// Saves the document and its lines: a new one takes the next number, and the stock moves
		/// by the lines.
		/// </summary>
		protected void CommitDetails (IEnumerable<OperationDetail> lines)
		{
			using DbTransaction transaction = new DbTransaction (BusinessDomain.DataAccessProvider);
			transaction.SnapshotObject (this);
			savedBefore = state == OperationState.Saved;
			// A document of a number that was saved before in another state (019's drafts and sales taken
			// back to edit) keeps its number.
			if (state != OperationState.Saved && (id <= 0 || state == OperationState.New))
				id = CreateNewId ();
			LotsEvaluate (lines);
			BusinessDomain.DataAccessProvider.SaveOperation (this, lines.ToArray (), BusinessDomain.AppConfiguration.AllowNegativeAvailability);
			transaction.Complete ();
			OnCommitted ();
		}

		/// <summary>The next free number for a document of this type.</summary>
		protected long CreateNewId ()
		{
			return BusinessDomain.DataAccessProvider.ExecuteScalar<long> ("SELECT IFNULL(MAX(Acct), 0) + 1 FROM operations WHERE OperType = @type",
				new DbParam ("type", operationType));
		}

		/// <summary>Gives each line that takes its lot from the stock the first lot in stock of its item, or lot 1.</summary>
		protected void LotsEvaluate (IEnumerable<OperationDetail> lines)
		{
			foreach (OperationDetail line in lines.Where (l => l.LotId <= 0))
				line.LotId = (line.UsesSavedLots ? BusinessDomain.DataAccessProvider.ExecuteScalar<long?> (
					"SELECT LotID FROM store WHERE ObjectID = @loc AND GoodID = @item AND Qtty > 0 ORDER BY LotOrder, LotID LIMIT 1",
					new DbParam ("loc", locationId), new DbParam ("item", line.ItemId)) : null) ?? 1;
		}

		/// <summary>Drops the items read so far, so that their availability is read again.</summary>
		protected void InvalidateItemsCache ()
		{
			Item.Cache.Clear ();
		}

		/// <summary>
		/// The document's payments, made to point at it, in two sets: the cash payments and the rest.
		/// </summary>
		protected void CreatePayments (out Payment [] moneyPayments, out Payment [] restPayments)
		{
			foreach (Payment payment in payments) {
				payment.ParentOperation = this;
				payment.OperationId = id;
				payment.OperationType = operationType;
				payment.PartnerId = partnerId;
				if (payment.LocationId <= 0)
					payment.LocationId = locationId;
			}
			moneyPayments = payments.Where (p => p.Type?.BaseType == BasePaymentType.Cash).ToArray ();
			restPayments = payments.Where (p => p.Type?.BaseType != BasePaymentType.Cash).ToArray ();
		}

		/// <summary>
		/// Saves the payments of the document, inside the open transaction. An edited document
		/// (editMode) whose total dropped to zero is deleted with its payments instead; with
		/// logChanges its change is logged. New payments reach the cash book first, while they
		/// still have their negative ids.
		/// </summary>
		protected void CommitPayments (Payment [] moneyPayments, Payment [] restPayments, bool editMode, bool logChanges)
		{
			if (editMode && Number.IsZero (Total)) {
				BusinessDomain.DataAccessProvider.DeleteOperationId (operationType, id);
				if (logChanges)
					ApplicationLogEntry.AddNew (string.Format (LogVoidOperation (), GetFormattedOperationNumber (id), BusinessDomain.GetFormattedDate (date)));
				return;
			}
			if (editMode && logChanges)
				ApplicationLogEntry.AddNew (string.Format (LogEditOperation (), GetFormattedOperationNumber (id), BusinessDomain.GetFormattedDate (date)));

			Payment [] all = moneyPayments.Concat (restPayments).ToArray ();
			UpdateCashBook (all);
			foreach (Payment payment in all) {
				payment.OperationId = id;
				if (payment.UserId <= 0)
					payment.UserId = userId;
				BusinessDomain.DataAccessProvider.AddUpdateObject ("payments", payment);
			}
		}

		/// <summary>
		/// Saves the document's payments alone, in a transaction of their own: as an edit's when the document's
		/// last save was of one saved before.
		/// </summary>
		protected void CommitPayments (bool logChanges)
		{
			CreatePayments (out Payment [] moneyPayments, out Payment [] restPayments);
			using DbTransaction transaction = new DbTransaction (BusinessDomain.DataAccessProvider);
			CommitPayments (moneyPayments, restPayments, savedBefore, logChanges);
			transaction.Complete ();
		}

		public virtual void CommitPayments ()
		{
			CommitPayments (true);
		}

		/// <summary>Writes the cash-book entries of the payments; a document that has none writes nothing.</summary>
		protected virtual void UpdateCashBook (IEnumerable<Payment> newPayments)
		{
		}

		/// <summary>Saves the entries as the cash-book entries of the document (this one when null).</summary>
		protected void UpdateCashBook (IEnumerable<CashBookEntry> entries, Operation operation = null)
		{
			operation ??= this;
			foreach (CashBookEntry entry in entries) {
				entry.OperationType = operation.operationType;
				entry.OperationNumber = operation.id;
				entry.Description = string.Format (entry.DescriptionTemplate ?? string.Empty, operation.FormattedOperationNumber);
				entry.CommitChanges ();
			}
		}

		/// <summary>The log message of a document deleted by a zero total: {0} its number, {1} its date.</summary>
		protected virtual string LogVoidOperation ()
		{
			return Translator.GetString ("Document {0} of {1} deleted");
		}

		/// <summary>The log message of an edited document: {0} its number, {1} its date.</summary>
		protected virtual string LogEditOperation ()
		{
			return Translator.GetString ("Document {0} of {1} edited");
		}

		/// <summary>Narrows a document list to the partner and location the logged user is locked to.</summary>
		public static void AddPartnerLocationFilters (ref DataQuery dataQuery, bool byPartner = false, bool byLocation = true)
		{
			dataQuery ??= new DataQuery ();
			User user = BusinessDomain.LoggedUser;
			if (user == null)
				return;
			if (byPartner && user.LockedPartnerId > 0)
				dataQuery.Filters.Add (new DataFilter (DataFilterLogic.Equal, DataField.PartnerId) { Values = new object [] { user.LockedPartnerId } });
			if (byLocation && user.LockedLocationId > 0)
				dataQuery.Filters.Add (new DataFilter (DataFilterLogic.Equal, DataField.LocationID) { Values = new object [] { user.LockedLocationId } });
		}
	}

	/// <summary>A document with lines of one type.</summary>
	public abstract class Operation<TDetail> : Operation where TDetail : OperationDetail
	{
		protected readonly List<TDetail> details = new List<TDetail> ();

		public List<TDetail> Details => details;

		public override OperationDetailsList DetailsBase => new OperationDetailsList<TDetail> (details);

		/// <summary>Reads the document's lines; usePriceIn makes them show their purchase prices.</summary>
		protected override void LoadDetails (bool usePriceIn)
		{
			details.Clear ();
			details.AddRange (BusinessDomain.DataAccessProvider.GetOperationDetails<TDetail> (operationType, id, usePriceIn));
		}

		public override void Commit ()
		{
			CommitDetails (details);
		}

		/// <summary>Drops the lines without a quantity.</summary>
		protected void RemoveAllEmptyDetails ()
		{
			details.RemoveAll (d => Number.IsZero (d.Quantity));
		}

		/// <summary>Adds a copy of the line, with its lot when asked.</summary>
		public virtual void AppendDetail (OperationDetail detail, bool withLot)
		{
			TDetail line = (TDetail) Activator.CreateInstance (typeof (TDetail), true);
			line.Populate (detail, withLot);
			details.Add (line);
		}

		/// <summary>A copy of the document as another type of document, line by line.</summary>
		public TOperation Clone<TOperation, TOtherDetail> ()
			where TOperation : Operation<TOtherDetail>, new ()
			where TOtherDetail : OperationDetail, new ()
		{
			TOperation copy = new TOperation ();
			CopyHeaderTo (copy);
			foreach (TDetail detail in details) {
				TOtherDetail line = new TOtherDetail ();
				line.Populate (detail, true);
				line.Sign = detail.Sign;
				copy.Details.Add (line);
			}
			return copy;
		}
	}
}
