using System;
using System.Collections.Generic;
using System.Text;
using App.Text;
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Devices;
using Warehouse.Data;
using Warehouse.Hardware;
using Warehouse.Hardware.Drivers;

namespace DeviceDrivers
{
    /// <summary>
    /// Printer driver with no physical connector; receipts are built as delimited text and written
    /// to the internal log.
    /// </summary>
    [Extension("/Warehouse/Business/Drivers")]
    public class ReceiptPrinterDriver : CashReceiptPrinterBase<EmptyDeviceConnector>, IAddinDriver
    {
        /// <summary>
        /// Logical address for cash receipt
        /// </summary>
        private int LogicalAddress { get; set; }

        /// <summary>
        /// Current sum of products on receipt
        /// </summary>
        protected double Balance;

        protected bool KitchenReceipt;

        /// <summary>
        /// Field separator placed between the parts of each receipt line.
        /// </summary>
        private readonly string printSeparator = $"{(char)0x01}";
        private readonly string printNewLine = $"{(char)0x0d}{(char)0x0a}";
        private readonly ReceiptPrinter receipt = new ReceiptPrinter(false);

        /// <summary>
        /// Set by PrintKeyValueNonFiscal; when set, CloseNonFiscal prints only the key-value block
        /// and not the items.
        /// </summary>
        private bool keyValuePair;

        private List<DeviceCommands> deviceCommands;

        /// <summary>
        /// Built once and cached, so the added commands are not duplicated on later calls.
        /// </summary>
        public override List<DeviceCommands> SupportedCommands
        {
            get
            {
                if (deviceCommands != null)
                {
                    return deviceCommands;
                }

                deviceCommands = base.SupportedCommands;

                deviceCommands.Add(DeviceCommands.OpenNonFiscal);
                deviceCommands.Add(DeviceCommands.CloseNonFiscal);
                deviceCommands.Add(DeviceCommands.PrintItemNonFiscal);
                deviceCommands.Add(DeviceCommands.PrintModItemNonFiscal);
                deviceCommands.Add(DeviceCommands.PrintTitleNonFiscal);
                deviceCommands.Add(DeviceCommands.PrintTextNonFiscal);
                deviceCommands.Add(DeviceCommands.PrintKeyValueNonFiscal);
                deviceCommands.Add(DeviceCommands.SetPaymentMethodName);
                deviceCommands.Add(DeviceCommands.SetReceiptCode);
                deviceCommands.Add(DeviceCommands.SetPartner);
                deviceCommands.Add(DeviceCommands.SetOperator);
                deviceCommands.Add(DeviceCommands.SetLocation);

                deviceCommands.Add(DeviceCommands.OpenFiscal);
                deviceCommands.Add(DeviceCommands.PayFiscal);
                deviceCommands.Add(DeviceCommands.CloseFiscal);
                deviceCommands.Add(DeviceCommands.PrintTextFiscal);
                deviceCommands.Add(DeviceCommands.PrintItemFiscal);

                return deviceCommands;
            }
        }

        public override SerializableDictionary<string, object> GetAttributes()
        {
            var dictionary = new SerializableDictionary<string, object>();
            dictionary.Add(StringTable.StringEntry118(), true);
            dictionary.Add(StringTable.StringEntry119(), StringTable.StringEntry120());
            dictionary.Add(StringTable.StringEntry113(), false);
            return dictionary;
        }

        public override DeviceInfo[] GetSupportedDevices()
        {
            return new DeviceInfo[] { new DeviceInfo(StringTable.StringEntry121(), StringTable.StringEntry122()) };
        }

        public override void Connect(ConnectParametersCollection args)
        {
            // The logical address must be a numeric string; a missing or non-numeric value aborts
            // the connect. A missing key or a non-string value can fail on the cast before
            // TryParse runs.
            if (!int.TryParse((string)args[ConnectParameters.LogicalAddress], out int logicalAddress))
            {
                throw new HardwareErrorException(new Exception());
            }

            LogicalAddress = logicalAddress;

            // Initialize runs before base.Connect, so setup finishes before the base class marks
            // the device connected.
            Initialize();

            base.Connect(args);
        }

        /// <summary>
        /// Gets the cash receipt printer status
        /// </summary>
        public override void GetStatus()
        {
        }

        /// <summary>
        /// Prints a title on non-fiscal receipt
        /// </summary>
        /// <param name="title">The title to print</param>
        public override void PrintTitleNonFiscal(string title)
        {
        }

        /// <summary>
        /// Prints a text row on the fiscal receipt
        /// </summary>
        /// <param name="row">The text to print</param>
        public override void PrintTextFiscal(string row)
        {
        }

        /// <summary>
        /// Stores a key-value pair for the non-fiscal receipt
        /// </summary>
        /// <param name="key">Key to print</param>
        /// <param name="value">Value to print</param>
        /// <param name="tag">Colored printer tag for red color printing</param>
        public override void PrintKeyValueNonFiscal(string key, string value, string tag)
        {
            receipt.keyValues.Add(new KeyValuePair<string, string>(key, value));
            keyValuePair = true;
        }

