/*
 * Wraps the static PriceRule operations for one operation/detail type pair, feeding them a list of
 * price rules cached for up to ten minutes and supplying the Yes/No dialogs. Callers use it when
 * the partner, location or user changes, per detail, before, on and after saving, and to undo
 * added details when a save fails. Every path reads rules through PriceRules, so
 * ClearPriceRuleCache or the Invalidated handler makes the next call reload them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Resources;
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Data;
using Warehouse.Data.Model;
using ResponseType = Gtk.ResponseType;

namespace AccessRestrictions
{
	public class OperationPriceRuleService<TOperation, TDetail> : PriceRulesManager<TOperation, TDetail>
		where TOperation : Operation<TDetail>, new()
		where TDetail : OperationDetail, new()
	{
		private static readonly TimeSpan priceRulesMaxAge = TimeSpan.FromMinutes(10);
		private IManageableListModel<PriceRule> priceRules;
		private DateTime priceRulesAt;

		public OperationPriceRuleService()
		{
			// ShellState.ResetCaches invalidates the manager kept there: the next read reloads the rules.
			Invalidated += (sender, e) => ClearPriceRuleCache();
		}

		public IEnumerable<PriceRule> PriceRules
		{
			get
			{
				// Reloads when nothing is cached or the copy is older than ten minutes; rules
				// loaded at 12:00 are served until 12:10 and reloaded on the first read after
				// that.
				if (priceRules == null || DateTime.Now - priceRulesAt > priceRulesMaxAge)
				{
					priceRules = PriceRule.GetAll();
					priceRulesAt = DateTime.Now;
				}

				return priceRules;
			}
		}

		public void ClearPriceRuleCache()
		{
			// Only the list is dropped; priceRulesAt is left unchanged because the null test alone
			// triggers the reload.
			priceRules = null;
		}

		public void ApplyRulesToOperation(TOperation operation)
		{
			PriceRule.ReapplyOnPartnerChanged(
				operation,
				(msg, onYes) =>
				{
					// With confirmation enabled, onYes runs only when the user answers Yes;
					// otherwise it runs without asking.
					if (BusinessDomain.AppConfiguration.ConfirmPriceRules)
					{
						if ((ResponseType) Message.ShowQuestionDialog(
							Translator.GetString(StringTable.GetString310()),
							msg,
							StringTable.GetString80(),
							StringTable.GetString53(),
							MessageButtons.YesNo) == ResponseType.Yes)
							onYes();
					}
					else
					{
						onYes();
					}
				},
				null);

			// Discount values are recalculated on every detail after reapplication, whether or not
			// any rule fired.
			foreach (TDetail tdetail in operation.Details)
				tdetail.CalculateDiscountValue();
		}

		public void ConfirmLocationRules(TOperation operation, Location newLocation)
		{
			// A condition matches only when it has no error and a non-null first value, and either
			// names this location's Id or a group code resolving to the new location's GroupId; a
			// null location matches nothing, so no dialog appears.
			OnOperationLocationChanged(
				operation,
				true,
				c => newLocation != null && !c.Error && c.Values != null && c.Values.Length > 0 &&
					c.Values[0] != null &&
					((c.Type == PriceRule.ConditionType.Location &&
						(int) c.Values[0] == newLocation.Id) ||
						(c.Type == PriceRule.ConditionType.LocationInGroup &&
							LocationsGroup.Cache.GetByCode((string) c.Values[0], OperationType.Any) is { } g &&
							g.Id == newLocation.GroupId)),
				Translator.GetString(StringTable.GetString308()));
		}

		public void ConfirmUserRules(TOperation operation, User newUser)
		{
			// Same helper with a user-based predicate: a User condition compares the Id, a
			// UserInGroup condition resolves its code to a group and compares GroupId.
			OnOperationLocationChanged(
				operation,
				true,
				(PriceRuleCondition c) => newUser != null && !c.Error && c.Values != null && c.Values.Length > 0 &&
					c.Values[0] != null &&
					((c.Type == PriceRule.ConditionType.User &&
						(int) c.Values[0] == newUser.Id) ||
						(c.Type == PriceRule.ConditionType.UserInGroup &&
							UsersGroup.Cache.GetByCode((string) c.Values[0], OperationType.Any) is { } g &&
							g.Id == newUser.GroupId)),
				Translator.GetString(StringTable.GetString309()));
		}

		private void OnOperationLocationChanged(TOperation operation, bool ask, Func<PriceRuleCondition, bool> f, string msg)
		{
			if (!ask)
				return;

			// Only conditions of enabled rules are tested; with no match the operation is left
			// untouched and no dialog is shown.
			if (!PriceRules.Where(r => r.Enabled).SelectMany(r => r.Conditions).Any(f))
				return;

			if (ResponseType.Yes !=
				(ResponseType) Message.ShowQuestionDialog(
					Translator.GetString(StringTable.GetString310()),
					msg,
					StringTable.GetString80(),
					StringTable.GetString53(),
					MessageButtons.YesNo))
				return;

			// Walks backwards so RemoveAt does not shift indices still to be visited; details with
			// a nonzero PromotionForDetailHashCode are removed, the rest only have their applied
			// rules reset before the rules are applied again.
			for (int i = operation.Details.Count - 1; i >= 0; i--)
			{
				if (operation.Details[i].PromotionForDetailHashCode == 0)
					operation.Details[i].AppliedPriceRules = PriceRule.AppliedActions.None;
				else
					operation.Details.RemoveAt(i);
			}

			// Reapplies the cached rules with no confirmation callback and false as the third
			// argument.
			PriceRule.ApplyBeforeOperationSaved(operation, null, false, PriceRules);
		}

		public bool ApplyBeforeSaveConfirmed(TOperation operation)
		{
			// The callback ignores its op argument and passes the captured operation with true.
			PriceRule.ConfirmationToApply<TDetail> cb =
				(rules, op) => ConfirmPriceRules<TDetail>.GetRulesToApply<TDetail>(rules, operation, true);
			return PriceRule.ApplyBeforeOperationSaved(
				operation,
				cb,
				true,
				PriceRules);
		}

		public bool ApplyBeforeSaveSilently(TOperation operation)
		{
			PriceRule.ConfirmationToApply<TDetail> cb =
				(rules, op) => ConfirmPriceRules<SaleDetail>.GetRulesToApply<TDetail>(rules, operation, true);
			// Rules with any ServiceCharge action are left out; a rule with no actions passes All
			// and is kept.
			return PriceRule.ApplyBeforeOperationSaved(
				operation,
				cb,
				false,
				PriceRules.Where(pr => pr.Actions.All(a => a.Type != PriceRule.ActionType.ServiceCharge)));
		}

		public void ApplyDetailPriceRules(TOperation operation, TDetail detail, bool calculated, PriceGroup oldPriceGroup, PriceGroup newPriceGroup)
		{
			// ApplyPriceRules runs only for calculated details, and the notification appears only
			// when it returns true.
			if (calculated && detail.ApplyPriceRules(PriceRules, operation, oldPriceGroup, newPriceGroup))
				PresentationDomain.MainForm.ShowNotification(Translator.GetString(StringTable.GetString311()));
		}

		public void ApplyOnOperationSaved(TOperation operation)
		{
			PriceRule.ApplyOnOperationSaved(operation, PriceRules);
		}

		public void ApplyAfterOperationSaved(TOperation operation)
		{
			PriceRule.ApplyAfterOperationSaved(operation, PriceRules);
		}

		public TOperation AddServiceCharge(TOperation operation, bool priceWithVAT, bool confirm)
		{
			PriceRule.ConfirmationToApply<TDetail> cb = null;
			// Without confirm the callback stays null.
			if (confirm)
				cb = (rules, op) => ConfirmPriceRules<OperationDetail>.GetRulesToApply<TDetail>(rules, op, priceWithVAT);

			// Returns null on failure; on success, the same instance that was passed in.
			if (!PriceRule.TryAddServiceCharge(operation, cb))
				return null;

			return operation;
		}

		public void RollbackOnSaveFailed(TOperation operation)
		{
			// Added details are removed before the rest of the rollback runs.
			PriceRule.RemoveAddedDetails(operation);
			PriceRule.RollbackOnOperationSaveFailed(operation);
		}
	}
}
