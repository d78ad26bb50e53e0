using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Warehouse.Business.Operations;
using Warehouse.Data;
using Warehouse.Data.Model;

namespace Warehouse.Business.Entities
{
	/// <summary>
	/// A price rule (table pricerules): when all its conditions hold for a document (its partner, location,
	/// user, date, payments) or for a line of it (its item), its actions apply: a discount on the lines, a
	/// free item added, a service charge line, a message once the document is saved. The conditions and
	/// actions are kept as JSON arrays of { "Type": name, "Values": [...] }.
	/// </summary>
	public class PriceRule : DbEntity<PriceRule>
	{
		/// <summary>What a rule's condition looks at; its values say which one.</summary>
		public enum ConditionType
		{
			/// <summary>The document's partner (its id).</summary>
			Partner,
			/// <summary>The document's partner is in the group (its code).</summary>
			PartnerInGroup,
			/// <summary>The document's location (its id).</summary>
			Location,
			/// <summary>The document's location is in the group (its code).</summary>
			LocationInGroup,
			/// <summary>The document's user (its id).</summary>
			User,
			/// <summary>The document's user is in the group (its code).</summary>
			UserInGroup,
			/// <summary>The line's item (its id); on the whole document, a line of it.</summary>
			Item,
			/// <summary>The line's item is in the group (its code); on the whole document, a line of it.</summary>
			ItemInGroup,
			/// <summary>The document's date is in the range (from, to; either may be missing).</summary>
			DateInterval,
			/// <summary>The document is paid (partly) in the payment type (its id).</summary>
			PaymentTypeUsed
		}

		/// <summary>What a rule does; its values say how much.</summary>
		public enum ActionType
		{
			/// <summary>A discount in percent on each line the rule holds for.</summary>
			Discount,
			/// <summary>An item (its id) added free, in the quantity given.</summary>
			AddItem,
			/// <summary>A line of the service item (its id) for the percent given of the document's total.</summary>
			ServiceCharge,
			/// <summary>A message for the user once the document is saved.</summary>
			Message
		}

		/// <summary>What the rules did to a line.</summary>
		[Flags]
		public enum AppliedActions
		{
			None = 0,
			/// <summary>The line's price was lowered by a rule's discount.</summary>
			Promotion = 1,
			/// <summary>The line was discounted for what was bought on the document.</summary>
			PurchaseDiscount = 2,
			/// <summary>The line is an item a rule added free.</summary>
			BonusItem = 4,
			/// <summary>The free item was given for the document's partner.</summary>
			SpecialGift = 8
		}

		/// <summary>Picks the rules to apply from those that would; null cancels.</summary>
		public delegate List<PriceRule> ConfirmationToApply<T> (IEnumerable<PriceRule> rules, Operation<T> operation) where T : OperationDetail;

		private List<PriceRuleCondition> conditions;
		private List<PriceRuleAction> actions;
		private string conditionsData = "[]";
		private string actionsData = "[]";

		protected override string TableName => "pricerules";

		[DbColumn ("Name")]
		public string Name { get; set; } = string.Empty;

		[DbColumn ("Enabled")]
		public bool Enabled { get; set; } = true;

		/// <summary>Rules of a higher priority apply first.</summary>
		[DbColumn ("Priority")]
		public int Priority { get; set; }

		[DbColumn ("Conditions")]
		public string ConditionsData
		{
			get => conditionsData;
			set { conditionsData = value ?? "[]"; conditions = null; }
		}

		[DbColumn ("Actions")]
		public string ActionsData
		{
			get => actionsData;
			set { actionsData = value ?? "[]"; actions = null; }
		}

		public List<PriceRuleCondition> Conditions => conditions ??= Parse (conditionsData, (t, v) => new PriceRuleCondition (t, v));

		public List<PriceRuleAction> Actions => actions ??= Parse (actionsData, (t, v) => new PriceRuleAction (t, v));

