using System;
using System.Linq;
using App.Text;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;

namespace App.Export
{
	public partial class AutoTransferStatusWidget
	{
		/// <summary>
		/// Makes one transfer a rule asks for: what the source location holds at to of the items of the rule's
		/// groups goes to the target location, by a transfer dated from. A rule without groups, or between a
		/// location and itself, moves nothing.
		/// </summary>
		public static void TransferAt (DateTime from, DateTime to)
		{
			AutoTransferConfig [] rules = CustomConfig.Get<AutoTransferConfig> (StringTable.GetString43 (), StringTable.GetString29 (), StringTable.GetString29 (), null);
			foreach (AutoTransferConfig rule in rules.Where (r => r.FromObject != r.ToObject && r.AutoTransferGroups.Count > 0)) {
				Transfer transfer = new Transfer { LocationId = rule.FromObject, TargetLocationId = rule.ToObject, PartnerId = 1,
					UserId = BusinessDomain.LoggedUser?.Id ?? 1, Date = from };
				foreach (Item item in Item.GetAll ().Where (i => rule.AutoTransferGroups.Contains (i.GroupId))) {
					double quantity = Item.GetAvailabilityAtDate (item.Id, rule.FromObject, to);
					if (quantity <= 0)
						continue;
					TransferDetail line = new TransferDetail ();
					line.SetItem (item);
					line.Quantity = quantity;
					transfer.Details.Add (line);
				}
				if (transfer.Details.Count > 0)
					transfer.Commit ();
			}
		}
	}
}
