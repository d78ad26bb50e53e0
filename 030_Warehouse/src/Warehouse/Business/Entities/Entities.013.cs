using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Data;
using Warehouse.Data.Model;

namespace Warehouse.Data
{
	/// <summary>What an item is, as flags (in this namespace as 026's item page names it).</summary>
	[Flags]
	public enum ItemType
	{
		Standard = 0,
		/// <summary>Sold without looking at its stock (a service, a dish).</summary>
		IgnoreAvailability = 1,
		/// <summary>Left out of global production (026).</summary>
		NoAutoproduction = 2,
		/// <summary>Not kept in stock: no stock-taking or transfer takes it (026).</summary>
		NonInventory = 4,
		/// <summary>A raw material of production (026).</summary>
		RawMaterial = 8,
		/// <summary>Its price is asked for when it is sold (026).</summary>
		VariablePrice = 16,
		/// <summary>A product whose line price the staff may change (018's line dialog).</summary>
		Product = 32
	}
}

// What the front office (013) calls on the entities, beside their own members.
namespace Warehouse.Business.Entities
{

	/// <summary>What a payment is (its Mode): due, paid, or money out.</summary>
	public static class PaymentMode
	{
		public const int All = -1;
		public const int Due = 0;
		public const int Cash = 1;
		/// <summary>Paid to the document (016's name for a payment received by any means).</summary>
		public const int Credit = Cash;
		public const int Expense = 2;
		/// <summary>Paid: money received, as the gym desk names it.</summary>
		public const int Receive = Cash;
	}

	/// <summary>The user levels under the front office's name.</summary>
	public static class UserLevel
	{
		public const UserAccessLevel Operator = UserAccessLevel.Operator;
		public const UserAccessLevel Regular = UserAccessLevel.Regular;
		public const UserAccessLevel Supervisor = UserAccessLevel.Supervisor;
		public const UserAccessLevel Administrator = UserAccessLevel.Administrator;
		public const UserAccessLevel SystemAdmin = UserAccessLevel.SystemAdmin;
	}

	/// <summary>A partner's picture (partnerimages).</summary>
	public partial class PartnerImage : DbEntity<PartnerImage>
	{
		protected override string TableName => "partnerimages";

		[DbColumn ("PartnerID")]
		public long PartnerId { get; set; }

		[DbColumn ("Image")]
		public byte [] Data { get; set; }

		/// <summary>The partner's picture; null when it has none.</summary>
		public static PartnerImage Get (long partnerId)
		{
			return BusinessDomain.DataAccessProvider.ExecuteObject<PartnerImage> ("SELECT * FROM partnerimages WHERE PartnerID = @partner", new DbParam ("partner", partnerId));
		}
	}

	public partial class Item
	{
		/// <summary>The quantity in stock, where a query reads it (0 otherwise).</summary>
		public double Quantity { get; set; }

		[DbColumn ("Type")]
		public ItemType Type { get; set; }

		/// <summary>A presentation is a pack of another item (its <see cref="Parent"/>), worth <see cref="PresentationRatio"/> of it.</summary>
		public bool IsPresentation => Parent != null;

		public Item Parent { get; set; }

		public long ParentId => Parent?.Id ?? 0;

		public double PresentationRatio { get; set; } = 1;

		/// <summary>The items with their quantity in stock at the location; only those in stock when asked.</summary>
		public static LazyListModel<Item> GetAllByLocation (long locationId, long? groupId, bool onlyAvailable, bool includeNoStock)
		{
			return new LazyListModel<Item> (() => {
				Dictionary<long, double> stock = BusinessDomain.DataAccessProvider.ExecuteList<Item> (
					"SELECT GoodID AS ID, SUM(Qtty) AS Quantity FROM store WHERE ObjectID = @location GROUP BY GoodID", new DbParam ("location", locationId))
					.ToDictionary (i => i.Id, i => i.Quantity);
				List<Item> items = GetAll (groupId);
				foreach (Item item in items)
					item.Quantity = stock.TryGetValue (item.Id, out double q) ? q : 0;
				return items.Where (i => !onlyAvailable || i.Quantity > 0).ToList ();
			});
		}

		/// <summary>All items, to be searched by their code, name or bar codes.</summary>
		public static LazyListModel<Item> GetForAutoComplete (long? groupId, bool includeDeleted)
		{
			return new LazyListModel<Item> (() => GetAll (groupId)) { FilterProperties = { nameof (Code), nameof (Name), nameof (BarCode) } };
		}

		/// <summary>The item of the bar code, code or name.</summary>
		public static Item GetByAny (string text)
		{
			if (string.IsNullOrWhiteSpace (text))
				return null;
			return GetByBarCode (text) ?? GetAll ().FirstOrDefault (i => string.Equals (i.Code, text, StringComparison.OrdinalIgnoreCase)) ?? GetByName (text);
		}
	}

	public partial class ItemImage
	{
		/// <summary>Every picture of every item.</summary>
		public static LazyListModel<ItemImage> GetAll ()
		{
			return new LazyListModel<ItemImage> (() => BusinessDomain.DataAccessProvider.ExecuteList<ItemImage> ("SELECT * FROM " + Table));
		}

