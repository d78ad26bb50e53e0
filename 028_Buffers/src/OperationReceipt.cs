/*
 * Builds a printable receipt from a purchase return. The constructor copies header data, recipient
 * and supplier from the operation. It splits the amount into net total and total with VAT
 * according to the VAT-included setting. It then adds one numbered receipt line per detail and
 * sums the detail quantities into a formatted total.
 */
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using App.Text;
using System;
using System.Linq;
using System.Text;

namespace Buffers
{
    public class OperationReceipt : Receipt
    {
        /// <summary>
        /// Static, so every instance shares one quantity selector once the first purchase-return
        /// receipt has been built.
        /// </summary>
        private static Func<PurchaseReturnDetail, double> FuncTotalQuantity;
        public override string Name => Translator.GetString(StringTable.GetString84(), null);
        public override string FormName => StringTable.GetString85();
        public override PriceType TotalsPriceType => PriceType.SellPrice;

        public OperationReceipt()
        {
            ReceiptSubTitle = Translator.GetString(StringTable.GetString86(), null);
        }

        public OperationReceipt(PurchaseReturn op) : this()
        {
            ReceiptDate = BusinessDomain.GetFormattedDate(op.Date);
            ReceiptNumber = op.FormattedOperationNumber;
            Note = op.Note;
            FillRecipient(op.PartnerId);
            FillSupplier();
            Location = op.Location;
            Vat = op.VAT;

            // When prices already include VAT, op.Total is the gross amount, so the net total is
            // found by subtracting VAT. For example, op.Total 120 with VAT 20 gives Total 100 and
            // TotalPlusVat 120. Otherwise op.Total is already net.
            if (BusinessDomain.AppConfiguration.VATIncluded)
            {
                Total = op.Total - Vat;
                TotalPlusVat = op.Total;
            }
            else
            {
                Total = op.Total;
                TotalPlusVat = op.TotalPlusVAT;
            }

            // Receipt lines are numbered from 1 in the order the details are listed.
            int detailNumber = 1;
            foreach (PurchaseReturnDetail detail in op.Details)
            {
                ReceiptDetails.Add(new ReceiptDetail(detailNumber++, detail, true));
            }
            // The delegate is created at most once, stored in QuantitySelectors and then reused.
            // Later receipts skip this block.
            if (FuncTotalQuantity == null)
            {
                FuncTotalQuantity = QuantitySelectors.QuantitySelector ??= new Func<PurchaseReturnDetail, double>(GetQuantity);
            }
            // With no details the sum is 0, so TotalQuantity is the formatted zero.
            TotalQuantity = Warehouse.Business.Entities.Quantity.ToString(Enumerable.Sum<PurchaseReturnDetail>(op.Details, FuncTotalQuantity));
        }
        /// <summary>
        /// Selector used by the quantity sum; it returns the detail's raw quantity.
        /// </summary>
        public static double GetQuantity(PurchaseReturnDetail z)
        {
            return z.Quantity;
        }

        /// <summary>
        /// Holds the shared selector that the constructor fills on first use.
        /// </summary>
        private static class QuantitySelectors
        {
            public static Func<PurchaseReturnDetail, double> QuantitySelector;
        }
    }
}
