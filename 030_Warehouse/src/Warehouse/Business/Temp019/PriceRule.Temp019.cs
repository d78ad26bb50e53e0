// TEMPORARY (019 developer, until 013's PriceRule lands on main): only the signatures 019 calls, doing nothing.
// Delete this folder when merging main brings PriceRule.
using System;
using System.Collections.Generic;
using Warehouse.Business.Operations;
using Warehouse.Data.Model;

namespace Warehouse.Business.Entities
{
	public class PriceRule
	{
		[Flags]
		public enum AppliedActions { None = 0 }

		public delegate List<PriceRule> ConfirmationToApply<T> (IEnumerable<PriceRule> rules, Operation<T> operation) where T : OperationDetail;

		public static IManageableListModel<PriceRule> GetAll () => new LazyListModel<PriceRule> (() => new List<PriceRule> ());
		public static bool ApplyBeforeOperationSaved<T> (Operation<T> op, ConfirmationToApply<T> cb, bool b, IEnumerable<PriceRule> rules) where T : OperationDetail => true;
		public static void ApplyOnOperationSaved (Operation op, IEnumerable<PriceRule> rules) { }
		public static void ApplyAfterOperationSaved (Operation op, IEnumerable<PriceRule> rules) { }
		public static void RemoveAddedDetails (Operation op) { }
		public static void RollbackOnOperationSaveFailed (Operation op) { }
		public static void ReapplyOnDateChanged (Operation op, Action<string, Action> ask, IEnumerable<PriceRule> rules) { }
		public static void ReapplyOnPartnerChanged (Operation op, Action<string, Action> ask, IEnumerable<PriceRule> rules) { }
		public static bool ApplyOnPaymentSet (Operation op, IEnumerable<PriceRule> rules) => true;
		public static bool TryAddServiceCharge<T> (Operation<T> op, ConfirmationToApply<T> cb) where T : OperationDetail => true;
	}

	public static class ConfirmPriceRules<T> where T : OperationDetail
	{
		public static List<PriceRule> GetRulesToApply<TD> (IEnumerable<PriceRule> rules, Operation<TD> op, bool priceWithVat) where TD : OperationDetail => new List<PriceRule> (rules);
	}
}

namespace Warehouse.Business.Operations
{
	public partial class SaleDetail
	{
		public Warehouse.Business.Entities.PriceRule.AppliedActions AppliedPriceRules { get; set; }
		public bool ApplyPriceRules (IEnumerable<Warehouse.Business.Entities.PriceRule> rules, Operation op, Warehouse.Business.Entities.PriceGroup a, Warehouse.Business.Entities.PriceGroup b) => false;
	}
}

namespace Warehouse.Business
{
	public abstract partial class ConfigurationHolder
	{
		[ConfigurationMember ("False")]
		public bool ConfirmPriceRules { get; set; }
	}
}