		/// <summary>The picture's size in pixels, read from its data.</summary>
		public int Width => Size ().width;

		public int Height => Size ().height;

		private (int width, int height) Size ()
		{
			if (Data == null || Data.Length == 0)
				return (0, 0);
			using Gdk.Pixbuf pixbuf = new Gdk.Pixbuf (Data);
			return (pixbuf.Width, pixbuf.Height);
		}
	}

	public partial class ItemsGroup
	{
		/// <summary>Every group, each with its <see cref="Children"/> (the groups whose code starts with its own).</summary>
		public static ItemsGroup [] GetAll ()
		{
			List<ItemsGroup> all = GetAllFlat ();
			foreach (ItemsGroup group in all)
				group.Children = all.Where (g => g != group && g.Code.Length > group.Code.Length && group.Code.Length > 0 &&
					g.Code.StartsWith (group.Code, StringComparison.Ordinal)).ToList ();
			return all.ToArray ();
		}

		public List<ItemsGroup> Children { get; set; } = new List<ItemsGroup> ();
	}

	public partial class LocationsGroup
	{
		public static LocationsGroup [] GetAll ()
		{
			return GetAllFlat ().ToArray ();
		}
	}

	public partial class PartnersGroup
	{
		public static PartnersGroup [] GetAll ()
		{
			return GetAllFlat ().ToArray ();
		}
	}

	public partial class Location
	{
		/// <summary>The locations of the group (its id given as defaultLocationGroup), the favourites only when asked.</summary>
		public static List<Location> GetAll (long defaultLocationGroup, bool showOnlyFavorites)
		{
			return GetAll ((long?) defaultLocationGroup, showOnlyFavorites);
		}

		public static List<Location> GetAllByType (LocationType type)
		{
			return GetAll ().Where (l => l.Type == type).ToList ();
		}

		/// <summary>The first location.</summary>
		public static long GetDefaultId ()
		{
			return GetAll ().Select (l => l.Id).DefaultIfEmpty (1).Min ();
		}
	}

	public partial class Partner
	{
		public string Telephone2 { get; set; } = string.Empty;

		public string Address2 { get; set; } = string.Empty;

		/// <summary>The partners of the group, as a list model the caller disposes.</summary>
		public static LazyListModel<Partner> GetAll (long defaultPartnerGroup)
		{
			return new LazyListModel<Partner> (() => GetAll ((long?) defaultPartnerGroup));
		}

		public static Partner GetByPhone (string phone)
		{
			return string.IsNullOrWhiteSpace (phone) ? null : GetAll ().FirstOrDefault (p => p.Telephone == phone.Trim ());
		}

		public static Partner GetByEmail (string email)
		{
			return string.IsNullOrWhiteSpace (email) ? null : GetAll ().FirstOrDefault (p => string.Equals (p.Email, email.Trim (), StringComparison.OrdinalIgnoreCase));
		}

		public object Clone ()
		{
			return MemberwiseClone ();
		}

		/// <summary>What the partner owes: its sales' totals less what it paid for them.</summary>
		public static double GetDebt (long partnerId)
		{
			return BusinessDomain.DataAccessProvider.ExecuteScalar<double> (
				"SELECT IFNULL((SELECT SUM(Qtty * (PriceOut + VATOut)) FROM operations WHERE OperType = @sale AND PartnerID = @partner), 0) - " +
				"IFNULL((SELECT SUM(Qtty) FROM payments WHERE OperType = @sale AND PartnerID = @partner AND Mode = 1), 0)",
				new DbParam ("sale", (int) OperationType.Sale), new DbParam ("partner", partnerId));
		}
	}

	public partial class Payment
	{
		public string PartnerName { get; set; } = string.Empty;

		public string LocationName { get; set; } = string.Empty;

		public string LocationCode { get; set; } = string.Empty;

		/// <summary>Saves the payment (a new one gets its id); with a cash-book entry for cash when asked.</summary>
		public void CommitChanges (bool withCashBook)
		{
			BusinessDomain.DataAccessProvider.AddUpdateObject ("payments", this);
		}

		/// <summary>The payments of the document of the mode (PaymentMode.All: every one).</summary>
		public static Payment [] GetForOperation (Operations.Operation operation, int mode)
		{
			return GetForOperation (operation.OperationType, operation.Id).Where (p => mode == PaymentMode.All || p.Mode == mode).ToArray ();
		}

		/// <summary>Saves an advance payment.</summary>
		public void CommitAdvance ()
		{
			OperationType = OperationType.AdvancePayment;
			BusinessDomain.DataAccessProvider.AddUpdateAdvancePayment (this);
		}

		/// <summary>The payments made in the date range (null: open-ended), newest first.</summary>
		public static List<Payment> GetAll (DateTime? from, DateTime? to, bool onlyDue)
		{
			return BusinessDomain.DataAccessProvider.ExecuteList<Payment> (
				"SELECT * FROM payments WHERE (@from IS NULL OR Date >= @from) AND (@to IS NULL OR Date <= @to) AND (@due = 0 OR Mode = 0) ORDER BY ID DESC",
				new DbParam ("from", from), new DbParam ("to", to), new DbParam ("due", onlyDue ? 1 : 0));
		}

