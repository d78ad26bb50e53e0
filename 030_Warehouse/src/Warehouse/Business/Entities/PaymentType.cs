using System.Collections.Generic;
using Warehouse.Data;

namespace Warehouse.Data
{
	/// <summary>How a payment type moves money (the device drivers read it too, in this namespace).</summary>
	public enum BasePaymentType
	{
		/// <summary>No payment type (a document not paid).</summary>
		None = 0,
		_notPayed = None,
		Cash = 1,
		BankTransfer = 2,
		Bank = BankTransfer,
		Debit = BankTransfer,
		Card = 3,
		Coupon = 4,
		Voucher = Coupon,
		Ticket = Coupon,
		/// <summary>Several payment types at once.</summary>
		Mixed = 5,
		// The other ways to pay the fiscal printers name
		Advance = 6,
		AdvancedPayment = Advance,
		Currency,
		CreditCard,
		ElectronicPayment,
		ElectronicBankTransfer,
		Check,
		Bon,
		Reimbursement,
		Text,
		CashCurrency,
		CardCurrency,
		BonusCard,
		/// <summary>A tip left for the staff (the touch sales page's tips entry).</summary>
		Tips,
		/// <summary>Charged to a hotel room's account (the restaurant's charge to room).</summary>
		AccountRoom
	}
}

namespace Warehouse.Business.Entities
{
	/// <summary>A way to pay, e.g. cash or a card terminal.</summary>
	public partial class PaymentType : DbEntity<PaymentType>
	{
		protected override string TableName => "paymenttypes";

		[DbColumn ("Name")]
		public string Name { get; set; } = string.Empty;

		[DbColumn ("PaymentMethod")]
		public BasePaymentType BaseType { get; set; } = BasePaymentType.Cash;

		/// <summary>The cash drawer opens on a payment of this type.</summary>
		[DbColumn ("OpenDrawer")]
		public bool OpenDrawer { get; set; }

		public static List<PaymentType> GetAll ()
		{
			return Load ("1 = 1");
		}
	}
}