		private static List<T> Parse<T> (string data, Func<string, JArray, T> create)
		{
			List<T> result = new List<T> ();
			JArray array;
			try {
				array = JArray.Parse (data);
			} catch (Exception) {
				return result;
			}
			foreach (JObject entry in array.OfType<JObject> ())
				result.Add (create ((string) entry ["Type"] ?? string.Empty, entry ["Values"] as JArray ?? new JArray ()));
			return result;
		}

		/// <summary>The rules, the highest priority first.</summary>
		public static IManageableListModel<PriceRule> GetAll ()
		{
			return new BindingListModel<PriceRule> (Load ("1 = 1").OrderByDescending (r => r.Priority), true);
		}

		private static IEnumerable<PriceRule> Usable (IEnumerable<PriceRule> rules)
		{
			return (rules ?? GetAll ()).Where (r => r.Enabled && r.Conditions.All (c => !c.Error) && r.Actions.All (a => !a.Error));
		}

		/// <summary>All the conditions hold for the document, and for the line when one is given.</summary>
		public bool Holds (Operation operation, OperationDetail detail)
		{
			return Conditions.All (c => c.Holds (operation, detail));
		}

		private bool Has (ActionType type) => Actions.Any (a => a.Type == type);

		private bool Waits (ConditionType type) => Conditions.Any (c => c.Type == type);

		/// <summary>The line-level rules: a discount, holding whatever the payments.</summary>
		private static IEnumerable<PriceRule> LineRules (IEnumerable<PriceRule> rules)
		{
			return Usable (rules).Where (r => r.Has (ActionType.Discount) && !r.Waits (ConditionType.PaymentTypeUsed));
		}

		/// <summary>Applies the rule's discount to the line; true when its price changed.</summary>
		internal bool ApplyDiscount (OperationDetail detail)
		{
			double percent = Actions.Where (a => a.Type == ActionType.Discount).Select (a => a.Number (0)).DefaultIfEmpty (0).Max ();
			if (percent <= detail.Discount)
				return false;
			detail.KeepDiscountBeforeRules ();
			detail.DiscountEvaluate (Math.Min (percent, 100));
			detail.AppliedPriceRules |= AppliedActions.Promotion;
			return true;
		}

		/// <summary>Applies the discounts of the rules holding for the line; true when a rule changed it.</summary>
		internal static bool ApplyToDetail (IEnumerable<PriceRule> rules, Operation operation, OperationDetail detail)
		{
			if (detail.PromotionForDetailHashCode != 0)
				return false;
			bool changed = false;
			foreach (PriceRule rule in LineRules (rules).Where (r => r.Holds (operation, detail)))
				changed |= rule.ApplyDiscount (detail);
			return changed;
		}

		private static T NewDetail<T> (Operation<T> operation, Item item, double quantity, double price, int forHash, AppliedActions applied) where T : OperationDetail
		{
			T detail = (T) Activator.CreateInstance (typeof (T));
			detail.SetItem (item);
			detail.Quantity = quantity;
			detail.OriginalPriceOut = detail.PriceOut = price;
			detail.PromotionForDetailHashCode = forHash;
			detail.AppliedPriceRules = applied;
			operation.Details.Add (detail);
			return detail;
		}

