using System;
using System.Collections.Generic;
using System.Linq;
using Buffers;
using Warehouse.Business;
using Warehouse.Data;

namespace App.Inventory
{
    public partial class InventoryQueries
    {
        /// <summary>
        /// The columns a stock list shows beside those of a report: the item's code and bar code.
        /// </summary>
        private string c()
        {
            return ", goods.Code AS " + fieldsTable.GetFieldAlias(DataField.GoodCode) + ", goods.BarCode1 AS Barcode1";
        }

        /// <summary>
        /// The documents as conditions of the statements that delete their payments, cash-book
        /// entries and invoices: one per type, with the numbers of its documents.
        /// </summary>
        private static IEnumerable<string> A(AccountOperationRow[] rows)
        {
            return rows.GroupBy(r => r.OperType).Select(g =>
                "OperType = " + g.Key + " AND Acct IN (" + string.Join(", ", g.Select(r => r.Acct).Distinct()) + ")");
        }

        /// <summary>
        /// Writes what each item (and lot) of each location held on the date, less what the kept
        /// history already gives, as opening-balance movements just before the date.
        /// </summary>
        private void A(DateTime selectedDate, List<GoodLotRow> items, int[] locations, Action<double> progressIncrement, Action<string> displayMessage)
        {
            string motive = Translator.GetString("Opening balance");
            foreach (GoodLotRow item in items.Where(i => Math.Abs(i.QttyToDate) > 0.0005 && locations.Contains((int) i.Location)))
            {
                progressIncrement(95);
                provider.ExecuteNonQuery("INSERT INTO operations (OperType, Acct, ObjectID, GoodID, Qtty, Sign, PriceIn, Date, Lot, LotID, Note, UserRealTime) " +
                    "VALUES (@type, 0, @loc, @item, @qtty, @sign, @price, datetime(@date, '-1 second'), @lot, @lotid, @note, @now)",
                    new DbParam("type", OperationType.AdminRevision), new DbParam("loc", (long) item.Location), new DbParam("item", item.GoodID),
                    new DbParam("qtty", Math.Abs(item.QttyToDate)), new DbParam("sign", Math.Sign(item.QttyToDate)), new DbParam("price", item.PriceIn),
                    new DbParam("date", selectedDate), new DbParam("lot", item.Lot ?? string.Empty), new DbParam("lotid", item.LotId),
                    new DbParam("note", motive), new DbParam("now", BusinessDomain.Now));
            }
        }
    }
}