        /// <summary>
        /// Stores the payment method and returns its name
        /// </summary>
        /// <param name="method">Payment method</param>
        /// <param name="name">Name of the payment method</param>
        public override void GetPaymentName(Warehouse.Data.BasePaymentType method, out string name)
        {
            // Stores the method for the receipt and also returns the enum name as the display
            // name.
            receipt.PaymentMethod = (int)method;
            name = method.ToString();
        }

        public override void SetReceiptCode(string code)
        {
            receipt.ReceiptCode = code;
        }

        /// <summary>
        /// Sets the operator name (User name)
        /// </summary>
        /// <param name="operatorName">Operator name</param>
        public override void SetOperator(string operatorName)
        {
            receipt.Operator = operatorName;
        }

        /// <summary>
        /// Sets the partner of the receipt
        /// </summary>
        /// <param name="partner">Partner of the receipt</param>
        public override void SetPartner(Partner partner)
        {
            receipt.Partner = partner;
        }

        /// <summary>
        /// Sets the location name
        /// </summary>
        /// <param name="name">Location name</param>
        public override void SetLocation(string name)
        {
            receipt.Location = name;
        }

        /// <summary>
        /// Open non fiscal receipt
        /// </summary>
        public override void OpenNonFiscal(bool isKitchenReceipt)
        {
            KitchenReceipt = isKitchenReceipt;
        }

        /// <summary>
        /// Adds one item on non fiscal receipt with no modify options
        /// </summary>
        /// <param name="itemCode">Gtin</param>
        /// <param name="itemName">Item name</param>
        /// <param name="quantity">Printing quantity</param>
        /// <param name="taxGroup">Tax group as returned by printer</param>
        public override void AddItemNonFiscal(string itemCode, string itemName, double quantity, string quantityKind,
            double vipPrice, double itemPrice, double discount, long docType, FiscalPrinterTaxGroup taxGroup,
            string[] options)
        {
            // Forwards the same options array as both deleted and added modifiers; only the added
            // ones are printed.
            AddModifiedItemNonFiscal(itemCode, itemName, 0, quantity, quantityKind, vipPrice, itemPrice, discount,
                taxGroup, options, options);
        }

        public override void AddModifiedItemNonFiscal(string itemCode, string itemName, double itemNumber,
            double quantity, string quantityKind, double vipPrice, double itemPrice, double discount, FiscalPrinterTaxGroup taxGroup,
            string[] deletedModifiers, string[] addedModifiers)
        {
            // Throws inside the format call below if the code or name is not in the cache, because
            // the results are dereferenced without checks.
            var item = Warehouse.Business.Entities.Item.Cache.GetByCode(itemCode);
            var options = StringTable.StringEntry17();
            string option;
            var separator = true;

            foreach (var modifier in addedModifiers)
            {
                // The first modifier is cleaned with one replacement, and every later modifier
                // with another.
                if (separator)
                {
                    option = modifier.Replace(StringTable.StringEntry123(), StringTable.StringEntry17());
                    options += option;
                    separator = false;
                }
                else
                {
                    options += modifier.Replace(StringTable.StringEntry124(), StringTable.StringEntry125());
                }
            }

            var sb = new StringBuilder();
            sb.AppendFormat(StringTable.StringEntry126(),
                            printSeparator,
                            Warehouse.Business.Entities.Item.Cache.GetByName(itemName).Name2,
                            String.IsNullOrEmpty(options) ? StringTable.StringEntry127() : options,
                            quantity,
                            vipPrice,
                            ItemsGroup.Cache.GetById(item.GroupId).Code,
                            printNewLine);
            receipt.ItemList.Add(sb.ToString());
            // Rounded after each item, so the total is a sum of rounded values. For example 2.5 ×
            // 1.333 gives 3.3325, which rounds to about 3.33 before the next item is added.
            Balance = Currency.Round(Balance + vipPrice * quantity);
        }

        /// <summary>
        /// Close non fiscal receipt
        /// </summary>
        public override void CloseNonFiscal()
        {
            var sb = new StringBuilder();

            if (keyValuePair)
            {
                // The key-value receipt header always uses partner 1 from the cache, not the
                // partner set on this receipt.
                sb.AppendFormat(StringTable.StringEntry128(), LogicalAddress, printSeparator,
                    Partner.Cache.GetById(1).Name, printNewLine);

                foreach (var kvp in this.receipt.keyValues)
                {
                    sb.AppendFormat(StringTable.StringEntry129(), printSeparator, kvp.Key, kvp.Value, printNewLine);
                }
            }
            else
            {
                // Throws if SetPartner was never called, since receipt.Partner is dereferenced
                // without a check.
                sb.AppendFormat(StringTable.StringEntry130(), LogicalAddress, printSeparator, receipt.Partner.Name2, printNewLine);
                sb.AppendFormat(StringTable.StringEntry131(), printSeparator, receipt.Operator, printNewLine);
                sb.AppendFormat(StringTable.StringEntry132(), printSeparator, receipt.Location, printNewLine);
                sb.AppendFormat(StringTable.StringEntry133(), printSeparator, KitchenReceipt ? StringTable.StringEntry135() : StringTable.StringEntry134(), printNewLine);

                // With PrintTotalOnly set, the item lines are left out but the total is still
                // printed.
                if (!base.PrintTotalOnly)
                {
                    foreach (var line in receipt.ItemList)
                    {
                        sb.Append(line);
                    }
                }

                sb.AppendFormat(StringTable.StringEntry136(), printSeparator, Balance, printNewLine);
            }

            // Output goes only to the internal log; nothing is sent to a device.
            InternalLogEntry.AddNew(sb.ToString());

            // The totals, items and key-value state are reset after each receipt. The partner,
            // operator, location and code stay set for the next one.
            Balance = 0.0;
            receipt.ItemList.Clear();
            receipt.keyValues.Clear();
            keyValuePair = false;
        }