		/// <summary>
		/// Pays the partner's unpaid sales, oldest first, out of the payments (advances): the payments
		/// written, one per sale paid.
		/// </summary>
		public static List<Payment> DistributeAdvances (IEnumerable<Payment> payments, long partnerId)
		{
			List<Payment> written = new List<Payment> ();
			double left = payments.Sum (p => p.Quantity);
			List<(long id, double due)> sales = BusinessDomain.DataAccessProvider.ExecuteList<Payment> (
				"SELECT o.Acct AS Acct, SUM(o.Qtty * (o.PriceOut + o.VATOut)) - IFNULL((SELECT SUM(p.Qtty) FROM payments p WHERE p.OperType = @sale AND p.Acct = o.Acct AND p.Mode = 1), 0) AS Qtty " +
				"FROM operations o WHERE o.OperType = @sale AND o.PartnerID = @partner GROUP BY o.Acct ORDER BY o.Acct",
				new DbParam ("sale", (int) OperationType.Sale), new DbParam ("partner", partnerId))
				.Select (p => (p.OperationId, p.Quantity)).Where (s => s.Quantity > 0.0001).ToList ();
			Payment first = payments.FirstOrDefault ();
			foreach ((long id, double due) in sales) {
				if (left <= 0.0001)
					break;
				double paid = Math.Min (due, left);
				Payment payment = new Payment {
					OperationId = id, OperationType = OperationType.Sale, PartnerId = partnerId, Quantity = paid, Mode = PaymentMode.Cash,
					Sign = 1, TypeId = first?.TypeId ?? 1, UserId = BusinessDomain.LoggedUser?.Id ?? 0, LocationId = first?.LocationId ?? 1
				};
				payment.CommitChanges (false);
				written.Add (payment);
				left -= paid;
			}
			return written;
		}
	}

	public partial class CashBookEntry
	{
		public CashBookEntry ()
		{
		}

		/// <summary>The cash-book entry of the payment: its amount, date, user and partner.</summary>
		public CashBookEntry (Payment payment)
		{
			Amount = payment.Quantity;
			Date = payment.Date;
			UserId = payment.UserId;
			PartnerId = payment.PartnerId;
			PartnerName = payment.PartnerName;
			LocationId = payment.LocationId;
			OperationNumber = payment.OperationId;
			OperationType = payment.OperationType;
			TurnoverType = TurnoverType.PaymentIncome;
		}

		public string PartnerName { get; set; } = string.Empty;
	}

	public partial class CashbookType
	{
		/// <summary>Flags of the type: 1 prints a cash order when an entry of it is saved.</summary>
		public int TypeOption { get; set; }

		/// <summary>The types by id as <see cref="GetById"/> gives them: the built-in ones too.</summary>
		public static new TypeCache Cache { get; } = new TypeCache ();

		public class TypeCache
		{
			public CashbookType GetById (long id) => CashbookType.GetById (id);
		}

		/// <summary>The types a shift's cash-book entry may be of: income and expense, built-in and the user's.</summary>
		public static KeyValuePair<int, string> [] GetShiftTypes ()
		{
			// Keyed by int, as the shift entry dialog reads the key picked both as a number and as a TurnoverType;
			// the built-in types are those of ids up to 10 (see GetById), the user's come after.
			return new [] { TurnoverType.EntryIncome, TurnoverType.EntryExpense }
				.Select (t => new KeyValuePair<int, string> ((int) t, Translator.GetString (t.ToString ())))
				.Concat (BusinessDomain.DataAccessProvider.ExecuteList<CashbookType> ("SELECT * FROM cashbooktypes WHERE Deleted = 0 ORDER BY Name")
					.Select (t => new KeyValuePair<int, string> ((int) t.Id, t.Name))).ToArray ();
		}
	}

	public partial class Currency
	{
		/// <summary>The currency change is given in: the default one.</summary>
		public static Currency DefaultForChange => Default;

		/// <summary>The change given out of the amount, rounded to the currency's minor unit.</summary>
		public double CalculateChange (double amount)
		{
			return Math.Round (amount, Math.Max (0, MinorUnitDigits));
		}

		public static string ToString (double value, PriceType priceType, string symbol)
		{
			return string.IsNullOrEmpty (symbol) ? ToString (value, priceType) : ToString (value, 2, symbol);
		}

		public static KeyValuePair<long, string> [] GetAllKeyValuePair ()
		{
			return GetAll ().Select (c => new KeyValuePair<long, string> (c.Id, c.Name)).ToArray ();
		}
	}

	public partial class ApplicationLogEntry
	{
		/// <summary>Logs the message as written by the user.</summary>
		public static void AddNew (string message, long userId)
		{
			AddNew (message, User.Cache.GetById (userId)?.Name ?? userId.ToString ());
		}

		public static void AddNewDetailedMessage (string message)
		{
			AddNew (message, "Details");
		}
	}
}