		/// <summary>
		/// Before the document is saved: the discounts of the rules on the lines not yet touched by them and the
		/// free items of the rules holding for the document. With <paramref name="confirm"/> and a callback, the
		/// callback picks the rules to apply (null cancels: false).
		/// </summary>
		public static bool ApplyBeforeOperationSaved<T> (Operation<T> operation, ConfirmationToApply<T> confirmation, bool confirm, IEnumerable<PriceRule> rules) where T : OperationDetail
		{
			List<PriceRule> holding = Usable (rules)
				.Where (r => !r.Has (ActionType.ServiceCharge) && !r.Waits (ConditionType.PaymentTypeUsed))
				.Where (r => r.Has (ActionType.AddItem) ? r.Holds (operation, null) && !operation.Details.Any (d => d.PromotionForDetailHashCode == r.BonusKey (operation))
					: r.Has (ActionType.Discount) && operation.Details.Any (d => d.AppliedPriceRules == AppliedActions.None && d.PromotionForDetailHashCode == 0 && r.Holds (operation, d)))
				.ToList ();
			if (holding.Count == 0)
				return true;
			if (confirm && confirmation != null) {
				holding = confirmation (holding, operation);
				if (holding == null)
					return false;
			}

			foreach (T detail in operation.Details.Where (d => d.AppliedPriceRules == AppliedActions.None && d.PromotionForDetailHashCode == 0).ToList ())
				foreach (PriceRule rule in holding.Where (r => r.Has (ActionType.Discount) && r.Holds (operation, detail)))
					rule.ApplyDiscount (detail);

			foreach (PriceRule rule in holding.Where (r => r.Has (ActionType.AddItem)))
				foreach (PriceRuleAction action in rule.Actions.Where (a => a.Type == ActionType.AddItem)) {
					Item item = Item.Cache.GetById (action.Id (0));
					if (item != null)
						NewDetail (operation, item, Math.Max (action.Number (1), 1), 0, rule.BonusKey (operation),
							AppliedActions.BonusItem | (rule.Waits (ConditionType.Partner) || rule.Waits (ConditionType.PartnerInGroup) ? AppliedActions.SpecialGift : AppliedActions.None));
				}
			return true;
		}

		/// <summary>The mark of the lines the rule adds to the document (never 0).</summary>
		private int BonusKey (Operation operation) => HashCode.Combine (Id, operation.GetHashCode ()) | 1;

		/// <summary>When the document is saved: the rules applied to it are written to the application's log.</summary>
		public static void ApplyOnOperationSaved<T> (Operation<T> operation, IEnumerable<PriceRule> rules) where T : OperationDetail
		{
			foreach (PriceRule rule in AppliedTo (operation, rules))
				ApplicationLogEntry.AddNew (string.Format (Translator.GetString ("Price rule \"{0}\" applied to document {1}"), rule.Name, operation.FormattedOperationNumber));
		}

		/// <summary>After the document is saved: the messages of the rules that hold for it are given to the user.</summary>
		public static void ApplyAfterOperationSaved<T> (Operation<T> operation, IEnumerable<PriceRule> rules) where T : OperationDetail
		{
			foreach (PriceRule rule in Usable (rules).Where (r => r.Has (ActionType.Message) && (r.Holds (operation, null) || operation.Details.Any (d => r.Holds (operation, d)))))
				foreach (PriceRuleAction action in rule.Actions.Where (a => a.Type == ActionType.Message))
					BusinessDomain.OnPriceRuleMessage (new PriceRuleMessageEventArgs (action.Text (0), ErrorSeverity.Information));
		}

		private static IEnumerable<PriceRule> AppliedTo (Operation operation, IEnumerable<PriceRule> rules)
		{
			return Usable (rules).Where (r => operation.DetailsBase.Cast<OperationDetail> ().Any (d =>
				d.AppliedPriceRules != AppliedActions.None && (d.PromotionForDetailHashCode == r.BonusKey (operation) || r.Has (ActionType.Discount) && r.Holds (operation, d))));
		}

		/// <summary>
		/// The payment types are set: the discounts of the rules that wait for a payment type apply to the lines
		/// they hold for. True: the document can be finished.
		/// </summary>
		public static bool ApplyOnPaymentSet<T> (Operation<T> operation, IEnumerable<PriceRule> rules) where T : OperationDetail
		{
			foreach (PriceRule rule in Usable (rules).Where (r => r.Has (ActionType.Discount) && r.Waits (ConditionType.PaymentTypeUsed)))
				foreach (T detail in operation.Details.Where (d => d.PromotionForDetailHashCode == 0 && rule.Holds (operation, d)))
					rule.ApplyDiscount (detail);
			return true;
		}

