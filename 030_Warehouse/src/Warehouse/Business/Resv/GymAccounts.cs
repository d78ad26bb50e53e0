using System.Collections.Generic;
using System.Linq;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Business.Resv
{
	/// <summary>
	/// A member's account: what their sales left unpaid (dues), less the advances they have not yet
	/// drawn (the balance, positive when they owe); and the price an item sells to them at.
	/// </summary>
	public static class GymAccounts
	{
		private const string DuesSql = "SELECT s.PartnerID AS Value1, SUM(s.Total) - IFNULL((SELECT SUM(CASE WHEN p.Sign < 0 THEN -p.Qtty ELSE p.Qtty END) FROM payments p " +
			"WHERE p.OperType = @sale AND p.PartnerID = s.PartnerID), 0) AS Value2 FROM " +
			"(SELECT PartnerID, Acct, SUM(Qtty * PriceOut) AS Total FROM operations WHERE OperType = @sale AND PartnerID > 0 {0} GROUP BY PartnerID, Acct) s " +
			"GROUP BY s.PartnerID";

		private const string AdvancesSql = "SELECT PartnerID AS Value1, SUM(CASE WHEN Sign < 0 THEN -Qtty ELSE Qtty END) AS Value2 FROM payments " +
			"WHERE OperType = @advance AND PartnerID > 0 {0} GROUP BY PartnerID";

		private static Dictionary<long, double> Sums (string sql, string partnerCondition, long partnerId)
		{
			return BusinessDomain.DataAccessProvider.ExecuteList<ObjectsContainer<long, double>> (string.Format (sql, partnerCondition),
				new DbParam ("sale", OperationType.Sale), new DbParam ("advance", OperationType.AdvancePayment), new DbParam ("partner", partnerId))
				.ToDictionary (r => r.Value1, r => r.Value2);
		}

		/// <summary>What the member's sales left unpaid.</summary>
		public static double DueAmount (long partnerId)
		{
			return Sums (DuesSql, "AND PartnerID = @partner", partnerId).Values.Select (v => System.Math.Round (v, 2)).FirstOrDefault ();
		}

		/// <summary>The member's balance: dues less the advances not yet drawn.</summary>
		public static double Debt (long partnerId)
		{
			return AllDebts (partnerId).Values.FirstOrDefault ();
		}

		/// <summary>The balance of each member that has one.</summary>
		public static Dictionary<long, double> AllDebts ()
		{
			return AllDebts (-1);
		}

		private static Dictionary<long, double> AllDebts (long partnerId)
		{
			string condition = partnerId > 0 ? "AND PartnerID = @partner" : string.Empty;
			Dictionary<long, double> debts = Sums (DuesSql, condition, partnerId);
			foreach (var advance in Sums (AdvancesSql, condition, partnerId))
				debts [advance.Key] = (debts.TryGetValue (advance.Key, out double due) ? due : 0) - advance.Value;
			return debts.Where (d => !Number.IsZero (d.Value)).ToDictionary (d => d.Key, d => System.Math.Round (d.Value, 2));
		}

		/// <summary>The item's sale price for the partner: the wholesale price for a wholesale partner when the item has one.</summary>
		public static double PriceFor (Item item, Partner partner)
		{
			if (item == null)
				return 0;
			return partner?.PriceGroup == PriceGroup.Wholesale && item.WholesalePrice > 0 ? item.WholesalePrice : item.PriceOut;
		}
	}
}
