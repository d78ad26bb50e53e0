/*
 * Collects a non-fiscal receipt in memory and then prints it line by line over the device
 * connection. OpenNonFiscal replaces the receipt document. The title, operator, partner, location
 * and item calls then fill its header lines, detail lines, item records and running totals.
 * CloseNonFiscal picks the header and footer text from the header and footer fields, a kitchen
 * template file or built-in lines, expands each line against the document, and sends it as a text
 * message before sending a translated command sequence. The fields header, footer, detailsText and
 * isKeyValuePair persist across these calls and decide which layout CloseNonFiscal uses.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using App.Text;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Business.Entities;
using Warehouse.Data;
using Warehouse.Hardware.Drivers;

namespace DeviceDrivers;

/// <summary>
/// T0 is the connector type and must derive from DeviceConnector and have a parameterless
/// constructor.
/// </summary>
public abstract class NonFiscalReceiptPrinter<T0> : ICLPrinterBase<T0>
    where T0 : DeviceConnector, new()
{
    /// <summary>
    /// When set, CloseNonFiscal takes the location name from location id 1, prints a title-based
    /// header and a fixed footer, and always prints detail lines rather than the detailsText
    /// template. CloseNonFiscal resets it to false unless the header is null.
    /// </summary>
    protected bool isKeyValuePair;
    
    /// <summary>
    /// A null header makes CloseNonFiscal skip all of its own printing. A blank header selects
    /// built-in company lines. Any other text is split on '\n' and each line is expanded as a
    /// template. PrintTitleNonFiscal replaces null with a table entry.
    /// </summary>
    public string header;
    
    /// <summary>
    /// A blank footer selects built-in footer lines. Any other text is split on '\n' and expanded
    /// line by line.
    /// </summary>
    public string footer;
    
    /// <summary>
    /// When not blank, AddItemNonFiscal adds no detail lines, and CloseNonFiscal expands this
    /// template once per recorded item. Kitchen and key-value receipts still use the detail lines.
    /// </summary>
    public string detailsText;
    
    /// <summary>
    /// OpenNonFiscal replaces this object, so values set on it before opening are discarded.
    /// </summary>
    protected ReceiptPrinter receiptDocument = new ReceiptPrinter(false);

    /// <summary>
    /// All eight font commands and the paper-cut command get the same table entry.
    /// </summary>
    public NonFiscalReceiptPrinter() : base()
    {
        this.receiptDocument.CmdFontA = StringTable.StringEntry16();
        this.receiptDocument.CmdFontB = StringTable.StringEntry16();
        this.receiptDocument.CmdFontC = StringTable.StringEntry16();
        this.receiptDocument.CmdFontD = StringTable.StringEntry16();
        this.receiptDocument.CmdFontE = StringTable.StringEntry16();
        this.receiptDocument.CmdFontF = StringTable.StringEntry16();
        this.receiptDocument.CmdFontG = StringTable.StringEntry16();
        this.receiptDocument.CmdFontH = StringTable.StringEntry16();
        this.receiptDocument.CmdPaperCut = StringTable.StringEntry16();
    }

    public override void PrintTextNonFiscal(String text)
    {
        // The text is aligned to the non-fiscal line width before the empty check. An empty result
        // is swapped for a table entry, so a line is still sent.
        text = DriverBase.GetAlignedString(text, this.NonFiscalTextCharsPerLine, DriverBase.TextAlign.Left);
        if (String.IsNullOrEmpty(text))
        {
            text = StringTable.StringEntry127();
        }
        text = text.Replace(StringTable.StringEntry206(), String.Empty);
        // Message 42 carries one printed text line, encoded by GetTextBytes.
        this.SendMessage(42, this.GetTextBytes(text));
    }

    /// <summary>
    /// The title is always stored on the document. Header lines are built here only when the header
    /// text is blank, because any other header is printed from the header field in CloseNonFiscal.
    /// </summary>
    public override void PrintTitleNonFiscal(String title)
    {
        this.receiptDocument.Title = title;
        // This runs before the blank check, so a null header turns non-null and no longer makes
        // CloseNonFiscal skip its own printing.
        if (this.header == null)
        {
            this.header = StringTable.StringEntry16();
        }
        if (!String.IsNullOrWhiteSpace(this.header))
        {
            return;
        }
        this.receiptDocument.HeaderLines.Add(Str.AlignCenter(title, this.NonFiscalTextCharsPerLine));
        var today = BusinessDomain.GetFormattedDate(BusinessDomain.Today);
        var time = BusinessDomain.Now.ToString(StringTable.StringEntry306());
        // The date is left-aligned and the time right-aligned on one line. For example, with a
        // width of 46 and a 5-character time, the date is padded to 41 so that the time ends at
        // column 46.
        this.receiptDocument.HeaderLines.Add($"{today.PadRight(this.NonFiscalTextCharsPerLine - time.Length)}{time}");
        this.receiptDocument.HeaderLines.Add(StringTable.StringEntry396().PadRight(this.NonFiscalTextCharsPerLine));
    }

    public override void OpenNonFiscal(Boolean isKitchenReceipt)
    {
        // The base class is opened before the document is replaced, and the new document takes the
        // current line width.
        base.OpenNonFiscal(isKitchenReceipt);
        this.receiptDocument = new ReceiptPrinter(false);
        this.receiptDocument.IsKitchenReceipt = isKitchenReceipt;
        this.receiptDocument.IsFiscal = false;
        this.receiptDocument.NonFiscalTextCharsPerLine = this.NonFiscalTextCharsPerLine;
        // The document is marked non-fiscal, yet IsFiscalPrinter is still set to true.
        this.receiptDocument.IsFiscalPrinter = true;
        if (!isKitchenReceipt)
        {
            return;
        }
        // The kitchen counter and table list are touched only for kitchen receipts.
        this.receiptDocument.KitchenCounter++;
        this.receiptDocument.KitchenTables.Clear();
    }

    public override void SetOperator(String op)
    {
        // The operator is looked up by name. If no user is found, every operator field keeps its
        // earlier value, including the name.
        var user = User.Cache.GetByName2(op, OperationType.Any);
        if (user == null)
        {
            return;
        }
        this.receiptDocument.OperatorCode = user.Code;
        this.receiptDocument.OperatorGroup = user.GroupName;
        this.receiptDocument.Operator = op;
    }

    public override void SetPartner(Partner partner)
    {
        this.receiptDocument.Partner = partner;
    }

    public override void SetLocation(String sectionName)
    {
        this.receiptDocument.Location = sectionName;
    }

    public override void PrintBarcode(GeneratedBarcodeType type, String qrCode, Boolean extendedTextPrinting)
    {
        // The payload is the numeric barcode type, the code and the constant 5, each followed by
        // the same separator entry. It is sent as message 0b1010100 (84).
        var text = new StringBuilder();
        text.Append((Int32)type);
        text.Append(StringTable.StringEntry247());
        text.Append(qrCode);
        text.Append(StringTable.StringEntry247());
        text.Append(5);
        text.Append(StringTable.StringEntry247());
        this.SendMessage(0b1010100, this.GetTextBytes(text.ToString()));
    }

    public override void AddItemNonFiscal(String code, String name, Double quantity, String measureUnit, Double unitPrice, Double vatPercent, Double discountPercent, Int64 discountPriceInfoId, FiscalPrinterTaxGroup taxGroup, String[] modifiers)
    {
        // Kitchen items go through the change printer with an old quantity of 0. The modifiers are
        // passed as the options too, because that branch prints only options.
        if (this.receiptDocument.IsKitchenReceipt)
        {
            this.AddModifiedItemNonFiscal(code, name, 0, quantity, measureUnit, unitPrice, vatPercent, discountPercent, taxGroup, modifiers, modifiers);
            return;
        }
        // The item count uses the quantity before rounding.
        this.receiptDocument.ItemsQtty += quantity;
        unitPrice = Currency.Round(unitPrice);
        quantity = Quantity.Round(quantity);
        name = Str.Trim(name, this.NonFiscalTextCharsPerLine);
        var quantityText = Quantity.ToString(quantity);
        var unitPriceText = Currency.ToString(unitPrice);
        var totalPriceText = Currency.ToString(quantity * unitPrice);
        // The detail text falls back to shorter forms until it fits the line width. First it drops
        // the separator layout of the format, then the unit price, and finally it keeps only the
        // total price.
        var details = String.Format(StringTable.StringEntry397(), quantityText, unitPriceText, totalPriceText);
        if (details.Length > this.NonFiscalTextCharsPerLine)
        {
            details = $"{quantityText}{StringTable.StringEntry361()}{unitPriceText}{StringTable.StringEntry127()}{totalPriceText}";
            if (details.Length > this.NonFiscalTextCharsPerLine)
            {
                details = $"{quantityText}{StringTable.StringEntry127()}{totalPriceText}";
                if (details.Length > this.NonFiscalTextCharsPerLine)
                {
                    details = (totalPriceText ?? StringTable.StringEntry16());
                }
            }
        }
        Double discountTotal;
        if (String.IsNullOrWhiteSpace(this.detailsText))
        {
            // The name and details share one line only if they fit with one space between them.
            // For example, at width 46 a 30-character name and 20-character details need 51, so
            // the details go on a second, right-aligned line. A 20-character name with the same
            // details gives 41, so the name is padded to 26.
            if ((name.Length + details.Length) + 1 > this.NonFiscalTextCharsPerLine)
            {
                this.receiptDocument.DetailsLines.Add(name);
                this.receiptDocument.DetailsLines.Add(details.PadLeft(this.NonFiscalTextCharsPerLine));
            }
            else
            {
                this.receiptDocument.DetailsLines.Add($"{name.PadRight(this.NonFiscalTextCharsPerLine - details.Length)}{details}");
            }
            // Percentages within 0.00001 of zero count as no discount. For example, a price of 10
            // at 15% with quantity 2 gives a discount total of 3.
            if (Math.Abs(discountPercent) > 0.00001)
            {
                discountTotal = ((unitPrice * discountPercent) / 100) * quantity;
                var temp = Currency.Round(discountTotal);
                // A negative percentage is shown by its absolute value, while the amount shown
                // keeps the sign of the computed total. Only the displayed amount is rounded, not
                // discountTotal.
                var value = discountPercent > 0 ? $"{Percent.ToString(discountPercent)}{StringTable.StringEntry127()}{Translator.GetString(StringTable.StringEntry363())}{StringTable.StringEntry398()}{Currency.ToString(temp)}" : $"{Percent.ToString(-discountPercent)}{StringTable.StringEntry127()}{Translator.GetString(StringTable.StringEntry363())}{StringTable.StringEntry398()}{Currency.ToString(temp)}";
                this.receiptDocument.DetailsLines.Add(DriverBase.GetAlignedString(value, this.NonFiscalTextCharsPerLine, DriverBase.TextAlign.Right));
            }
            else
            {
                discountTotal = 0;
            }
        }
        else if (Math.Abs(discountPercent) > 0.00001)
        {
            discountTotal = unitPrice * discountPercent / 100 * quantity;
        }
        else
        {
            discountTotal = 0;
        }
        // ItemPrice is the discounted unit price: 10 at 15% gives 8.5.
        var item = new ItemData
        {
            ItemName = name,
            ItemPrice = unitPrice - (unitPrice * discountPercent) / 100,
            ItemPriceFull = unitPrice,
            ItemCode = code,
            ItemQtty = quantity
        };
        item.ItemTotal = quantity * item.ItemPrice;
        item.ItemTotalFull = quantity * item.ItemPriceFull;
        // The net amount removes VAT from the gross. For example, 8.5 × 2 = 17 at 20% VAT gives 17
        // / 120 × 100 ≈ 14.1667.
        item.ItemTotalNet = ((item.ItemPrice * quantity) / ((100 + vatPercent))) * 100;
        item.ItemVATPercent = vatPercent;
        item.ItemVATCode = taxGroup.ToString();
        item.ItemDiscountTotal = discountTotal;
        item.ItemDiscountPercent = discountPercent;
        item.ItemMeasUnit = measureUnit;
        this.receiptDocument.ItemsDetails.Add(item);
        // The key for the tax group is created with 0 first, so the += below always finds it.
        if (!this.receiptDocument.VatInfo.ContainsKey(item.ItemVATCode))
        {
            this.receiptDocument.VatInfo.Add(item.ItemVATCode, 0);
        }
        // This adds the VAT share, gross minus net, to the tax group's total: in the example, 17 −
        // 14.1667 ≈ 2.8333.
        this.receiptDocument.VatInfo[item.ItemVATCode] += item.ItemTotal - ((item.ItemPrice * quantity) / ((100 + vatPercent))) * 100;
        // The discount, net and full totals add up unrounded values, unlike Total below.
        this.receiptDocument.TotalDiscount += discountTotal;
        this.receiptDocument.TotalNet += item.ItemTotalNet;
        this.receiptDocument.TotalFull += item.ItemTotalFull;
        // The total uses the undiscounted price minus the discount total, and is rounded on every
        // item so that it stays at currency precision.
        this.receiptDocument.Total = Currency.Round(this.receiptDocument.Total + unitPrice * quantity - discountTotal);
    }

    public override void AddModifiedItemNonFiscal(String code, String name, Double oldQuantity, Double quantity, String measureUnit, Double unitPrice, Double vatPercent, Double discountPercent, FiscalPrinterTaxGroup taxGroup, String[] modifiers, String[] options)
    {
        // str2 is the upper-case name line, str3 a translated heading, and str4 and str5 prefixed
        // upper-case translated labels. The labels serve both as quantity-change lines and as
        // headings above the modifier and option lists.
        var str2 = $"{name.ToUpperInvariant()}{StringTable.StringEntry127()}";
        var str3 = Translator.GetString(StringTable.StringEntry315());
        var str4 = $"{StringTable.StringEntry318()}{Translator.GetString(StringTable.StringEntry399()).ToUpperInvariant()}";
        var str5 = $"{StringTable.StringEntry318()}{Translator.GetString(StringTable.StringEntry400()).ToUpperInvariant()}";
        // A non-zero old quantity marks a change to an item that already exists, and the whole
        // change block is printed. A zero old quantity prints the quantity followed by the name,
        // then the options.
        if (Math.Abs(oldQuantity) > 0.000001)
        {
            // The name is padded by the length of the old quantity text, and then the new quantity
            // is appended.
            str2 = str2.PadRight(this.NonFiscalTextCharsPerLine - Quantity.ToString(oldQuantity).Length) + Quantity.ToString(quantity);
            this.receiptDocument.DetailsLines.Add(str3);
            this.receiptDocument.DetailsLines.Add(str2);
            // The two quantity lines are added only when the old and new quantity differ by more
            // than 0.000001.
            if (Math.Abs(oldQuantity - quantity) > 0.000001)
            {
                this.receiptDocument.DetailsLines.Add($"{str4}{StringTable.StringEntry127()}{oldQuantity}{StringTable.StringEntry127()}{measureUnit}");
                this.receiptDocument.DetailsLines.Add($"{str5}{StringTable.StringEntry127()}{quantity}{StringTable.StringEntry127()}{measureUnit}");
            }
            if (modifiers.Length != 0)
            {
                this.receiptDocument.DetailsLines.Add(str4);
            }
            foreach (var modifier in modifiers)
            {
                // Each entry loses its leading spaces and '>' characters and has one table entry
                // replaced by another. That same entry is then put in front before
                // UnescapeHexCodes runs, and another entry is prefixed to the result.
                this.receiptDocument.DetailsLines.Add(StringTable.StringEntry26() + ReceiptPrinter.UnescapeHexCodes(StringTable.StringEntry124() + modifier.TrimStart([' ', '>']).Replace(StringTable.StringEntry124(), StringTable.StringEntry323())));
            }
            if (options.Length != 0)
            {
                this.receiptDocument.DetailsLines.Add(str5);
            }
            foreach (var str8 in options)
            {
                this.receiptDocument.DetailsLines.Add(StringTable.StringEntry26() + ReceiptPrinter.UnescapeHexCodes(StringTable.StringEntry124() + str8.TrimStart([' ', '>']).Replace(StringTable.StringEntry124(), StringTable.StringEntry323())));
            }
        }
        else
        {
            // New items print the quantity, a separator and the name. Modifiers are not printed in
            // this branch, only options.
            str2 = Quantity.ToString(quantity) + StringTable.StringEntry324() + str2;
            this.receiptDocument.DetailsLines.Add(str2);
            foreach (var str8 in options)
            {
                this.receiptDocument.DetailsLines.Add(StringTable.StringEntry26() + ReceiptPrinter.UnescapeHexCodes(StringTable.StringEntry124() + str8.TrimStart([' ', '>']).Replace(StringTable.StringEntry124(), StringTable.StringEntry323())));
            }
        }
    }

    public override void CloseNonFiscal()
    {
        // Key-value receipts always show the location whose id is 1.
        if (this.isKeyValuePair)
        {
            this.receiptDocument.Location = Location.Cache.GetById(1L).Name2;
        }
        // Change is computed only when some amount has been paid. Otherwise the document keeps
        // whatever Change value it already had.
        if (Math.Abs(this.receiptDocument.AmountPaid) > 0.000001)
        {
            this.receiptDocument.Change = this.receiptDocument.AmountPaid - this.receiptDocument.Total;
        }
        // With a null header only the base close runs. No text or command sequence is sent, and
        // isKeyValuePair stays set.
        if (this.header == null)
        {
            base.CloseNonFiscal();
            return;
        }
        string[] lines;
        if (this.receiptDocument.IsKitchenReceipt)
        {
            var header = Translator.GetString(StringTable.StringEntry401());
            lines = null;
            // Header lines are scanned in order. A line matching the first pattern, with the
            // pattern removed, becomes the kitchen title. The first line matching the second
            // pattern whose remainder names an existing file supplies the lines to print, and the
            // scan stops there. A line naming a missing file is skipped.
            foreach (var current in this.header.Split(['\n']))
            {
                if (Regex.IsMatch(current, StringTable.StringEntry328(), RegexOptions.IgnoreCase))
                {
                    header = Regex.Replace(current, StringTable.StringEntry328(), StringTable.StringEntry16(), RegexOptions.IgnoreCase);
                }
                if (!Regex.IsMatch(current, StringTable.StringEntry333(), RegexOptions.IgnoreCase))
                {
                    continue;
                }
                var path = Regex.Replace(current, StringTable.StringEntry333(), StringTable.StringEntry16(), RegexOptions.IgnoreCase);
                if (!File.Exists(path))
                {
                    continue;
                }
                lines = File.ReadAllLines(path);
                break;
            }
            // If no template file was read, built-in kitchen lines are used with the title found
            // above.
            if (lines == null)
            {
                lines = [$"{StringTable.StringEntry318()}{header}", StringTable.StringEntry336(), $"{Translator.GetString(StringTable.StringEntry337())}{StringTable.StringEntry338()}", $"{Translator.GetString(StringTable.StringEntry339())}{StringTable.StringEntry340()}", $"{Translator.GetString(StringTable.StringEntry341())}{StringTable.StringEntry342()}"];
            }
        }
        else if (this.isKeyValuePair)
        {
            lines = [$"{StringTable.StringEntry318()}{this.receiptDocument.Title}{StringTable.StringEntry206()}", StringTable.StringEntry348(), $"{Translator.GetString(StringTable.StringEntry344())}{StringTable.StringEntry345()}"];
        }
        else if (String.IsNullOrWhiteSpace(this.header))
        {
            // The telephone line becomes empty when no telephone is set, and the blank check below
            // drops it.
            lines = [$"{StringTable.StringEntry318()}{BusinessDomain.CurrentCompany.Name}{StringTable.StringEntry206()}", $"{StringTable.StringEntry318()}{BusinessDomain.CurrentCompany.Address}{StringTable.StringEntry206()}", $"{StringTable.StringEntry318()}{BusinessDomain.CurrentCompany.Email}{StringTable.StringEntry206()}", String.IsNullOrWhiteSpace(BusinessDomain.CurrentCompany.Telephone) ? String.Empty : $"{StringTable.StringEntry318()}{Translator.GetString(StringTable.StringEntry346())}{BusinessDomain.CurrentCompany.Telephone}{StringTable.StringEntry206()}", StringTable.StringEntry347(), StringTable.StringEntry348(), $"{Translator.GetString(StringTable.StringEntry349())}{StringTable.StringEntry350()}", $"{Translator.GetString(StringTable.StringEntry341())}{StringTable.StringEntry342()}", $"{Translator.GetString(StringTable.StringEntry337())}{StringTable.StringEntry338()}", $"{Translator.GetString(StringTable.StringEntry339())}{StringTable.StringEntry340()}"];
        }
        else
        {
            lines = this.header.Split(['\n']);
        }
        // Header lines are expanded without an item. Lines that expand to blank are not printed.
        foreach (var line in lines)
        {
            var result = this.receiptDocument.ExpandTemplate(line, null);
            if (!String.IsNullOrWhiteSpace(result))
            {
                this.PrintTextNonFiscal(result);
            }
        }
        // The same separator template is printed before and after the item section.
        this.PrintTextNonFiscal(this.receiptDocument.ExpandTemplate(StringTable.StringEntry310(), null));
        // Detail lines are printed for kitchen and key-value receipts and whenever no details
        // template is set. ToArray prints a snapshot of the list.
        if (this.receiptDocument.IsKitchenReceipt || String.IsNullOrWhiteSpace(this.detailsText) || this.isKeyValuePair)
        {
            foreach (var line in this.receiptDocument.DetailsLines.ToArray())
            {
                this.PrintTextNonFiscal(this.receiptDocument.ExpandTemplate(line, null));
            }
        }
        else
        {
            foreach (var current3 in this.receiptDocument.ItemsDetails)
            {
                // Each recorded item is expanded into the details template.
                this.PrintTextNonFiscal(this.receiptDocument.ExpandTemplate(this.detailsText, current3));
            }
        }
        this.PrintTextNonFiscal(this.receiptDocument.ExpandTemplate(StringTable.StringEntry310(), null));
        String[] text;
        if (this.receiptDocument.IsKitchenReceipt)
        {
            text = [StringTable.StringEntry402()];
        }
        else if (this.isKeyValuePair)
        {
            text = [StringTable.StringEntry403()];
        }
        else if (String.IsNullOrWhiteSpace(this.footer))
        {
            if (this.receiptDocument.IsFiscal)
            {
                text = [StringTable.StringEntry404(), StringTable.StringEntry403(), StringTable.StringEntry405(), StringTable.StringEntry406(), StringTable.StringEntry407()];
            }
            else
            {
                text = [StringTable.StringEntry408(), StringTable.StringEntry403(), StringTable.StringEntry405()];
            }
        }
        else
        {
            // The appended text stays in the footer field, so it carries over to later receipts
            // printed by this instance.
            if (!Regex.IsMatch(this.footer, StringTable.StringEntry357(), RegexOptions.IgnoreCase))
            {
                this.footer += StringTable.StringEntry409();
            }
            text = this.footer.Split(['\n']);
        }
        // Unlike the header, footer lines are sent even when they expand to nothing, because
        // PrintTextNonFiscal replaces empty text with a table entry.
        foreach (var line in text)
        {
            this.PrintTextNonFiscal(this.receiptDocument.ExpandTemplate(line, null));
        }
        // The flag is cleared before the base close, so every receipt has to set it again.
        this.isKeyValuePair = false;
        base.CloseNonFiscal();
        // The closing command sequence is sent after the base class has closed the receipt.
        this.SendCommandSequence(StringTable.StringEntry410());
    }

    /// <summary>
    /// The replacements run in a fixed order, and each one works on the output of the ones before
    /// it, so reordering them can change the result. The result is split on ';' into separate
    /// commands. Consecutive or trailing separators give empty pieces, which SendCommandSequence
    /// skips.
    /// </summary>
    protected String[] TranslateCommandSequence(String data)
    {
        data = data.Replace(StringTable.StringEntry411(), StringTable.StringEntry412());
        data = data.Replace(StringTable.StringEntry413(), StringTable.StringEntry414());
        data = data.Replace(StringTable.StringEntry415(), StringTable.StringEntry416());
        data = data.Replace(StringTable.StringEntry417(), StringTable.StringEntry418());
        data = data.Replace(StringTable.StringEntry419(), StringTable.StringEntry420());
        data = data.Replace(StringTable.StringEntry421(), StringTable.StringEntry422());
        data = data.Replace(StringTable.StringEntry423(), StringTable.StringEntry424());
        data = data.Replace(StringTable.StringEntry425(), StringTable.StringEntry426());
        data = data.Replace(StringTable.StringEntry427(), StringTable.StringEntry428());
        data = data.Replace(StringTable.StringEntry429(), StringTable.StringEntry430());
        data = data.Replace(StringTable.StringEntry431(), StringTable.StringEntry432());
        data = data.Replace(StringTable.StringEntry433(), StringTable.StringEntry434());
        data = data.Replace(StringTable.StringEntry435(), StringTable.StringEntry436());
        data = data.Replace(StringTable.StringEntry437(), StringTable.StringEntry438());
        data = data.Replace(StringTable.StringEntry439(), StringTable.StringEntry440());
        data = data.Replace(StringTable.StringEntry441(), StringTable.StringEntry442());
        data = data.Replace(StringTable.StringEntry443(), StringTable.StringEntry444());
        data = data.Replace(StringTable.StringEntry445(), StringTable.StringEntry446());
        data = data.Replace(StringTable.StringEntry447(), StringTable.StringEntry448());
        data = data.Replace(StringTable.StringEntry449(), StringTable.StringEntry450());
        data = data.Replace(StringTable.StringEntry451(), StringTable.StringEntry452());
        data = data.Replace(StringTable.StringEntry453(), StringTable.StringEntry454());
        data = data.Replace(StringTable.StringEntry455(), StringTable.StringEntry456());
        data = data.Replace(StringTable.StringEntry457(), StringTable.StringEntry458());
        data = data.Replace(StringTable.StringEntry459(), StringTable.StringEntry460());
        data = data.Replace(StringTable.StringEntry461(), StringTable.StringEntry462());
        data = data.Replace(StringTable.StringEntry463(), StringTable.StringEntry464());
        data = data.Replace(StringTable.StringEntry465(), StringTable.StringEntry466());
        data = data.Replace(StringTable.StringEntry467(), StringTable.StringEntry468());
        data = data.Replace(StringTable.StringEntry248(), StringTable.StringEntry469());
        data = data.Replace(StringTable.StringEntry470(), StringTable.StringEntry471());
        data = data.Replace(StringTable.StringEntry472(), StringTable.StringEntry473());
        data = data.Replace(StringTable.StringEntry474(), StringTable.StringEntry475());
        data = data.Replace(StringTable.StringEntry476(), StringTable.StringEntry477());
        data = data.Replace(StringTable.StringEntry478(), StringTable.StringEntry479());
        data = data.Replace(StringTable.StringEntry480(), StringTable.StringEntry481());
        data = data.Replace(StringTable.StringEntry482(), StringTable.StringEntry483());
        data = data.Replace(StringTable.StringEntry484(), StringTable.StringEntry485());
        data = data.Replace(StringTable.StringEntry486(), StringTable.StringEntry487());
        data = data.Replace(StringTable.StringEntry488(), StringTable.StringEntry489());
        data = data.Replace(StringTable.StringEntry490(), StringTable.StringEntry491());
        data = data.Replace(StringTable.StringEntry249(), StringTable.StringEntry492());
        data = data.Replace(StringTable.StringEntry493(), StringTable.StringEntry494());
        data = data.Replace(StringTable.StringEntry495(), StringTable.StringEntry496());
        data = data.Replace(StringTable.StringEntry497(), StringTable.StringEntry498());
        data = data.Replace(StringTable.StringEntry499(), StringTable.StringEntry500());
        data = data.Replace(StringTable.StringEntry501(), StringTable.StringEntry502());
        data = data.Replace(StringTable.StringEntry503(), StringTable.StringEntry504());
        data = data.Replace(StringTable.StringEntry505(), StringTable.StringEntry506());
        data = data.Replace(StringTable.StringEntry507(), StringTable.StringEntry508());
        data = data.Replace(StringTable.StringEntry509(), StringTable.StringEntry510());
        data = data.Replace(StringTable.StringEntry511(), StringTable.StringEntry512());
        data = data.Replace(StringTable.StringEntry513(), StringTable.StringEntry514());
        data = data.Replace(StringTable.StringEntry515(), StringTable.StringEntry516());
        data = data.Replace(StringTable.StringEntry517(), StringTable.StringEntry518());
        data = data.Replace(StringTable.StringEntry519(), StringTable.StringEntry520());
        data = data.Replace(StringTable.StringEntry521(), StringTable.StringEntry522());
        data = data.Replace(StringTable.StringEntry523(), StringTable.StringEntry524());
        data = data.Replace(StringTable.StringEntry525(), StringTable.StringEntry526());
        data = data.Replace(StringTable.StringEntry527(), StringTable.StringEntry528());
        data = data.Replace(StringTable.StringEntry529(), StringTable.StringEntry530());
        data = data.Replace(StringTable.StringEntry531(), StringTable.StringEntry532());
        data = data.Replace(StringTable.StringEntry533(), StringTable.StringEntry534());
        data = data.Replace(StringTable.StringEntry535(), StringTable.StringEntry536());
        data = data.Replace(StringTable.StringEntry537(), StringTable.StringEntry538());
        data = data.Replace(StringTable.StringEntry539(), StringTable.StringEntry540());
        data = data.Replace(StringTable.StringEntry541(), StringTable.StringEntry542());
        data = data.Replace(StringTable.StringEntry543(), StringTable.StringEntry544());
        data = data.Replace(StringTable.StringEntry545(), StringTable.StringEntry546());
        data = data.Replace(StringTable.StringEntry547(), StringTable.StringEntry548());
        data = data.Replace(StringTable.StringEntry549(), StringTable.StringEntry550());
        data = data.Replace(StringTable.StringEntry551(), StringTable.StringEntry552());
        data = data.Replace(StringTable.StringEntry553(), StringTable.StringEntry554());
        data = data.Replace(StringTable.StringEntry555(), StringTable.StringEntry556());
        data = data.Replace(StringTable.StringEntry557(), StringTable.StringEntry558());
        data = data.Replace(StringTable.StringEntry559(), StringTable.StringEntry560());
        data = data.Replace(StringTable.StringEntry561(), StringTable.StringEntry562());
        data = data.Replace(StringTable.StringEntry563(), StringTable.StringEntry564());
        data = data.Replace(StringTable.StringEntry565(), StringTable.StringEntry566());
        data = data.Replace(StringTable.StringEntry567(), StringTable.StringEntry568());
        data = data.Replace(StringTable.StringEntry569(), StringTable.StringEntry570());
        data = data.Replace(StringTable.StringEntry571(), StringTable.StringEntry572());
        data = data.Replace(StringTable.StringEntry573(), StringTable.StringEntry574());
        data = data.Replace(StringTable.StringEntry575(), StringTable.StringEntry576());
        data = data.Replace(StringTable.StringEntry577(), StringTable.StringEntry578());
        data = data.Replace(StringTable.StringEntry579(), StringTable.StringEntry580());
        data = data.Replace(StringTable.StringEntry581(), StringTable.StringEntry582());
        data = data.Replace(StringTable.StringEntry583(), StringTable.StringEntry584());
        data = data.Replace(StringTable.StringEntry585(), StringTable.StringEntry586());
        data = data.Replace(StringTable.StringEntry587(), StringTable.StringEntry588());
        data = data.Replace(StringTable.StringEntry589(), StringTable.StringEntry590());
        data = data.Replace(StringTable.StringEntry591(), StringTable.StringEntry592());
        data = data.Replace(StringTable.StringEntry593(), StringTable.StringEntry594());
        data = data.Replace(StringTable.StringEntry595(), StringTable.StringEntry596());
        data = data.Replace(StringTable.StringEntry597(), StringTable.StringEntry598());
        data = data.Replace(StringTable.StringEntry599(), StringTable.StringEntry600());
        data = data.Replace(StringTable.StringEntry601(), StringTable.StringEntry602());
        data = data.Replace(StringTable.StringEntry603(), StringTable.StringEntry604());
        data = data.Replace(StringTable.StringEntry605(), StringTable.StringEntry606());
        data = data.Replace(StringTable.StringEntry607(), StringTable.StringEntry608());
        data = data.Replace(StringTable.StringEntry609(), StringTable.StringEntry610());
        data = data.Replace(StringTable.StringEntry611(), StringTable.StringEntry612());
        data = data.Replace(StringTable.StringEntry613(), StringTable.StringEntry614());
        data = data.Replace(StringTable.StringEntry615(), StringTable.StringEntry616());
        data = data.Replace(StringTable.StringEntry617(), StringTable.StringEntry618());
        data = data.Replace(StringTable.StringEntry619(), StringTable.StringEntry620());
        data = data.Replace(StringTable.StringEntry621(), StringTable.StringEntry622());
        data = data.Replace(StringTable.StringEntry623(), StringTable.StringEntry624());
        return data.Split([';']);
    }

    protected virtual void SendCommandSequence(String commands)
    {
        // Device debugging is turned off while the commands are sent, and the saved setting is
        // restored afterwards.
        var currDebugDeviceMode = DriverHelper.DEBUG_DEVICES;
        DriverHelper.DEBUG_DEVICES = false;
        foreach (var command in this.TranslateCommandSequence(commands))
        {
            if (String.IsNullOrEmpty(command))
            {
                continue;
            }
            var bytes = new StringBuilder();
            bytes.Append(command);
            // Each command gets the value 200, formatted through a table entry, and the separator
            // entry. It is sent as message 0b1010000 (80).
            bytes.AppendFormat(StringTable.StringEntry625(), 200);
            bytes.Append(StringTable.StringEntry247());
            this.SendMessage(0b1010000, this.GetTextBytes(bytes.ToString()));
        }
        DriverHelper.DEBUG_DEVICES = currDebugDeviceMode;
    }
}