		/// <summary>
		/// Adds the service charge lines of the rules that hold for the document (the callback, when given, picks
		/// them); true when a line was added.
		/// </summary>
		public static bool TryAddServiceCharge<T> (Operation<T> operation, ConfirmationToApply<T> confirmation) where T : OperationDetail
		{
			List<PriceRule> holding = Usable (null).Where (r => r.Has (ActionType.ServiceCharge) && r.Holds (operation, null)
				&& !operation.Details.Any (d => d.PromotionForDetailHashCode == r.BonusKey (operation))).ToList ();
			if (holding.Count > 0 && confirmation != null)
				holding = confirmation (holding, operation) ?? new List<PriceRule> ();
			bool added = false;
			double total = operation.Details.Where (d => d.PromotionForDetailHashCode == 0).Sum (d => d.PriceOut * d.Quantity);
			foreach (PriceRule rule in holding)
				foreach (PriceRuleAction action in rule.Actions.Where (a => a.Type == ActionType.ServiceCharge)) {
					Item item = Item.Cache.GetById (action.Id (0));
					if (item == null)
						continue;
					NewDetail (operation, item, 1, Math.Round (total * action.Number (1) / 100, 2, MidpointRounding.AwayFromZero), rule.BonusKey (operation), AppliedActions.None);
					added = true;
				}
			return added;
		}

		/// <summary>Removes the lines the rules added.</summary>
		public static void RemoveAddedDetails (Operation operation)
		{
			List<OperationDetail> details = operation.DetailsBase.Cast<OperationDetail> ().ToList ();
			foreach (OperationDetail detail in details.Where (d => d.PromotionForDetailHashCode != 0))
				operation.DetailsBase.Remove (detail);
		}

		/// <summary>Saving failed: the lines the rules discounted get their discounts back, and the rules can apply again.</summary>
		public static void RollbackOnOperationSaveFailed (Operation operation)
		{
			foreach (OperationDetail detail in operation.DetailsBase.Cast<OperationDetail> ())
				detail.RestoreDiscountBeforeRules ();
		}

		/// <summary>The partner changed: when rules look at the partner, the rules apply again once <paramref name="ask"/> calls back.</summary>
		public static void ReapplyOnPartnerChanged<T> (Operation<T> operation, Action<string, Action> ask, IEnumerable<PriceRule> rules) where T : OperationDetail
		{
			Reapply (operation, ask, rules, ConditionType.Partner, ConditionType.PartnerInGroup, Translator.GetString ("The partner has changed. Apply the price rules again?"));
		}

		/// <summary>The date changed: when rules look at the date, the rules apply again once <paramref name="ask"/> calls back.</summary>
		public static void ReapplyOnDateChanged<T> (Operation<T> operation, Action<string, Action> ask, IEnumerable<PriceRule> rules) where T : OperationDetail
		{
			Reapply (operation, ask, rules, ConditionType.DateInterval, ConditionType.DateInterval, Translator.GetString ("The date has changed. Apply the price rules again?"));
		}

		private static void Reapply<T> (Operation<T> operation, Action<string, Action> ask, IEnumerable<PriceRule> rules, ConditionType type, ConditionType groupType, string message) where T : OperationDetail
		{
			List<PriceRule> usable = Usable (rules).ToList ();
			if (operation.Details.Count == 0 || !usable.Any (r => r.Waits (type) || r.Waits (groupType)))
				return;
			ask (message, () => {
				RemoveAddedDetails (operation);
				RollbackOnOperationSaveFailed (operation);
				foreach (T detail in operation.Details)
					ApplyToDetail (usable, operation, detail);
			});
		}
	}

	/// <summary>A condition of a price rule: its type and values (ids as int, codes as string, dates).</summary>
	public class PriceRuleCondition
	{
		internal PriceRuleCondition (string type, JArray values)
		{
			Error = !Enum.TryParse (type, out PriceRule.ConditionType parsed);
			Type = parsed;
			try {
				Values = values.Select (v => Read (parsed, v)).ToArray ();
			} catch (Exception) {
				Values = Array.Empty<object> ();
				Error = true;
			}
			Error |= Values.Length == 0 || Values [0] == null && Type != PriceRule.ConditionType.DateInterval;
		}

