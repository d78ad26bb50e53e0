using System.Collections.Generic;
using Warehouse.Business.Entities;

namespace Warehouse.Business.Operations
{
	public abstract partial class OperationDetail
	{
		private double? discountBeforeRules;

		/// <summary>What the price rules did to the line.</summary>
		public PriceRule.AppliedActions AppliedPriceRules { get; set; }

		/// <summary>Not 0 on a line a price rule added: the mark of what it was added for.</summary>
		public int PromotionForDetailHashCode { get; set; }

		/// <summary>
		/// Applies the discounts of the rules that hold for the line in the document (the price groups the
		/// document's partner and location price it in are the caller's); true when a rule changed the line.
		/// </summary>
		public bool ApplyPriceRules<T> (IEnumerable<PriceRule> rules, Operation operation, PriceGroup oldPriceGroup, PriceGroup newPriceGroup) where T : OperationDetail
		{
			return PriceRule.ApplyToDetail (rules, operation, this);
		}

		/// <summary>See <see cref="ApplyPriceRules{T}"/>.</summary>
		public bool ApplyPriceRules (IEnumerable<PriceRule> rules, Operation operation, PriceGroup oldPriceGroup, PriceGroup newPriceGroup)
		{
			return PriceRule.ApplyToDetail (rules, operation, this);
		}

		/// <summary>Keeps the discount the line had before the first rule changed it.</summary>
		internal void KeepDiscountBeforeRules ()
		{
			discountBeforeRules ??= discount;
		}

		/// <summary>The line gets back the discount it had before the rules, and the rules can apply again.</summary>
		internal void RestoreDiscountBeforeRules ()
		{
			if (discountBeforeRules is double before)
				DiscountEvaluate (before);
			discountBeforeRules = null;
			if (PromotionForDetailHashCode == 0)
				AppliedPriceRules = PriceRule.AppliedActions.None;
		}
	}
}
