using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Data;
using Warehouse.Data.Model;

namespace Warehouse.Business.Entities
{
	/// <summary>The cash book as a book: entries listed, found, paired as transfers and deleted, balances.</summary>
	public partial class CashBookEntry
	{
		/// <summary>The start of <see cref="SrcDocId"/> of the two entries of a transfer.</summary>
		public const string TransferPrefix = "TR-";

		private const string ListSql = "SELECT cashbook.ID AS ID, cashbook.Date AS Date, cashbook.UserRealTime AS TimeStamp, cashbook.OperType, cashbook.Acct, " +
			"cashbook.Description AS Description, cashbook.Amount, cashbook.UserID, cashbook.PartnerId, cashbook.ObjectID, cashbook.Direction, " +
			"cashbook.TurnoverType AS TurnoverType, cashbook.SubType, cashbook.CurrencyRate, cashbook.SrcDocID, cashbook.RefObjectID, " +
			"cashbook.TurnoverType AS PaymentTypeCode, IFNULL(objects.Name, '') AS LocationName, IFNULL(objectsgroups.Name, '') AS LocationGroupName, " +
			"IFNULL(users.Name, '') AS UserName FROM cashbook LEFT JOIN objects ON objects.ID = cashbook.ObjectID " +
			"LEFT JOIN objectsgroups ON objectsgroups.ID = objects.GroupID LEFT JOIN users ON users.ID = cashbook.UserID";

		private TurnoverType turnoverType;

		/// <summary>The entry's number in the cash book (its id); -1 before it is saved.</summary>
		public long Number { get => Id; set => Id = value; }

		[DbColumn ("SrcDocID")]
		public string SrcDocId { get; set; } = string.Empty;

		[DbColumn ("RefObjectID")]
		public long ReferenceLocationId { get; set; }

		public double Income => PaymentDirection == TurnoverDirection.Income ? Amount : 0;

		public double Expense => PaymentDirection == TurnoverDirection.Expense ? Amount : 0;

		/// <summary>Which way the money of an entry of the type goes.</summary>
		public static TurnoverDirection DirectionOf (TurnoverType type)
		{
			switch (type) {
			case TurnoverType.Return:
			case TurnoverType.GoodsIn:
			case TurnoverType.PaymentExpense:
			case TurnoverType.PaymentBalanceDecrease:
			case TurnoverType.EntryExpense:
			case TurnoverType.EntryBalanceDecrease:
			case TurnoverType.CashDeskPositiveOut:
			case TurnoverType.Loan:
			case TurnoverType.Debit:
			case TurnoverType.CreditNote:
				return TurnoverDirection.Expense;
			default:
				return TurnoverDirection.Income;
			}
		}

		/// <summary>The entries that pass the query (on Date, TimeStamp, LocationName, LocationGroupName, UserName, Description, PaymentTypeCode), by date.</summary>
		public static LazyListModel<CashBookEntry> GetAll (DataQuery query)
		{
			return BusinessDomain.DataAccessProvider.ExecuteDataQuery<CashBookEntry> (query ?? new DataQuery (), ListSql + " ORDER BY cashbook.Date, cashbook.ID");
		}

		public static CashBookEntry GetCashBookEntryById (long id)
		{
			return BusinessDomain.DataAccessProvider.ExecuteObject<CashBookEntry> (ListSql + " WHERE cashbook.ID = @id", new DbParam ("id", id));
		}

		/// <summary>The other entry of the transfer this entry is part of; null when there is none.</summary>
		public CashBookEntry GetCashBookEntryTansferPart2 ()
		{
			return BusinessDomain.DataAccessProvider.ExecuteObject<CashBookEntry> (ListSql + " WHERE cashbook.SrcDocID = @src AND cashbook.ID <> @id",
				new DbParam ("src", SrcDocId), new DbParam ("id", Id));
		}

		/// <summary>Saves this entry and the other one as the two entries of one transfer, both or neither.</summary>
		public void CommitTransferChanges (CashBookEntry other)
		{
			using DbTransaction transaction = new DbTransaction (BusinessDomain.DataAccessProvider);
			if (string.IsNullOrEmpty (SrcDocId) || !SrcDocId.StartsWith (TransferPrefix))
				SrcDocId = TransferPrefix + Guid.NewGuid ().ToString ("N");
			other.SrcDocId = SrcDocId;
			CommitChanges ();
			other.CommitChanges ();
			transaction.Complete ();
		}

		public static bool Delete (long id)
		{
			return BusinessDomain.DataAccessProvider.ExecuteNonQuery ("DELETE FROM cashbook WHERE ID = @id", new DbParam ("id", id)) > 0;
		}

		/// <summary>Deletes both entries of the transfer.</summary>
		public static bool DeleteTransfer (string srcDocId)
		{
			return !string.IsNullOrEmpty (srcDocId) &&
				BusinessDomain.DataAccessProvider.ExecuteNonQuery ("DELETE FROM cashbook WHERE SrcDocID = @src", new DbParam ("src", srcDocId)) > 0;
		}

		/// <summary>
		/// Sets the rate that turns this entry's amount into the default currency, from the amounts that
		/// left the from location and reached the to location.
		/// </summary>
		public void SetCalculateCurrencyRate (Location from, Location to, double fromAmount, double toAmount)
		{
			bool onToSide = LocationId == to.Id && to.CurrencyId != Currency.Default?.Id;
			double rate = onToSide ? fromAmount / toAmount : toAmount / fromAmount;
			CurrencyRate = double.IsFinite (rate) && rate > 0 ? rate : 1;
		}

		/// <summary>The built-in turnover types and the user's cash-book types, by id.</summary>
		public static KeyValuePair<int, string> [] GetAllTurnoverTypes ()
		{
			var types = new [] { TurnoverType.Sale, TurnoverType.Return, TurnoverType.PaymentIncome, TurnoverType.PaymentExpense,
				TurnoverType.PaymentBalanceDecrease, TurnoverType.EntryIncome, TurnoverType.EntryExpense, TurnoverType.EntryBalanceDecrease }
				.Select (t => new KeyValuePair<int, string> ((int) t, Translator.GetString (t.ToString ()))).ToList ();
			types.AddRange (BusinessDomain.DataAccessProvider.ExecuteList<CashbookType> ("SELECT * FROM cashbooktypes WHERE Deleted = 0").Select (t => new KeyValuePair<int, string> ((int) t.Id, t.Name)));
			return types.ToArray ();
		}

		public static KeyValuePair<int, string> [] GetAllTurnoverTypeFilters ()
		{
			return GetAllTurnoverTypes ();
		}
	}
}