		private static object Read (PriceRule.ConditionType type, JToken value)
		{
			if (value.Type == JTokenType.Null)
				return null;
			switch (type) {
			case PriceRule.ConditionType.PartnerInGroup:
			case PriceRule.ConditionType.LocationInGroup:
			case PriceRule.ConditionType.UserInGroup:
			case PriceRule.ConditionType.ItemInGroup:
				return (string) value;
			case PriceRule.ConditionType.DateInterval:
				return (DateTime) value;
			default:
				return (int) value;
			}
		}

		public PriceRule.ConditionType Type { get; }

		public object [] Values { get; }

		/// <summary>The condition could not be read; it never holds.</summary>
		public bool Error { get; }

		private static long GroupOf<TGroup> (EntityCache<TGroup> cache, object code, Func<TGroup, long> id) where TGroup : DbEntity<TGroup>, new ()
		{
			TGroup group = cache.GetByCode ((string) code);
			return group == null ? -1 : id (group);
		}

		public bool Holds (Operation operation, OperationDetail detail)
		{
			if (Error)
				return false;
			object value = Values [0];
			switch (Type) {
			case PriceRule.ConditionType.Partner:
				return operation.PartnerId == (int) value;
			case PriceRule.ConditionType.PartnerInGroup:
				return Entities.Partner.Cache.GetById (operation.PartnerId)?.GroupId == GroupOf (PartnersGroup.Cache, value, g => g.Id);
			case PriceRule.ConditionType.Location:
				return operation.LocationId == (int) value;
			case PriceRule.ConditionType.LocationInGroup:
				return Entities.Location.Cache.GetById (operation.LocationId)?.GroupId == GroupOf (LocationsGroup.Cache, value, g => g.Id);
			case PriceRule.ConditionType.User:
				return operation.UserId == (int) value;
			case PriceRule.ConditionType.UserInGroup:
				return Entities.User.Cache.GetById (operation.UserId)?.GroupId == GroupOf (UsersGroup.Cache, value, g => g.Id);
			case PriceRule.ConditionType.Item:
				return detail != null ? detail.ItemId == (int) value : operation.DetailsBase.Cast<OperationDetail> ().Any (d => d.ItemId == (int) value);
			case PriceRule.ConditionType.ItemInGroup:
				long groupId = GroupOf (ItemsGroup.Cache, value, g => g.Id);
				return detail != null ? detail.ItemGroupId == groupId : operation.DetailsBase.Cast<OperationDetail> ().Any (d => d.ItemGroupId == groupId);
			case PriceRule.ConditionType.DateInterval:
				return (value == null || operation.Date.Date >= ((DateTime) value).Date) &&
					(Values.Length < 2 || Values [1] == null || operation.Date.Date <= ((DateTime) Values [1]).Date);
			case PriceRule.ConditionType.PaymentTypeUsed:
				return operation.Payments.Any (p => p.TypeId == (int) value);
			default:
				return false;
			}
		}
	}

	/// <summary>An action of a price rule: its type and values (an item's id, a percent or quantity, a text).</summary>
	public class PriceRuleAction
	{
		internal PriceRuleAction (string type, JArray values)
		{
			Error = !Enum.TryParse (type, out PriceRule.ActionType parsed) || values.Count == 0;
			Type = parsed;
			try {
				Values = values.Select (v => v.Type == JTokenType.String ? (object) (string) v : v.Type == JTokenType.Null ? null : (double) v).ToArray ();
			} catch (Exception) {
				Values = Array.Empty<object> ();
				Error = true;
			}
		}

		public PriceRule.ActionType Type { get; }

		public object [] Values { get; }

		public bool Error { get; }

		internal double Number (int index) => index < Values.Length && Values [index] is double d ? d : 0;

		internal long Id (int index) => (long) Number (index);

		internal string Text (int index) => index < Values.Length ? Values [index] as string ?? string.Empty : string.Empty;
	}
}
