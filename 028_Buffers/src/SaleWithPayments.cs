/*
 * Persists and loads a sale registered under OperationType.SalesPreInvoice whose SaleDetail lines
 * come with payments, and turns its cash payments into expense entries for the cash book. Commit
 * builds money and rest payment arrays and passes them to CommitWithPayments. Inside one
 * DbTransaction, that method snapshots the sale and, for the New, NewSuspended or Pending states,
 * allocates an id and stamps it on each payment. It then updates item quantities, clears cached
 * items, commits the payments and may remove cash book rows before completing. UpdateCashBook
 * filters payments with IsCashPayment and maps each through CreateCashBookEntry, and both read the
 * current shift profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Data;
using Warehouse.Data.Model;
using ValtaTro.Addins;
using App.Text;

namespace Buffers
{
    [Extension(provider: "/Warehouse/Business/Operations")]
    public class SaleWithPayments : Operation<SaleDetail>, IAdditionalOperation
    {
        /// <summary>
        /// Set to IsCashPayment on the first UpdateCashBook call and reused after that.
        /// </summary>
        protected static Func<Payment, bool> PaymentDelegate;

        public SaleSignature Signature { get; set; }

        static SaleWithPayments()
        {
			// Registers GetById for SalesPreInvoice once, on first use of the type.
			Operation.getByIdHandlers.Add(OperationType.SalesPreInvoice, GetById);
        }

        public SaleWithPayments()
        {
			operationType = OperationType.SalesPreInvoice;

        }

        public override void Commit()
        {
            Payment[] moneyPayments, restPayments;
            CreatePayments(out moneyPayments, out restPayments);
            CommitWithPayments(moneyPayments, restPayments);
        }

        protected void CommitWithPayments(Payment[] moneyPayments, Payment[] restPayments)
        {
            bool isNew = true;

            using (DbTransaction transaction = new DbTransaction(BusinessDomain.DataAccessProvider))
            {
                transaction.SnapshotObject(this);

                var currentState = state;

				if (currentState == OperationState.New || currentState == OperationState.NewSuspended || currentState == OperationState.Pending)
				{
                    id = CreateNewId();

                    foreach (Payment pm in moneyPayments)
                    {
                        // The payment is snapshotted before its OperationId is set to the new id,
                        // so its prior state is held by the transaction.
                        transaction.SnapshotObject(pm);
                        pm.OperationId = id;
                    }

                    foreach (Payment rp in restPayments)
                    {
                        transaction.SnapshotObject(rp);
                        rp.OperationId = id;
                    }
                    isNew = false;
                }
				
                // UpdateFieldValues writes detail quantities under the configured
                // negative-availability rule, and the items cache is cleared right after so stale
                // item data is not reused.
                DataProviderExtensions.DataProviderExtender.UpdateFieldValues(this, Details.ToArray(), BusinessDomain.AppConfiguration.AllowNegativeAvailability, DataField.itemsQuantity);
                InvalidateItemsCache();

                CommitPayments(moneyPayments, restPayments, isNew, true);

                if (isNew)
                {
                    RemoveAllEmptyDetails();
                }
                
                // When the flag is still set and the total is zero, cash book rows filed under
                // this operation's id text and the profile's ReturnCBType are deleted inside the
                // same transaction.
                if (isNew && Total.IsZero())
                {
                    ShiftSettings currProfile = ShiftSettingsGlobalDB.CurrentProfile(false);
                    BusinessDomain.DataAccessProvider.DeleteCashBookByDocId(id.ToString(), (int)currProfile.ReturnCBType);
                }

                transaction.Complete();
            }
        }

        public override void CommitPayments()
        {
            CommitPayments(false);
        }

        protected override void UpdateCashBook(IEnumerable<Payment> payments)
        {
            if (PaymentDelegate == null)
                PaymentDelegate = IsCashPayment;

            // Only payments that pass IsCashPayment become entries; if none pass, an empty array
            // goes to the base method.
            var cbed = payments.Where(PaymentDelegate)
                .Select(pm => CreateCashBookEntry(pm)).ToArray();

            base.UpdateCashBook(cbed);
        }

        protected override string LogVoidOperation()
        {
            return Translator.GetString(StringTable.GetString52());
        }

        protected override string LogEditOperation()
        {
            return Translator.GetString(StringTable.GetString53());
        }

        public static LazyListModel<SaleWithPayments> GetAll()
        {
            return GetList(new DataQuery());
        }

        public static LazyListModel<SaleWithPayments> GetList(DataQuery dq)
        {
            AddPartnerLocationFilters(ref dq, true);
            return DataProviderExtensions.DataProviderExtender.CreateFilteredModel<SaleWithPayments>(dq);
        }

		public static SaleWithPayments GetById(long id)
		{
			SaleWithPayments item = BusinessDomain.DataAccessProvider.GetOperationWithPartnerById<SaleWithPayments>(OperationType.SalesPreInvoice, id);
			if (item != null)
			{
				item.LoadDetails();
				item.IsDirty = false;
			}

			return item;
		}

		public static SaleWithPayments GetPendingById(long locationId, long scheduleId)
		{
			SaleWithPayments item = BusinessDomain.DataAccessProvider.GetPendingOperation<SaleWithPayments>(OperationType.SalesPreInvoice, locationId, scheduleId);
			if (item != null)
			{
				item.LoadDetails();
				item.IsDirty = false;
			}

			return item;
		}

		public override void LoadDetails()
        {
            LoadDetails(false);
        }

		public static bool IsCashPayment(Payment payment)
		{
			// A payment counts when its Id is negative and either the profile sends every payment
			// type to the cash book or its base type is Cash. For example, a card payment with Id
			// -3 is excluded unless EnablePaymentTypeToCashbook is on.
			return payment.Id < 0 &&
				(ShiftSettingsGlobalDB.CurrentProfile(false).EnablePaymentTypeToCashbook || payment.Type.BaseType == BasePaymentType.Cash);
		}

		protected CashBookEntry CreateCashBookEntry(Payment payment)
		{
			long returnCBType = ShiftSettingsGlobalDB.CurrentProfile(false).ReturnCBType;
			// A non-positive ReturnCBType falls back to the cashbook type with id -1.
			CashbookType cashbookType = CashbookType.GetById(returnCBType > 0 ? returnCBType : -1);
			// Each entry is an expense; the date, timestamp, amount, user and partner are copied
			// from the payment, and the subtype is the chosen cashbook type's id.
			CashBookEntry entry = new CashBookEntry
			{
				Date = payment.Date,
				TimeStamp = payment.TimeStamp,
				Amount = payment.Quantity,
				UserId = payment.UserId,
				PartnerId = payment.PartnerId,
				PaymentDirection = TurnoverDirection.Expense,
				TurnoverType = cashbookType.BaseType,
				DescriptionTemplate = Translator.GetString(StringTable.GetString54()),
				TurnoverSubType = cashbookType.Id
			};
			// A positive CashBookLocationId on the payment takes precedence over its LocationId.
			entry.LocationId = payment.CashBookLocationId > 0 ? payment.CashBookLocationId : payment.LocationId;

			// The currency check looks up the entry's LocationId.
			Location location = Warehouse.Business.Entities.Location.Cache.GetById(entry.LocationId);
			// For a location whose currency differs from the default, the rate is stored and the
			// amount is converted: a Quantity of 100 at rate 4 gives an Amount of 25.
			if (location.CurrencyId != Currency.Default.Id)
			{
				double exchangeRate = Currency.Cache.GetById(location.CurrencyId).ExchangeRate;
				entry.CurrencyRate = exchangeRate;
				entry.Amount = payment.Quantity / exchangeRate;
			}

			return entry;
		}

		/// <summary>
		/// Instance wrappers that forward to the static GetById and GetPendingById.
		/// </summary>
		public Operation GetByOperationId(long id)
		{
			return GetById(id);
		}

		public Operation GetPendingOperation(long locationId, long scheduleId)
		{
			return GetPendingById(locationId, scheduleId);
		}

		public Warehouse.Data.OperationType Type
		{
			get { return OperationType; }
		}
    }
}