        /// <summary>
        /// Open fiscal receipt
        /// </summary>
        public override void OpenFiscal()
        {
            receipt.IsFiscal = true;
        }

        /// <summary>
        /// Adds one item on fiscal receipt
        /// </summary>
        /// <param name="itemCode">Gtin</param>
        /// <param name="itemName">Item name</param>
        /// <param name="quantity">Quantity to print</param>
        /// <param name="discount">Discount percent</param>
        /// <param name="vipPrice">Amount that VIP card owner should pay (with discount)</param>
        /// <param name="itemPrice">Item price, this includes item discount and partner discount</param>
        public override void AddItem(string itemCode, string itemName, double quantity, string quantityKind, double vipPrice,
            double itemPrice, double discount, FiscalPrinterTaxGroup taxGroup)
        {
            // Only the balance changes; fiscal items are not added to the item list.
            Balance = Currency.Round(Balance + vipPrice * quantity);
        }

        /// <summary>
        /// Adds an amount together with its percentage surcharge to the balance
        /// </summary>
        /// <param name="amount">Amount per unit</param>
        /// <param name="itemSum">Multiplier of the amount</param>
        /// <param name="discount">Surcharge percent</param>
        protected void AddAmountWithTax(double amount, double itemSum, double discount)
        {
            // The name says discount, but this value is amount times itemSum. The discount percent
            // is then added on top. For example 10 × 2 at 5 gives 20 + 1 = 21.
            double realDiscount = itemSum * amount;
            Balance = Math.Round(Balance + realDiscount + (realDiscount * (discount / 100)), 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Records the whole current balance as a cash payment.
        /// </summary>
        protected void PayBalance()
        {
            Payment(Balance, BasePaymentType.Cash, string.Empty, StringTable.StringEntry17());
        }

        /// <summary>
        /// Stores the payment method on fiscal receipt
        /// </summary>
        /// <param name="amountPaid">Amount paid by given payment method</param>
        /// <param name="tipType">Type of payment</param>
        /// <param name="tipName">Name of the payment method</param>
        public override void Payment(double amountPaid, BasePaymentType tipType, string tipName, string paymentName = "", double exchangeRate = 0)
        {
            receipt.PaymentMethod = (int)tipType;
            receipt.AmountPaid = amountPaid;
        }

        protected virtual string GetPaymentCode(BasePaymentType type)
        {
            switch (type)
            {
                case BasePaymentType.Cash: break;
                case BasePaymentType.Check: return StringTable.StringEntry137();
                case BasePaymentType.Card: return StringTable.StringEntry138();
                case BasePaymentType.Reimbursement: return StringTable.StringEntry139();
                case BasePaymentType.Text: break;
            }

            // Cash, Text and any unlisted type fall through to the default code.
            return StringTable.StringEntry140();
        }

        /// <summary>
        /// Writes the closing line of the fiscal receipt to the internal log
        /// </summary>
        public override void CloseFiscal()
        {
            var sb = new StringBuilder();

            // The operator number comes from the logged-in user, not from the SetOperator name.
            sb.AppendFormat(StringTable.StringEntry141(),
                printSeparator,
                LogicalAddress,
                StringTable.StringEntry135(),
                receipt.ReceiptCode,
                2,
                receipt.PaymentMethod,
                BusinessDomain.LoggedUser.Id,   // Operator number
                StringTable.StringEntry127(),
                StringTable.StringEntry127(),
                StringTable.StringEntry134());

            InternalLogEntry.AddNew(sb.ToString());
            Balance = 0.0;
        }

        protected virtual string GetTaxGroupCode(FiscalPrinterTaxGroup group)
        {
            switch (group)
            {
                case FiscalPrinterTaxGroup.A: return StringTable.StringEntry142();
                case FiscalPrinterTaxGroup.B: return StringTable.StringEntry143();
                case FiscalPrinterTaxGroup.C: return StringTable.StringEntry144();
                case FiscalPrinterTaxGroup.D: return StringTable.StringEntry145();
                // Unknown tax groups map to the same code as group B.
                default: return StringTable.StringEntry143();
            }
        }
    }
}
