/*
 * Prints the cash count stored with the current shift: header lines with the shift's open and
 * close times and location, then the final count and the withdrawals, each broken down by
 * denomination. The counts come from the shift's Details JSON, deserialized into a
 * ShiftCountSummary whose FinalDic and WithdrawalDic map a key to denomination/count pairs.
 * Per-key subtotals are computed here, while the two grand totals are read from the shift's
 * TotalFinal and TotalWithdrawal.
 */
using System;
using System.Collections.Generic;
using App.ItemImages;
using App.Resources;
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Reporting;
using Warehouse.Data;
using Newtonsoft.Json;

namespace AccessRestrictions
{
	[Extension("/Warehouse/Business/ReceiptReport")]
	public class ShiftCashReport : ReceiptReport
	{
		/// <summary>
		/// Only users above Operator level may manage this report.
		/// </summary>
		public override bool AllowOperatorsManage()
		{
			return BusinessDomain.LoggedUser.UserLevel > UserLevel.Operator;
		}

		public override string Title
		{
			get { return Translator.GetString(StringTable.GetString316()); }
		}

		public override DataFilterLabel DateLabel
		{
			// Filtering is by the shift's close date and the shift's user, not by operation date
			// and operation user.
			get { return DataFilterLabel.ShiftCloseDate; }
		}

		public override DataField DateField
		{
			get { return DataField.ShiftDateTimeClose; }
		}

		public override DataField ShiftDateField
		{
			get { return DataField.ShiftDateTimeClose; }
		}

		public override DataField ShiftDateTimeField
		{
			get { return DataField.ShiftDateTimeOpen; }
		}

		public override DataFilterLabel UserLabel
		{
			get { return DataFilterLabel.ShiftUserName; }
		}

		public override DataField UserField
		{
			get { return DataField.ShiftUserId; }
		}

		protected override DataQueryResult ExecuteReport()
		{
			return null;
		}

		protected override IList<DataField> GetReportFields()
		{
			return new List<DataField>();
		}

		public override KeyValuePair<string, string>[] GetReportLines()
		{
			// Returns an empty array when there is no shift or no stored count JSON.
			if (CurrentShift == null || string.IsNullOrEmpty(CurrentShift.Details))
				return new List<KeyValuePair<string, string>>().ToArray();

			DateTime from = DateTime.MaxValue;
			DateTime till = DateTime.MaxValue;
			// Both times use one fixed format regardless of 24-hour mode and are not truncated.
			from = CurrentShift.DateTimeOpen;
			till = CurrentShift.DateTimeClose;

			List<KeyValuePair<string, string>> lines = new List<KeyValuePair<string, string>>();
			lines.Add(new KeyValuePair<string, string>(Title, StringTable.GetString80()));
			lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString92()), from.ToString(StringTable.GetString93())));
			lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString94()), till.ToString(StringTable.GetString93())));
			// The location comes from the shift's LocationId, not from a discount location.
			lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString95()), Location.Cache.GetById(CurrentShift.LocationId).Name));
			lines.Add(new KeyValuePair<string, string>(StringTable.GetString96(), StringTable.GetString96()));
			lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString75()), StringTable.GetString80()));

			ShiftCountSummary combinedDictionaries = JsonConvert.DeserializeObject<ShiftCountSummary>(CurrentShift.Details);

			// One section per FinalDic key: a line per denomination with its count, then the key's
			// subtotal and a separator.
			foreach (var item in combinedDictionaries.FinalDic)
			{
				var denominationsSum = 0.0;

				foreach (var subitem in item.Value)
				{
					lines.Add(new KeyValuePair<string, string>(item.Key + StringTable.GetString11() + subitem.Key.ToString(), subitem.Value.ToString()));
					// The subtotal sums denomination times count; pairs {10: 3, 5: 2} give 10×3 +
					// 5×2 = 40.
					denominationsSum += subitem.Key * subitem.Value;
				}

				lines.Add(new KeyValuePair<string, string>(item.Key + StringTable.GetString11() + Translator.GetString(StringTable.GetString64()), Currency.ToString(denominationsSum)));
				lines.Add(new KeyValuePair<string, string>(StringTable.GetString96(), StringTable.GetString96()));
			}

			// The grand total is the stored TotalFinal, not recomputed from the subtotals above.
			lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString64()), Currency.ToString(CurrentShift.TotalFinal)));
			lines.Add(new KeyValuePair<string, string>(StringTable.GetString96(), StringTable.GetString96()));
			lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString76()), StringTable.GetString80()));

			// Withdrawals use the same layout as the final count, one section per key.
			foreach (var item in combinedDictionaries.WithdrawalDic)
			{
				var denominationsSum = 0.0;

				foreach (var subitem in item.Value)
				{
					lines.Add(new KeyValuePair<string, string>(item.Key + StringTable.GetString11() + subitem.Key.ToString(), subitem.Value.ToString()));
					denominationsSum += subitem.Key * subitem.Value;
				}

				lines.Add(new KeyValuePair<string, string>(item.Key + StringTable.GetString11() + Translator.GetString(StringTable.GetString64()), Currency.ToString(denominationsSum)));
				lines.Add(new KeyValuePair<string, string>(StringTable.GetString96(), StringTable.GetString96()));
			}

			// No separator follows the withdrawal total; it is the last line.
			lines.Add(new KeyValuePair<string, string>(Translator.GetString(StringTable.GetString64()), Currency.ToString(CurrentShift.TotalWithdrawal)));
			return lines.ToArray();
		}
	}
}
