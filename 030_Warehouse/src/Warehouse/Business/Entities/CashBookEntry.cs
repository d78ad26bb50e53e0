using System;
using Warehouse.Data;

namespace Warehouse.Business.Entities
{
	/// <summary>What a cash-book entry is for.</summary>
	public enum TurnoverType
	{
		None = 0,
		Sale = 1,
		Return = 2,
		GoodsIn = 3,
		Payment = 4,
		PaymentIncome = 5,
		PaymentExpense = 6,
		PaymentBalanceDecrease = 7,
		EntryIncome = 8,
		EntryExpense = 9,
		EntryBalanceDecrease = 10,
		IncomeOther = 11,
		Collection = 12,
		Deposit = 13,
		Loan = 14,
		Debit = 15,
		CreditCard = 16,
		CreditNote = 17,
		Cash = 18,
		CashDeskPositiveOut = 19,
		Transferring = 20
	}

	/// <summary>Which way the money of a cash-book entry goes.</summary>
	public enum TurnoverDirection
	{
		Income = 1,
		Increase = Income,
		Expense = -1,
		Output = Expense,
		Decrease = Expense
	}

	/// <summary>A kind of cash-book entry the user keeps (cashbooktypes); id -1 is the built-in return.</summary>
	public partial class CashbookType : DbEntity<CashbookType>
	{
		protected override string TableName => "cashbooktypes";

		[DbColumn ("Name")]
		public string Name { get; set; } = string.Empty;

		[DbColumn ("BaseType")]
		public TurnoverType BaseType { get; set; }

		/// <summary>The type of the id; zero or less the built-in return type.</summary>
		public static new CashbookType GetById (long id)
		{
			if (id > 0 && id <= 10)
				return new CashbookType { Id = id, Name = Translator.GetString (((TurnoverType) id).ToString ()), BaseType = (TurnoverType) id };
			return id > 0 ? DbEntity<CashbookType>.GetById (id) :
				new CashbookType { Id = -1, Name = Translator.GetString ("Return"), BaseType = TurnoverType.Return };
		}
	}

	/// <summary>A line of the cash book (cashbook): money in or out at a location, for a document or not.</summary>
	public partial class CashBookEntry
	{
		[DbColumn ("ID")]
		public long Id { get; set; } = -1;

		[DbColumn ("Date")]
		public DateTime Date { get; set; } = BusinessDomain.Today;

		[DbColumn ("UserRealTime")]
		public DateTime TimeStamp { get; set; } = BusinessDomain.Now;

		[DbColumn ("OperType")]
		public OperationType OperationType { get; set; }

		/// <summary>The number of the document the entry was written for.</summary>
		[DbColumn ("Acct")]
		public long OperationNumber { get; set; }

		[DbColumn ("Description")]
		public string Description { get; set; } = string.Empty;

		/// <summary>The description with {0} for the document's number.</summary>
		public string DescriptionTemplate { get; set; }

		[DbColumn ("Amount")]
		public double Amount { get; set; }

		[DbColumn ("UserID")]
		public long UserId { get; set; }

		[DbColumn ("PartnerId")]
		public long PartnerId { get; set; }

		[DbColumn ("ObjectID")]
		public long LocationId { get; set; }

		[DbColumn ("Direction")]
		public TurnoverDirection PaymentDirection { get; set; } = TurnoverDirection.Income;

		[DbColumn ("TurnoverType")]
		public TurnoverType TurnoverType { get => turnoverType; set { turnoverType = value; PaymentDirection = DirectionOf (value); } }

		/// <summary>The id of the entry's <see cref="CashbookType"/>.</summary>
		[DbColumn ("SubType")]
		public long TurnoverSubType { get; set; }

		[DbColumn ("CurrencyRate")]
		public double CurrencyRate { get; set; } = 1;

		public void CommitChanges ()
		{
			BusinessDomain.DataAccessProvider.AddUpdateObject ("cashbook", this);
		}

		/// <summary>The entries written for the document.</summary>
		public static CashBookEntry [] GetForOperation (OperationType type, long id)
		{
			return BusinessDomain.DataAccessProvider.ExecuteArray<CashBookEntry> ("SELECT * FROM cashbook WHERE OperType = @type AND Acct = @id ORDER BY ID",
				new DbParam ("type", type), new DbParam ("id", id));
		}
	}
}
