using System;
using Warehouse.Business.Operations;
using Warehouse.Data;

namespace Warehouse.Business.Entities
{
	/// <summary>A payment of a document (a row of payments); one not saved yet has a negative id.</summary>
	public partial class Payment
	{
		[DbColumn ("ID")]
		public long Id { get; set; } = -1;

		/// <summary>The number of the document paid.</summary>
		[DbColumn ("Acct")]
		public long OperationId { get; set; }

		[DbColumn ("OperType")]
		public OperationType OperationType { get; set; }

		[DbColumn ("PartnerID")]
		public long PartnerId { get; set; }

		/// <summary>The amount.</summary>
		[DbColumn ("Qtty")]
		public double Quantity { get; set; }

		[DbColumn ("Mode")]
		public int Mode { get; set; }

		[DbColumn ("Sign")]
		public int Sign { get; set; }

		[DbColumn ("Date")]
		public DateTime Date { get; set; } = BusinessDomain.Today;

		[DbColumn ("UserID")]
		public long UserId { get; set; }

		[DbColumn ("ObjectID")]
		public long LocationId { get; set; }

		/// <summary>The location whose cash book the payment goes to, when not its own.</summary>
		[DbColumn ("CashBookObjectID")]
		public long CashBookLocationId { get; set; }

		[DbColumn ("Type")]
		public long TypeId { get; set; } = 1;

		[DbColumn ("TransactionNumber")]
		public string TransactionNumber { get; set; } = string.Empty;

		[DbColumn ("UserRealTime")]
		public DateTime TimeStamp { get; set; } = BusinessDomain.Now;

		[DbColumn ("CurrencyID")]
		public long CurrencyId { get; set; } = 1;

		public PaymentType Type
		{
			get => PaymentType.Cache.GetById (TypeId);
			set => TypeId = value?.Id ?? 0;
		}

		/// <summary>The document the payment belongs to, while it is being saved.</summary>
		public Operation ParentOperation { get; set; }

		/// <summary>The payments of the document.</summary>
		public static Payment [] GetForOperation (OperationType type, long id)
		{
			return BusinessDomain.DataAccessProvider.ExecuteArray<Payment> ("SELECT * FROM payments WHERE OperType = @type AND Acct = @id ORDER BY ID",
				new DbParam ("type", type), new DbParam ("id", id));
		}
	}
}
