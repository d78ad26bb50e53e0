using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Data;

namespace Warehouse.Business
{
	/// <summary>What the front office (013) calls on the business domain.</summary>
	public static partial class BusinessDomain
	{
		/// <summary>The items sold with one key, by the key's name (as KeyShortcuts writes it).</summary>
		public static Dictionary<string, string> QuickItems { get; } = new Dictionary<string, string> ();

		/// <summary>A payment was saved.</summary>
		public static event EventHandler<PaymentCommittedArgs> PaymentCommitted;

		public static void OnPaymentCommited (Payment payment)
		{
			PaymentCommitted?.Invoke (null, new PaymentCommittedArgs (payment));
		}

		/// <summary>Whether the payment may be edited: not one of a closed shift's sales; the message says why not.</summary>
		public static bool CanEditPayment (Payment payment, out string message)
		{
			message = null;
			if (payment == null) {
				message = Translator.GetString ("No payment is selected.");
				return false;
			}
			long shiftId = DataAccessProvider.ExecuteScalar<long> ("SELECT IFNULL(MAX(ShiftID), 0) FROM payments WHERE ID = @id", new DbParam ("id", payment.Id));
			Shift shift = shiftId > 0 ? DataAccessProvider.ExecuteObject<Shift> ("SELECT * FROM shift WHERE ID = @id", new DbParam ("id", shiftId)) : null;
			if (shift != null && shift.IsClosed) {
				message = Translator.GetString ("The payment belongs to a closed shift and cannot be edited.");
				return false;
			}
			return true;
		}
	}

	public class PaymentCommittedArgs : EventArgs
	{
		public PaymentCommittedArgs (Payment payment)
		{
			Payment = payment;
		}

		public Payment Payment { get; }
	}
}
