/*
 * Builds a return document from a recent sale. The user first picks a sale, then picks lines and
 * quantities in a dialog that receives the quantities already returned. The chosen lines become
 * return details priced through the given price group. Each return is tied to its sale by the note
 * from BuildNote, which LoadQuantities passes to its query together with the operation type.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Warehouse.Business;
using App.Text;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Data;


namespace Retail.Sales
{
    public static class SaleCopyHelper
    {
        public const int RecentDays = 3;

        /// <summary>
        /// Creates a return document from a chosen recent sale
        /// </summary>
        /// <param name="priceGroup">Price group</param>
        /// <returns>Created document</returns>
        public static SaleReturn CreateReturn(Operation operation, PriceGroup priceGroup)
        {
            // Cancelling either the sale choice or the line dialog returns null, so callers must
            // handle a missing document.
            var recentSale = new RecentSalesChooser().ChooseElement();
            if (recentSale == null)
            {
                return null;
            }

            recentSale.LoadDetails();

            var itemQuantities = new SaleLinesDialog(recentSale, LoadQuantities(recentSale)).GetSelectedLines();
            if (itemQuantities == null || itemQuantities.Count == 0)
            {
                return null;
            }

            return CreateReturn(operation, recentSale, itemQuantities, priceGroup);
        }

        public static string BuildNote(Sale recentSale)
        {
            // The note is a translated prefix followed by the sale id. It must stay identical in
            // both places it is used, or earlier returns stop matching their sale.
            return Translator.GetString(TextTable.GetString30()) + recentSale.Id.ToString();
        }

        public static Dictionary<long, double> LoadQuantities(Sale sale)
        {
            var processedItems = new Dictionary<long, double>();

            try
            {
                using(IDataReader reader = BusinessDomain.DataAccessProvider.ExecuteReader(TextTable.GetString31(),
                    new DbParam(TextTable.GetString32(), (int)OperationType.WorkOrderExecution),
                    new DbParam(TextTable.GetString33(), BuildNote(sale))))
                {
                    while(reader.Read())
                    {
                        if(!reader.IsDBNull(0) && !reader.IsDBNull(1))
                        {
                            // Rows with a null in either column are skipped; when an item id
                            // repeats, its last value is kept.
                            processedItems[Convert.ToInt64(reader[0])] = Convert.ToDouble(reader[1]);
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // A failing query is logged and whatever was read so far is returned, so the
                // dialog then sees fewer or no prior quantities.
                ErrorHandling.LogException(ex, ErrorSeverity.Error);
            }

            return processedItems;
        }

        private static SaleReturn CreateReturn(Operation operation, Sale recentSale, IEnumerable<KeyValuePair<SaleDetail, double>> itemQuantities, PriceGroup priceGroup)
        {
            var result = new SaleReturn();
            // Populate runs first and the type, partner and note are assigned afterwards, so the
            // assigned values are the ones kept.
            result.Populate(operation);
            result.OperationType = OperationType.WorkOrderExecution;
            result.PartnerId = recentSale.PartnerId;
            result.PartnerName = recentSale.PartnerName;

            result.Note = BuildNote(recentSale);

            foreach(KeyValuePair<SaleDetail, double> item in itemQuantities)
            {
                var recentSaleDetail = item.Key;
                var originalItem = Item.GetById(recentSaleDetail.ItemId);

                if(originalItem == null)
                {
                    // A line whose item no longer exists aborts the whole return with this
                    // exception.
                    throw new InvalidOperationException(string.Format(Translator.GetString(TextTable.GetString34()), recentSaleDetail.ItemName));
                }

                SaleReturnDetail detail = result.AddNewDetail() as SaleReturnDetail;
                detail.ItemName = recentSaleDetail.ItemName;
                detail.ItemEvaluate(originalItem, priceGroup, false);
                detail.Quantity = item.Value;
                detail.OriginalPriceOutEvaluate(recentSaleDetail.OriginalPriceOut);

                // Only discounts above 0.0001 are copied and marked manual; a discount of 0.00005
                // leaves the line without one.
                if(recentSaleDetail.Discount > 0.0001)
                {
                    detail.ManualDiscount = true;
                    detail.DiscountEvaluate(recentSaleDetail.Discount);
                }
            }

            return result;
        }
    }
}
