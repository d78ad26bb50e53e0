using System.Collections.Generic;
using System.Linq;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>
	/// Asks which of the price rules that hold for a document to apply: one check box per rule, all ticked,
	/// under the document's total (with or without VAT).
	/// </summary>
	public class ConfirmPriceRules<T> : Message where T : OperationDetail
	{
		private readonly List<(PriceRule rule, CheckButton check)> checks = new List<(PriceRule, CheckButton)> ();

		private ConfirmPriceRules (IEnumerable<PriceRule> rules, string total)
			: base (Translator.GetString ("Price rules"), null, Translator.GetString ("These price rules apply to the document. Apply the ones ticked?") + "\n" + total, null)
		{
			foreach (PriceRule rule in rules) {
				CheckButton check = new CheckButton { Label = rule.Name, Active = true };
				vboContents.Append (check);
				checks.Add ((rule, check));
			}
			Buttons = MessageButtons.OkCancel;
		}

		/// <summary>The rules ticked; null when cancelled. No rules: an empty list, nothing asked.</summary>
		public static List<PriceRule> GetRulesToApply<TD> (IEnumerable<PriceRule> rules, Operation<TD> operation, bool priceWithVAT) where TD : OperationDetail
		{
			List<PriceRule> list = rules?.ToList () ?? new List<PriceRule> ();
			if (list.Count == 0)
				return list;
			string total = Translator.GetString ("Total") + ": " + Currency.ToString (priceWithVAT ? operation.TotalPlusVAT : operation.Total, PriceType.Sale);
			using (ConfirmPriceRules<T> dialog = new ConfirmPriceRules<T> (list, total)) {
				if (dialog.Run () != ResponseType.Ok)
					return null;
				return dialog.checks.Where (c => c.check.Active).Select (c => c.rule).ToList ();
			}
		}
	}
}
