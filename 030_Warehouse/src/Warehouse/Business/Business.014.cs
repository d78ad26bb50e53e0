using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Data;

// What the gym desk (014) calls on the core's entities, sales and payments.

namespace Warehouse.Business.Entities
{
	public partial class ConfigEntry
	{
		/// <summary>The key's value for the user (-1: for all) as a flag; the default when it is not kept.</summary>
		public static bool GetBoolValue (string key, long userId, bool defaultValue)
		{
			ConfigEntry entry = GetByName (key, userId);
			return entry != null && bool.TryParse (entry.Value, out bool value) ? value : defaultValue;
		}

		/// <summary>Keeps the value under the key for the user (-1: for all), replacing the one kept.</summary>
		public static void SaveValue (string key, object value, long userId)
		{
			ConfigEntry entry = GetByName (key, userId) ?? new ConfigEntry { Key = key, UserId = userId };
			entry.Value = Convert.ToString (value, System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
			entry.CommitChanges ();
		}
	}

	public partial class UserRestriction
	{
		/// <summary>The stored settings of the node of that name, of users and levels.</summary>
		public static List<UserRestriction> GetByName (string name)
		{
			return BusinessDomain.DataAccessProvider.ExecuteList<UserRestriction> ("SELECT UserID, Name, State FROM restrictions WHERE Name = @name ORDER BY ID",
				new DbParam ("name", name));
		}
	}

	public partial class PaymentType
	{
		/// <summary>A type that pays nothing now (a document left on credit).</summary>
		public bool IsCredit => BaseType == BasePaymentType.None;

		/// <summary>The type the program made first (cash), offered first.</summary>
		public bool IsDefault => Id == 1;
	}

	public partial class Payment
	{
		/// <summary>When a due payment falls due (the date of its sale).</summary>
		public DateTime EndDate { get; set; }

		public object Clone ()
		{
			return MemberwiseClone ();
		}

		/// <summary>The partner's advance payments, oldest first.</summary>
		public static List<Payment> GetAdvances (long partnerId)
		{
			return BusinessDomain.DataAccessProvider.ExecuteList<Payment> ("SELECT * FROM payments WHERE OperType = @advance AND PartnerID = @partner ORDER BY Date, ID",
				new DbParam ("advance", (int) OperationType.AdvancePayment), new DbParam ("partner", partnerId));
		}
	}

	public partial class Partner
	{
		/// <summary>
		/// What the partner's sales leave unpaid, one due payment per sale (its number, the amount left, due
		/// from the sale's date), oldest first.
		/// </summary>
		public static List<Payment> GetDuePayments (long partnerId)
		{
			List<Payment> dues = BusinessDomain.DataAccessProvider.ExecuteList<Payment> (
				"SELECT o.Acct AS Acct, o.PartnerID AS PartnerID, MIN(o.ObjectID) AS ObjectID, MIN(o.Date) AS Date, " +
				"SUM(o.Qtty * (o.PriceOut + o.VATOut)) - IFNULL((SELECT SUM(p.Qtty) FROM payments p WHERE p.OperType = @sale AND p.Acct = o.Acct AND p.Mode = 1), 0) AS Qtty " +
				"FROM operations o WHERE o.OperType = @sale AND o.PartnerID = @partner GROUP BY o.Acct ORDER BY o.Acct",
				new DbParam ("sale", (int) OperationType.Sale), new DbParam ("partner", partnerId));
			foreach (Payment due in dues) {
				due.OperationType = OperationType.Sale;
				due.Mode = PaymentMode.Due;
				due.Sign = 1;
				due.EndDate = due.Date;
			}
			return dues.Where (d => d.Quantity > 0.0001).ToList ();
		}
	}
}

namespace Warehouse.Business.Hr
{
	public partial class Employee
	{
		/// <summary>The placeholder employee (no id); the program keeps no default one.</summary>
		public static bool IsDefault (long id)
		{
			return id <= 0;
		}
	}
}

namespace Warehouse.Business.Biometrics
{
	public partial class BiometricMovement
	{
		/// <summary>What the reading says beside the person (the reader's name).</summary>
		public string Note => Device?.Name ?? string.Empty;
	}
}

namespace Warehouse.Business.Reporting
{
	public partial class Order
	{
		public Data.Model.SortDirection Direction { get; set; }
	}
}

namespace Warehouse.Business.Operations
{
	public abstract partial class Sale<TDetail>
	{
		/// <summary>Who is logged in while the sale is made, when not its user.</summary>
		public long LoggedUserId { get; set; }

		public string LoggedUserName { get; set; } = string.Empty;

		/// <summary>The payments an outside terminal took for the sale.</summary>
		public List<Payment> ExternalPayments { get; } = new List<Payment> ();
	}

	public partial class SaleDetail
	{
		private Item item;

		/// <summary>The item of the line, as set (else read by its id).</summary>
		public Item Item
		{
			get => item ??= Item.GetById (ItemId);
			set => item = value;
		}

		public VATGroup VatGroup { get; set; } = VATGroup.GetDefault ();

		/// <summary>The line's VAT from its price and VAT group.</summary>
		public void VATEvaluate ()
		{
			VAT = Math.Round (PriceOut * (VatGroup?.Rate ?? 0) / 100, 2, MidpointRounding.AwayFromZero);
		}

		/// <summary>The price set becomes the line's original price (no discount).</summary>
		public void PriceEvaluate ()
		{
			OriginalPriceOutEvaluate (PriceOut);
		}
	}
}

namespace Warehouse.Business.Entities
{
	public partial class UserRestriction
	{
		/// <summary>Saves the setting, replacing the one the user (or level) had for the node.</summary>
		public void CommitChanges ()
		{
			DataProvider provider = BusinessDomain.DataAccessProvider;
			using DbTransaction transaction = new DbTransaction (provider);
			provider.ExecuteNonQuery ("DELETE FROM restrictions WHERE UserID = @user AND Name = @name", new DbParam ("user", UserId), new DbParam ("name", Name));
			provider.ExecuteNonQuery ("INSERT INTO restrictions (UserID, Name, State) VALUES (@user, @name, @state)",
				new DbParam ("user", UserId), new DbParam ("name", Name), new DbParam ("state", State));
			transaction.Complete ();
		}
	}
}
