/*
 * Talks to a receipt printer through a framed byte protocol, layered on CashReceiptPrinterBase.
 * Public operations such as OpenFiscal, AddItem, Payment and the report methods turn their
 * arguments into text. Every command then goes through SendCommand to SendFrame, which builds the
 * frame in BuildFrame, sends it under syncRoot with retries, and reads the reply in
 * GetReceivedMessage. ProcessReceivedMessage and UpdateErrorState then decode the reply's status
 * bytes into lastErrorState. Non-fiscal receipts are collected in receiptDocument from
 * OpenNonFiscal onward and printed line by line only in CloseNonFiscal. The balance field follows
 * the open fiscal receipt: OpenFiscal zeroes it, AddItem adds to it and Payment subtracts from it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using App.Text;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data;
using Warehouse.Business.Devices;
using Warehouse.Business.Licensing;
using Warehouse.Hardware.Drivers;

namespace DeviceDrivers;

/// <summary>
/// Subclasses supply the connector type T and can override the virtual hooks (ReadReport,
/// SendNumberRangeCommand, TaxGroupText, PaymentTypeText, BuildFrame, SendCommand,
/// ProcessReceivedMessage, UpdateErrorState and others). They can also change the protected width,
/// separator and limit fields to fit a given model.
/// </summary>
public abstract class FiscalPrinterDriver<T>: CashReceiptPrinterBase<T> where T: DeviceConnector, new() {
    /// <summary>
    /// Read only by RaiseBreakingConnectionException, where its status decides whether the item
    /// count limit in AddItemNonFiscal throws.
    /// </summary>
    private readonly DriverLicense lic = new();

    /// <summary>
    /// Sequence byte that BuildFrame writes into every frame. SendFrame raises it after each
    /// accepted reply and turns 0x3e back into 0x20, so it climbs from 0x01 at first and afterwards
    /// cycles within 0x20 to 0x3d. A retried send keeps the same value, because the frame is built
    /// once and resent unchanged.
    /// </summary>
    protected uint frameSeqNumber = 0x01;
    /// <summary>
    /// AddItem trims and pads the item name to itemNameCharsPerLine, so a 40-character name is cut
    /// to 36 and a 10-character name gets 26 trailing spaces.
    /// </summary>
    protected int itemNameCharsPerLine = 36;
    protected int totalNoteCharsPerLine = 25;
    protected int displayCharsPerLine = 16;

    /// <summary>
    /// AddItem formats the price with priceDecimalSeparator and then switches the same
    /// NumberFormatInfo to quantityDecimalSeparator for the quantity; Payment uses
    /// priceDecimalSeparator. All of them start as StringEntry293, the separator that the report
    /// and cash methods use directly.
    /// </summary>
    protected string priceDecimalSeparator = StringTable.StringEntry293();
    protected string quantityDecimalSeparator = StringTable.StringEntry293();
    protected string discountDecimalSeparator = StringTable.StringEntry293();

    protected string anullString = StringTable.StringEntry845();

    /// <summary>
    /// Upper caps that AddItem applies after rounding, so a price of 123456789.5 is sent as
    /// 99999999. Only the quantity also gets a lower bound of 0; a negative price passes through
    /// unchanged.
    /// </summary>
    protected double maxItemPrice = 99999999;
    protected double maxItemQuantity = 99999999;

    /// <summary>
    /// BuildFrame starts every frame with MARKER_START and ends it with MARKER_END, and
    /// GetReceivedMessage stops reading at the first MARKER_END. MARKER_ARGS_END has the same value
    /// as MARKER_END.
    /// </summary>
    protected const byte MARKER_START = 0x02;
    protected const byte MARKER_ARGS_SEPARATOR = 0x04;
    protected const byte MARKER_ARGS_END = 0x0a;
    protected const byte MARKER_END = 0x0a;
    /// <summary>
    /// Used only on the receive side: GetReceivedMessage skips MARKER_SYNC, keeps MARKER_ACK, and
    /// rejects a reply whose fifth byte is MARKER_NACK.
    /// </summary>
    private const byte MARKER_ACK = 0x06;
    private const byte MARKER_NACK = 0x15;
    private const byte MARKER_SYNC = 0x16;

    /// <summary>
    /// OpenFiscal sets this to 0. AddItem adds each line through UpdateBalance, rounded to cents,
    /// and Payment subtracts each paid amount without rounding.
    /// </summary>
    protected double balance;

    /// <summary>
    /// OpenFiscal and OpenNonFiscal append this to their open-receipt arguments. It is set only
    /// through ReadOperatorPassword; while it is null, StringBuilder.Append adds nothing for it.
    /// </summary>
    protected string operatorPassword;

    /// <summary>
    /// ProcessReceivedMessage writes these for replies of five bytes or more, and callers such as
    /// ReadReport and GetDateTime read receivedArguments right after SendCommand returns. Shorter
    /// replies leave them untouched, so they can still hold the previous command's reply.
    /// </summary>
    protected PrinterCommand receivedCommand;
    protected byte[] receivedMessage;
    protected byte[] receivedArguments;
    /// <summary>
    /// When true, CloseNonFiscal takes the location name from the cached location with id 1 and
    /// uses its own short header and footer. CloseNonFiscal sets the flag back to false after
    /// printing a receipt that has a header.
    /// </summary>
    protected bool isKeyValuePair;

    /// <summary>
    /// Holds the title, operator, partner, location, items, totals and detail lines of the current
    /// non-fiscal receipt until CloseNonFiscal prints it. OpenNonFiscal replaces it with a new
    /// instance, which drops anything stored before that call.
    /// </summary>
    private ReceiptPrinter receiptDocument = new(false);

    /// <summary>
    /// Layout texts read in Connect. A null header makes CloseNonFiscal close without printing
    /// anything. For a normal receipt, a whitespace header selects the built-in layout and any
    /// other header is printed line by line. A detailsText with content is expanded once per item
    /// in place of the prepared detail lines.
    /// </summary>
    public string header, footer, detailsText;

    /// <summary>
    /// SendCommand casts a member to byte, so members that share a value send the same byte.
    /// PrintTextFiscal and PrintTextNonFiscal are both 0x37, Annul and PrintClientInfo are both
    /// 0x39, and DetailFMReportByDates, ShortFMReportByNumbers, DetailFMReportByNumbers and
    /// DailyReport are all 0x7c.
    /// </summary>
    protected enum PrinterCommand: int {
        UserDefined = 0x00,

        GetStatus = 0x20,
        PrinterVersion = 0x21,
        GetDiagnosticData = 0x22,
        DisplayClear = 0x24,
        DisplaySetLine1 = 0x25,
        DisplaySetLine2 = 0x26,
        DisplaySetLine1Line2 = 0x27,
        DisplayDateTime = 0x28,
        OpenCashDrawer = 0x2A,
        PaperFeed = 0x2B,
        PrintBarcode = 0x51,
        SetManufaturerNumber = 0x40,
        SetVATandFiscalNumber = 0x41,
        SetVATRates = 0x42,
        OpenFiscal = 0x30,
        AddItem = 0x31,
        CloseFiscal = 0x36,
        Annul = 0x39,
        Payment = 0x35,
        SubTotal = 0x33,
        PrintTextFiscal = 0x37,
        PrintTextNonFiscal = 0x37,
        DetailFMReportByDates = 0x7c,
        ShortFMReportByNumbers = 0x7c,
        DetailFMReportByNumbers = 0x7c,
        ShortFMReportByDates = 0x7b,
        DailyReport = 0x7c,
        RegisterCash = 0x3b,
        SetDateTime = 0x68,
        OpenNonFiscal = 0x2E,
        CloseNonFiscal = 0x2F,
        PrintDuplicate = 0x3C,
        PrintClientInfo = 0x39,
        GetDateTime = 0x3E,
        DisplayShowDateTime = 0x3F,
        GetFiscalStatus = 0x4C,
        PlaySound = 0x50,
        DisplaySetText = 0x64,
        GetCheckStatus = 0x67,
        OperatorsReport = 0x69,

        Programming = 0xFF
    }

    private List<DeviceCommands> supportedCommands;
    public override List<DeviceCommands> SupportedCommands {
        get {
            // Built on the first read and cached in supportedCommands, so every later read returns
            // the same list instance, and changes made to it are seen by all callers.
            if(supportedCommands != null) return supportedCommands;
            supportedCommands = new List<DeviceCommands> {
                DeviceCommands.CustomCommand,
                DeviceCommands.OpenNonFiscal,
                DeviceCommands.PrintTextNonFiscal,
                DeviceCommands.PrintTitleNonFiscal,
                DeviceCommands.AddItemNonFiscal,
                DeviceCommands.AddModifiedItemNonFiscal,
                DeviceCommands.CloseNonFiscal,
                DeviceCommands.SetOperator,
                DeviceCommands.OpenFiscal,
                DeviceCommands.AddItem,
                DeviceCommands.Payment,
                DeviceCommands.CloseFiscal,
                DeviceCommands.CancelFiscalOperation,
                DeviceCommands.PrintTextFiscal,
                DeviceCommands.DisplayText,
                DeviceCommands.RegisterCash,
                DeviceCommands.OperatorsReport,
                DeviceCommands.DailyXReport,
                DeviceCommands.DailyZReport,
                DeviceCommands.DetailFMReportByNumbers,
                DeviceCommands.ShortFMReportByNumbers,
                DeviceCommands.DetailFMReportByDates,
                DeviceCommands.ShortFMReportByDates,
                DeviceCommands.ElectronicJournalReport,
                DeviceCommands.SetLocation,
                DeviceCommands.OpenCashDrawer,
                DeviceCommands.GetStatus,
                DeviceCommands.GetDateTime,
                DeviceCommands.SetDateTime,
                DeviceCommands.PaperFeed,
                DeviceCommands.PaperCut,
                DeviceCommands.PrintBarcode,
                DeviceCommands.SetPartner,
            };
            return supportedCommands;
        }
    }

    protected FiscalPrinterDriver() {
    }

    /// <summary>
    /// Copies the layout texts and line widths from the parameters before base.Connect runs. The
    /// int casts throw when the stored value is null or not an int, while the string casts accept
    /// null.
    /// </summary>
    public override void Connect(ConnectParametersCollection parameters) {
        header = (string) parameters[ConnectParameters.Header];
        footer = (string) parameters[ConnectParameters.Footer];
        detailsText = (string) parameters[ConnectParameters.DetailsText];

        NonFiscalTextCharsPerLine = (int) parameters[ConnectParameters.NonFiscalTextCharsPerLine];
        FiscalTextCharsPerLine = (int) parameters[ConnectParameters.NonFiscalTextCharsPerLine];

        base.Connect(parameters);
    }

    /// <summary>
    /// Connect in this class does not call this. A subclass must call it with the connect
    /// parameters before OpenFiscal or OpenNonFiscal for a password to be sent.
    /// </summary>
    protected void ReadOperatorPassword(ConnectParametersCollection parameters) {
        operatorPassword = (string) parameters[ConnectParameters.OperatorPassword];
    }

    public override void SetDateTime(DateTime dateTime) {
    }

    /// <summary>
    /// Sends one line as its own print command. The text is aligned to NonFiscalTextCharsPerLine,
    /// an empty result is replaced by StringEntry127, and StringEntry247 is appended before
    /// GetTextBytes encodes it. CloseNonFiscal calls this once for each receipt line.
    /// </summary>
    public override void PrintTextNonFiscal(string text) {
        text = DriverBase.GetAlignedString(text, NonFiscalTextCharsPerLine);
        if (String.IsNullOrEmpty(text))
            text = StringTable.StringEntry127();
        text += StringTable.StringEntry247();

        SendCommand(PrinterCommand.PrintTextNonFiscal, GetTextBytes(text));
    }

    /// <summary>
    /// Stores the title on the receipt in every case. The title block is added to HeaderLines only
    /// when header is whitespace; a header with text returns early.
    /// </summary>
    public override void PrintTitleNonFiscal(string title) {
        receiptDocument.Title = title;
        // Once a null header has been given this value, CloseNonFiscal no longer takes its
        // bare-close path.
        if (header == null)
            header = StringTable.StringEntry17();

        if (!String.IsNullOrWhiteSpace(header))
            return;

        receiptDocument.HeaderLines.Add(Str.AlignCenter(title, NonFiscalTextCharsPerLine));

        string date = BusinessDomain.GetFormattedDate(BusinessDomain.Today);
        string time = BusinessDomain.Now.ToString(StringTable.StringEntry306());
            // Puts the date and time on one line with the time flush right: with a width of 32 and
            // a 5-character time, the date is padded to 27 characters.
            receiptDocument.HeaderLines.Add(date.PadRight(NonFiscalTextCharsPerLine - time.Length) + time);

            receiptDocument.HeaderLines.Add(StringTable.StringEntry396().PadRight(NonFiscalTextCharsPerLine));
    }

    /// <summary>
    /// Must run before SetOperator, SetPartner, SetLocation, PrintTitleNonFiscal and the item
    /// methods, because replacing receiptDocument discards what they stored.
    /// </summary>
    public override void OpenNonFiscal(bool isKitchenReceipt) {
        // Refreshes lastErrorState so the warning checks below reflect the printer's current
        // state. If the status reply carries an error, SendFrame throws and no receipt is opened.
        GetStatus();
        receiptDocument = new(false) { IsKitchenReceipt = isKitchenReceipt, IsFiscal = false, NonFiscalTextCharsPerLine = NonFiscalTextCharsPerLine };

        // A receipt still open, signalled by the StringEntry177 or StringEntry179 warnings that
        // UpdateErrorState sets, is closed first so the open command below can start a new one.
        if(lastErrorState.CheckWarning(StringTable.StringEntry177()))
            SendCommand(PrinterCommand.CloseFiscal);
        if(lastErrorState.CheckWarning(StringTable.StringEntry179()))
            SendCommand(PrinterCommand.CloseNonFiscal);
        
        // The arguments are StringEntry120, StringEntry820, the operator password and
        // StringEntry821, concatenated and encoded as one text.
        StringBuilder arguments = new();
        arguments.Append(StringTable.StringEntry120());
        arguments.Append(StringTable.StringEntry820());
        arguments.Append(operatorPassword);
        arguments.Append(StringTable.StringEntry821());

        SendCommand(PrinterCommand.OpenNonFiscal, GetTextBytes(arguments.ToString()));

        // Only kitchen receipts count up KitchenCounter and start with an empty KitchenTables
        // list.
        if (!isKitchenReceipt)
            return;

        receiptDocument.KitchenCounter += 1;
        receiptDocument.KitchenTables.Clear();
    }

    /// <summary>
    /// Looks up the operator by name in the user cache. An unknown name returns without touching
    /// the receipt, so the previous operator fields stay in place.
    /// </summary>
    public override void SetOperator(string operatorName) {
        User oper = User.Cache.GetByName2(operatorName);
        if (oper == null)
            return;
        receiptDocument.OperatorCode = oper.Code;
        receiptDocument.OperatorGroup = oper.GroupName;
        receiptDocument.Operator = operatorName;
    }

    public override void SetPartner(Partner partner) {
        receiptDocument.Partner = partner;
    }

    public override void SetLocation(string locationName) {
        receiptDocument.Location = locationName;
    }

    public override void PrintBarcode(GeneratedBarcodeType barcodeType, string barcodeValue, bool showCheckDigit) {
    }

    /// <summary>
    /// Prepares like OpenNonFiscal (status refresh, closing a receipt left open) but keeps
    /// receiptDocument. The balance is reset only after the open command returns, so a failure
    /// leaves the old balance.
    /// </summary>
    public override void OpenFiscal() {
        GetStatus();

        if(lastErrorState.CheckWarning(StringTable.StringEntry177()))
            SendCommand(PrinterCommand.CloseFiscal);
        if(lastErrorState.CheckWarning(StringTable.StringEntry179()))
            SendCommand(PrinterCommand.CloseNonFiscal);

        StringBuilder arguments = new();
        arguments.Append(StringTable.StringEntry120());
        arguments.Append(StringTable.StringEntry820());
        arguments.Append(operatorPassword);
        arguments.Append(StringTable.StringEntry820());

        // When the cached supported-command list holds OpenFiscalParameters, StringEntry822 and
        // openFiscalParameters end the arguments; otherwise StringEntry823 does.
        if (supportedCommands.Contains(DeviceCommands.OpenFiscalParameters)) {
            arguments.Append(StringTable.StringEntry822());
            arguments.Append(openFiscalParameters);
            SendCommand(PrinterCommand.OpenFiscal, GetTextBytes(arguments.ToString()));
        } else {
            arguments.Append(StringTable.StringEntry823());
            SendCommand(PrinterCommand.OpenFiscal, GetTextBytes(arguments.ToString()));
        }

        balance = 0;
    }

    /// <summary>
    /// The X and Z reports share ReadReport and differ only in the ReportType passed.
    /// </summary>
    public override void DailyXReport(bool erase, out string zNumber, out Dictionary<FiscalPrinterTaxGroup, double> turnover) {
        ReadReport(ReportType.X, erase, out zNumber, out turnover);
    }

    public override void DailyZReport(bool erase, out string zNumber, out Dictionary<FiscalPrinterTaxGroup, double> turnover) {
        ReadReport(ReportType.Z, erase, out zNumber, out turnover);
    }

    protected enum ReportType {
        Z, X, EJ
    }

    /// <summary>
    /// Sends the report request and parses the reply into a report number and a turnover per tax
    /// group. Z and X each pick their argument text. EJ throws ArgumentOutOfRangeException before
    /// anything is sent.
    /// </summary>
    protected virtual void ReadReport(ReportType reportType, bool erase, out string zNumber,
        out Dictionary<FiscalPrinterTaxGroup, double> turnover) {
        List<byte> args = new List<byte>();

        switch (reportType) {
            case ReportType.Z:
                args.AddRange(GetTextBytes(StringTable.StringEntry290()));
                break;
            case ReportType.X:
                args.AddRange(GetTextBytes(StringTable.StringEntry291()));
                break;
            default:
                throw new ArgumentOutOfRangeException(StringTable.StringEntry292());
        }

        // Both report types go out as byte 0x7c (DetailFMReportByDates). defaultEnc then decodes
        // the whole reply frame, markers included, before the text is split on commas.
        SendCommand(PrinterCommand.DetailFMReportByDates, args.ToArray());
        var d = defaultEnc.GetString(receivedArguments).Split(',');
        // Split always yields at least one element, so d[0] exists even when the reply contains no
        // comma.
        zNumber = d.Length > 0 ? d[0] : string.Empty;

        // Turnover is parsed only from a reply with exactly six fields: d[1] is skipped and d[2]
        // to d[5] map to groups A to D. Any other field count returns an empty dictionary rather
        // than throwing.
        if (d.Length != 6) {
            turnover = new();
            return;
        }
        
        // Parsing uses StringEntry293 as the decimal separator and no group separator. A field
        // that does not parse this way makes double.Parse throw FormatException.
        NumberFormatInfo nfi = new() {
            NumberDecimalSeparator = StringTable.StringEntry293(),
            NumberGroupSeparator = string.Empty,
        };

        turnover = new Dictionary<FiscalPrinterTaxGroup, double>
        {
            { FiscalPrinterTaxGroup.A, double.Parse(d[2], nfi) },
            { FiscalPrinterTaxGroup.B, double.Parse(d[3], nfi) },
            { FiscalPrinterTaxGroup.C, double.Parse(d[4], nfi) },
            { FiscalPrinterTaxGroup.D, double.Parse(d[5], nfi) },
        };
    }

    public override void DetailFMReportByNumbers(int fromNumber, int toNumber) {
        SendNumberRangeCommand(PrinterCommand.DetailFMReportByNumbers, fromNumber, toNumber);
    }

    public override void ShortFMReportByNumbers(int fromNumber, int toNumber) {
        SendNumberRangeCommand(PrinterCommand.ShortFMReportByNumbers, fromNumber, toNumber);
    }

    /// <summary>
    /// Clamps both bounds into 0..9999 and puts them in order, then formats them through the
    /// StringEntry824 pattern. So (120, 5) is sent as 5 then 120, and (-3, 12000) as 0 then 9999.
    /// </summary>
    protected virtual void SendNumberRangeCommand(PrinterCommand command, int fromNumber, int toNumber) {
        fromNumber = Math.Min(fromNumber, 9999);
        fromNumber = Math.Max(fromNumber, 0);
        toNumber = Math.Min(toNumber, 9999);
        toNumber = Math.Max(toNumber, 0);

        int min = Math.Min(toNumber, fromNumber), max = Math.Max(toNumber, fromNumber);

        NumberFormatInfo nfi = new() {
            NumberDecimalSeparator = StringTable.StringEntry293(),
            NumberGroupSeparator = string.Empty,
        };

        SendCommand(command, GetTextBytes(string.Format(StringTable.StringEntry824(),
            min.ToString(nfi), max.ToString(nfi))));
    }

    /// <summary>
    /// Dates are formatted with StringEntry825 and sent in the order given; unlike the number
    /// ranges, they are neither clamped nor swapped. This method sends byte 0x7c, while
    /// ShortFMReportByDates sends 0x7b.
    /// </summary>
    public override void DetailFMReportByDates(DateTime fromDate, DateTime toDate) {
        SendCommand(PrinterCommand.DetailFMReportByDates,
            GetTextBytes(string.Format(StringTable.StringEntry824(),
                fromDate.ToString(StringTable.StringEntry825()),
                toDate.ToString(StringTable.StringEntry825()))));
    }

    public override void ShortFMReportByDates(DateTime fromDate, DateTime toDate) {
        SendCommand(PrinterCommand.ShortFMReportByDates,
            GetTextBytes(string.Format(StringTable.StringEntry824(),
                fromDate.ToString(StringTable.StringEntry825()),
                toDate.ToString(StringTable.StringEntry825()))));
    }

    /// <summary>
    /// Sends the command with no arguments. Its outcome shows only through lastErrorState or an
    /// exception from SendFrame.
    /// </summary>
    public override void OperatorsReport() {
        SendCommand(PrinterCommand.OperatorsReport);
    }

    /// <summary>
    /// Builds one fiscal sale line from the padded name, the tax group text, the price and the
    /// quantity, each after a separator entry. discountOrMarkup is not part of the arguments; it
    /// reaches only balance, through UpdateBalance.
    /// </summary>
    public override void AddItem(string itemCode, string itemName, double quantity, string quantityName, double price,
        double taxRate, double discountOrMarkup, FiscalPrinterTaxGroup taxGroup) {
        // When GetNumberOfSignificantDigits reports more than two digits, the line is sent as one
        // unit at its full adjusted value. For example, price 2.50 and quantity 3 give 7.50; a
        // -12.5 percent then adds Currency.Round(-0.9375). Quantity becomes 1 and the percentage
        // is cleared.
        if(Number.GetNumberOfSignificantDigits(discountOrMarkup) > 2) {
            price *= quantity;
            price += Currency.Round(price * discountOrMarkup / 100);
            discountOrMarkup = 0;
            quantity = 1;
        }

        // Control characters are removed before trimming, so the 36-column budget goes only to
        // printable text.
        itemName = Str.FilterControlCharacters(itemName);
        itemName = Str.Trim(itemName, itemNameCharsPerLine, false);

        StringBuilder arguments = new StringBuilder(itemName.PadRight(itemNameCharsPerLine));

        arguments.Append(StringTable.StringEntry820());
        arguments.Append(TaxGroupText(taxGroup));

        NumberFormatInfo nfi = new() {
            NumberDecimalSeparator = priceDecimalSeparator,
            NumberGroupSeparator = string.Empty,
        };

        // The price is rounded to cents away from zero (2.125 becomes 2.13) and capped at
        // maxItemPrice, then rendered with the StringEntry248 format and priceDecimalSeparator.
        price = Math.Round(price, 2, MidpointRounding.AwayFromZero);
        price = Math.Min(price, maxItemPrice);
        arguments.Append(StringTable.StringEntry820());
        arguments.Append(price.ToString(StringTable.StringEntry248(), nfi));

        // The quantity is rounded to three decimals away from zero and clamped to
        // 0..maxItemQuantity, so -2 is sent as 0. The shared NumberFormatInfo is switched only now
        // because the price has already been formatted.
        quantity = Math.Round(quantity, 3, MidpointRounding.AwayFromZero);
        quantity = Math.Min(quantity, maxItemQuantity);
        quantity = Math.Max(quantity, 0);
        nfi.NumberDecimalSeparator = quantityDecimalSeparator;
        arguments.Append(StringTable.StringEntry28());
        arguments.Append(quantity.ToString(StringTable.StringEntry249(), nfi));

        // balance is updated before the command is sent, so if SendCommand throws, the balance
        // already includes this line.
        UpdateBalance(quantity, price, discountOrMarkup);

        SendCommand(PrinterCommand.AddItem, GetTextBytes(arguments.ToString()));
    }

    /// <summary>
    /// Adds cost times quantity, adjusted by percent and rounded to cents. With cost 4.00, quantity
    /// 2 and percent -10 this adds 8.00 - 0.80 = 7.20.
    /// </summary>
    protected void UpdateBalance(double quantity, double cost, double percent) {
        var costSum = cost * quantity;
        balance = Math.Round(balance + costSum + costSum * (percent / 100), 2, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// Shows the item name on both display lines. Kitchen receipts are then handed to
    /// AddModifiedItemNonFiscal; other receipts record the item, its detail lines and the totals in
    /// receiptDocument for CloseNonFiscal.
    /// </summary>
    public override void AddItemNonFiscal(string itemCode, string itemName, double quantity, string quantityName,
        double price, double taxRate, double discountOrMarkup, long finalSalesPriceEntryId, FiscalPrinterTaxGroup taxGroup, string[] modifiedItemsAdd) {

        SendCommand(PrinterCommand.DisplaySetLine1, GetTextBytes(itemName));
        SendCommand(PrinterCommand.DisplaySetLine2, GetTextBytes(itemName));

        // Kitchen lines go through AddModifiedItemNonFiscal with quantityBefore 0, which takes its
        // new-item branch, and modifiedItemsAdd is passed for both modifier lists. These lines
        // skip the item count and the totals below.
        if(receiptDocument.IsKitchenReceipt) {
            AddModifiedItemNonFiscal(itemCode, itemName, 0, quantity, quantityName, price, taxRate, discountOrMarkup, taxGroup, modifiedItemsAdd, modifiedItemsAdd);
            return;
        }

        // The count is raised before the check, so the limit is hit by the item that pushes the
        // sum past 4: quantities 2, 2 and 1 reach 5 on the third call.
        // RaiseBreakingConnectionException throws only when the license status is TrialExpired.
        receiptDocument.ItemsQtty += quantity;

        if(receiptDocument.ItemsQtty > 4)
            RaiseBreakingConnectionException(StringTable.StringEntry314());

        price = Currency.Round(price);
        quantity = Quantity.Round(quantity);

        itemName = Str.Trim(itemName, NonFiscalTextCharsPerLine, false);

        string q = Quantity.ToString(quantity), p = Currency.ToString(price), s = Currency.ToString(quantity * price);
        string total = string.Format(StringTable.StringEntry397(), q, p, s);

        // Tries shorter totals until one fits the width. The order is: the StringEntry397 format,
        // then quantity, price and sum joined by separators, then quantity and sum, and finally
        // the sum alone, even if that is still too wide.
        if (total.Length > NonFiscalTextCharsPerLine) {
            total = $"{q}{StringTable.StringEntry361()}{p}{StringTable.StringEntry127()}{s}";
            if (total.Length > NonFiscalTextCharsPerLine) {
                total = $"{q}{StringTable.StringEntry127()}{s}";
                if (total.Length > NonFiscalTextCharsPerLine) {
                    total = s ?? StringTable.StringEntry17();
                }
            }
        }

        double discountAmount;
        if (String.IsNullOrWhiteSpace(detailsText)) {
            // replace the detailed info by space if it fits, otherwise print on the following line
            if (itemName.Length + total.Length + 1 <= NonFiscalTextCharsPerLine) {
                // With width 32, a 20-character name and a 10-character total need 31 columns, so
                // they fit: the name is padded to 22 and the total ends at column 32. Otherwise
                // the name takes one line and the total is right-aligned on the next.
                receiptDocument.DetailsLines.Add(itemName.PadRight(NonFiscalTextCharsPerLine - total.Length) + total);
            } else {
                receiptDocument.DetailsLines.Add(itemName);
                receiptDocument.DetailsLines.Add(total.PadLeft(NonFiscalTextCharsPerLine));
            }
            // Percentages within 0.00001 of zero count as none. The printed percentage is always
            // positive; the two branches differ only in negating a negative value.
            if (Math.Abs(discountOrMarkup) > 0.00001) {
                discountAmount = price * discountOrMarkup / 100 * quantity;
                var discountAmountRounded = Currency.Round(discountAmount);
                var discount = discountOrMarkup > 0 ? $"{Percent.ToString(discountOrMarkup)}{StringTable.StringEntry127()}{Translator.GetString(StringTable.StringEntry363(), null)}{StringTable.StringEntry398()}{Currency.ToString(discountAmountRounded)}"
                : $"{Percent.ToString(-discountOrMarkup)}{StringTable.StringEntry127()}{Translator.GetString(StringTable.StringEntry363(), null)}{StringTable.StringEntry398()}{Currency.ToString(discountAmountRounded)}";
                receiptDocument.DetailsLines.Add(DriverBase.GetAlignedString(discount, NonFiscalTextCharsPerLine, DriverBase.TextAlign.Right));
            } else {
                discountAmount = 0;
            }
        } else if (Math.Abs(discountOrMarkup) > 0.00001) {
            discountAmount = price * discountOrMarkup / 100 * quantity;
        } else {
            discountAmount = 0;
        }

        // A positive discountOrMarkup lowers the price here. With price 10, quantity 2 and percent
        // 10: discountAmount 2, ItemPrice 9, ItemTotal 18 and ItemTotalFull 20.
        var item = new ItemData {
            ItemName = itemName,
            ItemPrice = price - price * discountOrMarkup / 100,
            ItemPriceFull = price,
            ItemCode = itemCode,
            ItemQtty = quantity,
        };

        item.ItemTotal = quantity * item.ItemPrice;
        item.ItemTotalFull = quantity * item.ItemPriceFull;
        // The net value takes the tax out of the discounted total: 9 * 2 / 120 * 100 = 15 for a 20
        // percent rate.
        item.ItemTotalNet = item.ItemPrice * quantity / (100 + taxRate) * 100;
        item.ItemVATPercent = taxRate;
        item.ItemVATCode = taxGroup.ToString();
        item.ItemDiscountTotal = discountAmount;
        item.ItemDiscountPercent = discountOrMarkup;
        item.ItemMeasUnit = quantityName;
        receiptDocument.ItemsDetails.Add(item);

        // VAT is summed per tax group code, so lines in the same group share one entry. With the
        // numbers above, the group gains 18 - 15 = 3.
        if (!receiptDocument.VatInfo.ContainsKey(item.ItemVATCode))
            receiptDocument.VatInfo.Add(item.ItemVATCode, 0D);
        receiptDocument.VatInfo[item.ItemVATCode] += item.ItemTotal - item.ItemPrice * quantity / (100 + taxRate) * 100;

        receiptDocument.TotalDiscount += discountAmount;
        receiptDocument.TotalNet += item.ItemTotalNet;
        receiptDocument.TotalFull += item.ItemTotalFull;
        // Total is rounded to currency after each line, while TotalNet, TotalFull and
        // TotalDiscount build up unrounded. The example line adds 20 - 2 = 18 to Total.
        receiptDocument.Total = Currency.Round(receiptDocument.Total + price * quantity - discountAmount);
    }

    /// <summary>
    /// When quantityBefore is not zero, the item is printed as a change with its modifier lists.
    /// Otherwise it is printed as a new line with its quantity in front, followed by the added
    /// modifiers.
    /// </summary>
    public override void AddModifiedItemNonFiscal(string itemCode, string itemName, double quantityBefore, double quantityAfter, string quantityName,
        double price, double taxRate, double discountOrMarkup, FiscalPrinterTaxGroup taxGroup, string[] modifiedItemsRemove, string[] modifiedItemsAdd) {

        // The item name is upper-cased and followed by StringEntry127. The two modifier heading
        // labels are built once and reused below.
        string item = itemName.ToUpperInvariant() + StringTable.StringEntry127();
        string modTitle = Translator.GetString(StringTable.StringEntry315());

        string add = StringTable.StringEntry318() + Translator.GetString(StringTable.StringEntry399()).ToUpperInvariant();
        string remove = StringTable.StringEntry318() + Translator.GetString(StringTable.StringEntry400()).ToUpperInvariant();

        // A quantityBefore more than 0.000001 from zero selects the change layout: a title line,
        // then the item line with quantityAfter on the right. Quantity lines are added only when
        // the two quantities differ by more than 0.000001.
        if (Math.Abs(quantityBefore) > 0.000001) {
            item = item.PadRight(NonFiscalTextCharsPerLine - Quantity.ToString(quantityBefore).Length) + Quantity.ToString(quantityAfter);
            receiptDocument.DetailsLines.Add(modTitle);
            receiptDocument.DetailsLines.Add(item);
            if(Math.Abs(quantityBefore - quantityAfter) > 0.000001) {
                receiptDocument.DetailsLines.Add(add + StringTable.StringEntry127() + quantityBefore + StringTable.StringEntry127() + quantityName);
                receiptDocument.DetailsLines.Add(remove + StringTable.StringEntry127() + quantityAfter + StringTable.StringEntry127() + quantityName);
            }
            // A heading is written only when its list is not empty. Each modifier line is
            // StringEntry26 plus the unescaped text: leading spaces and '>' are trimmed first, so
            // ' >> Extra' becomes 'Extra'. StringEntry124 inside the text is replaced by
            // StringEntry323 before StringEntry124 is put in front.
            if (modifiedItemsRemove.Length > 0)
                receiptDocument.DetailsLines.Add(add);
            foreach (var modifiedItem in modifiedItemsRemove)
                receiptDocument.DetailsLines.Add(StringTable.StringEntry26() + ReceiptPrinter.UnescapeHexCodes(StringTable.StringEntry124() + modifiedItem.TrimStart(' ', '>').Replace(StringTable.StringEntry124(), StringTable.StringEntry323())));
            if (modifiedItemsAdd.Length > 0)
                receiptDocument.DetailsLines.Add(remove);
            foreach (var modifiedItem in modifiedItemsAdd)
                receiptDocument.DetailsLines.Add(StringTable.StringEntry26() + ReceiptPrinter.UnescapeHexCodes(StringTable.StringEntry124() + modifiedItem.TrimStart(' ', '>').Replace(StringTable.StringEntry124(), StringTable.StringEntry323())));
        } else {
            // New-item layout: the quantity, StringEntry324 and the name on one line, followed
            // only by the added modifiers. modifiedItemsRemove is not printed in this branch.
            item = Quantity.ToString(quantityAfter) + StringTable.StringEntry324() + item;
            receiptDocument.DetailsLines.Add(item);

            foreach (var modifiedItem in modifiedItemsAdd)
                receiptDocument.DetailsLines.Add(StringTable.StringEntry26() + ReceiptPrinter.UnescapeHexCodes(StringTable.StringEntry124() + modifiedItem.TrimStart(' ', '>').Replace(StringTable.StringEntry124(), StringTable.StringEntry323())));
        }
    }

    /// <summary>
    /// Prints the collected receipt as separate text commands (header lines, a separator, details,
    /// a separator, footer lines) and then sends CloseNonFiscal. With a null header, only the close
    /// command is sent and nothing collected is printed.
    /// </summary>
    public override void CloseNonFiscal() {
        if (isKeyValuePair)
            receiptDocument.Location = Location.Cache.GetById(1).Name2;

        // Change is set only when an amount paid other than zero was recorded: 50 paid against a
        // total of 42.30 gives 7.70.
        if (Math.Abs(receiptDocument.AmountPaid) > 0.000001)
            receiptDocument.Change = receiptDocument.AmountPaid - receiptDocument.Total;

        string[] headerLines;
        string[] footerLines;
        
        if (header == null) {
            SendCommand(PrinterCommand.CloseNonFiscal);
        } else {
            // Kitchen receipts scan the header text line by line. A line matching StringEntry328
            // sets the title from what is left once the match is removed; a line matching
            // StringEntry333 names a file whose lines become the header. The first such file that
            // exists wins and ends the scan. If none exists, a fixed five-line header with the
            // title found is used.
            if (receiptDocument.IsKitchenReceipt) {
                // Trying to get the receipt header from a file
                string title = Translator.GetString(StringTable.StringEntry401());
                headerLines = null;
                foreach (var line in header.Split('\n')) {
                    if (Regex.IsMatch(line, StringTable.StringEntry328(), RegexOptions.IgnoreCase))
                        title = Regex.Replace(line, StringTable.StringEntry328(), StringTable.StringEntry17(), RegexOptions.IgnoreCase);
                    if (!Regex.IsMatch(line, StringTable.StringEntry333(), RegexOptions.IgnoreCase))
                        continue;
                    string headerFile = Regex.Replace(line, StringTable.StringEntry333(), StringTable.StringEntry17(), RegexOptions.IgnoreCase);
                    if (File.Exists(headerFile)) {
                        headerLines = File.ReadAllLines(headerFile);
                        break;
                    }
                }
                if (headerLines == null)
                    headerLines = new string[] {
                        StringTable.StringEntry318() + title,
                        StringTable.StringEntry336(),
                        Translator.GetString(StringTable.StringEntry337()) + StringTable.StringEntry338(),
                        Translator.GetString(StringTable.StringEntry339()) + StringTable.StringEntry340(),
                        Translator.GetString(StringTable.StringEntry341()) + StringTable.StringEntry342()
                    };
            } else if (isKeyValuePair) {
                headerLines = new string[] {
                    StringTable.StringEntry318() + receiptDocument.Title + StringTable.StringEntry206(),
                    StringTable.StringEntry348(),
                    Translator.GetString(StringTable.StringEntry344()) + StringTable.StringEntry345()
                };
            } else if (String.IsNullOrWhiteSpace(header)) {
                // Standard layout
                var company = BusinessDomain.CurrentCompany;
                // Built-in header taken from the current company. The phone line is an empty
                // string when no telephone is set, and the loop below drops lines that expand to
                // whitespace.
                headerLines = new string[] {
                    StringTable.StringEntry318() + company.Name + StringTable.StringEntry206(),
                    StringTable.StringEntry318() + company.Address + StringTable.StringEntry206(),
                    StringTable.StringEntry318() + company.Email + StringTable.StringEntry206(),
                    !string.IsNullOrWhiteSpace(company.Telephone) ? StringTable.StringEntry318() + Translator.GetString(StringTable.StringEntry346())
                    + company.Telephone + StringTable.StringEntry206() : string.Empty,
                    StringTable.StringEntry347(),
                    StringTable.StringEntry348(),
                    Translator.GetString(StringTable.StringEntry349()) + StringTable.StringEntry350(),
                    Translator.GetString(StringTable.StringEntry341()) + StringTable.StringEntry342(),
                    Translator.GetString(StringTable.StringEntry337()) + StringTable.StringEntry338(),
                    Translator.GetString(StringTable.StringEntry339()) + StringTable.StringEntry340()
                };
            } else {
                // A custom header is split on '\n' only, so any carriage return stays on its line
                // through template expansion.
                headerLines = header.Split('\n');
            }
            // Header lines that expand to whitespace are skipped; detail and footer lines are
            // printed even when empty.
            foreach (var l in headerLines) {
                string s = receiptDocument.ExpandTemplate(l, null);
                if (!string.IsNullOrWhiteSpace(s))
                    PrintTextNonFiscal(s);
            }
            PrintTextNonFiscal(receiptDocument.ExpandTemplate(StringTable.StringEntry310(), null));

            // The prepared DetailsLines are printed for kitchen receipts, receipts without a
            // detailsText template, and key-value receipts. Otherwise detailsText is expanded once
            // per entry of ItemsDetails, and DetailsLines is not printed.
            if (receiptDocument.IsKitchenReceipt || String.IsNullOrWhiteSpace(detailsText) || isKeyValuePair) {
                foreach (var l in receiptDocument.DetailsLines.ToArray()) {
                    PrintTextNonFiscal(receiptDocument.ExpandTemplate(l, null));
                }
            } else {
                foreach (var item in receiptDocument.ItemsDetails) {
                    PrintTextNonFiscal(receiptDocument.ExpandTemplate(detailsText, item));
                }
            }

            PrintTextNonFiscal(receiptDocument.ExpandTemplate(StringTable.StringEntry310(), null));

            // The footer choice mirrors the header: fixed single lines for kitchen and key-value
            // receipts, built-in lines depending on IsFiscal when the footer is empty, and
            // otherwise the custom footer split on '\n'.
            if (receiptDocument.IsKitchenReceipt) {
                footerLines = new string[] { StringTable.StringEntry402() };
            } else if (isKeyValuePair) {
                footerLines = new string[] { StringTable.StringEntry403() };
            } else if (String.IsNullOrWhiteSpace(footer)) {
                if (receiptDocument.IsFiscal) {
                    footerLines = new string[] { StringTable.StringEntry404()
                , StringTable.StringEntry403(), StringTable.StringEntry406()
                , StringTable.StringEntry407() };
                } else {
                    footerLines = new string[] { StringTable.StringEntry408()
                    , StringTable.StringEntry403(), StringTable.StringEntry676(), StringTable.StringEntry676(), StringTable.StringEntry676()};
                }
            } else {
                // When the custom footer does not match StringEntry357, StringEntry409 is appended
                // to the footer field itself, so the addition stays for every later receipt.
                if (!System.Text.RegularExpressions.Regex.IsMatch(footer, StringTable.StringEntry357(), RegexOptions.IgnoreCase))
                    footer += StringTable.StringEntry409();
                footerLines = footer.Split('\n');
            }
            foreach (var l in footerLines) {
                PrintTextNonFiscal(receiptDocument.ExpandTemplate(l, null));
            }

            // This is cleared only on this path, so a receipt closed with a null header keeps
            // isKeyValuePair set.
            isKeyValuePair = false;

            SendCommand(PrinterCommand.CloseNonFiscal);
        }
    }

    /// <summary>
    /// Maps the tax group to its argument text. A, and any group without a case, falls back to
    /// StringEntry120.
    /// </summary>
    protected virtual string TaxGroupText(FiscalPrinterTaxGroup taxGroup) {
        switch (taxGroup) {
            case FiscalPrinterTaxGroup.A:
                return StringTable.StringEntry120();
            case FiscalPrinterTaxGroup.B:
                return StringTable.StringEntry203();
            case FiscalPrinterTaxGroup.C:
                return StringTable.StringEntry204();
            case FiscalPrinterTaxGroup.D:
            return StringTable.StringEntry4();
        }
        return StringTable.StringEntry120();
    }

    public override void CloseFiscal() {
        SendCommand(PrinterCommand.CloseFiscal);
    }

    /// <summary>
    /// The arguments are the payment type text, a literal 0 and the amount padded on the left to 10
    /// characters, each followed by ';'. The amount is neither clamped nor rounded here, and
    /// balance drops by the unrounded amount after the command returns.
    /// </summary>
    public override void Payment(double amount, BasePaymentType paymentType, string paymentNote, string acquiringInfo = "", double paymentProcessingFeeRate = 0d) {
        StringBuilder arguments = new();
        arguments.Append(PaymentTypeText(paymentType));

        NumberFormatInfo nfi = new() {
            NumberDecimalSeparator = priceDecimalSeparator,
            NumberGroupSeparator = string.Empty,
        };

        arguments.Append(';');
        arguments.Append('0');
        arguments.Append(';');
        arguments.Append(amount.ToString(StringTable.StringEntry248(), nfi).PadLeft(10));
        arguments.Append(';');

        SendCommand(PrinterCommand.Payment, GetTextBytes(arguments.ToString()));

        balance -= amount;
    }

    /// <summary>
    /// Cash maps to StringEntry120, credit card to StringEntry203, both electronic kinds to
    /// StringEntry204, and every other payment type to StringEntry197.
    /// </summary>
    protected virtual string PaymentTypeText(BasePaymentType paymentType) {
        switch (paymentType) {
            case BasePaymentType.Currency:
                return StringTable.StringEntry120();
            case BasePaymentType.CreditCard:
                return StringTable.StringEntry203();
            case BasePaymentType.ElectronicPayment:
            case BasePaymentType.ElectronicBankTransfer:
                return StringTable.StringEntry204();
            default:
                return StringTable.StringEntry197();
        }
    }

    /// <summary>
    /// Sends the annul command (byte 0x39, shared with PrintClientInfo). If lastErrorState still
    /// reports the StringEntry177 condition from that reply, the fiscal receipt is then closed.
    /// ended is always false.
    /// </summary>
    public override void CancelFiscalOperation(out bool ended) {
        SendCommand(PrinterCommand.Annul);
        ended = false;
        if(lastErrorState.Check(StringTable.StringEntry177()))
            CloseFiscal();
    }

    /// <summary>
    /// Works like PrintTextNonFiscal but aligns to FiscalTextCharsPerLine with the caller's
    /// alignment; it is also sent as byte 0x37.
    /// </summary>
    public override void PrintTextFiscal(string text, DriverBase.TextAlign textAlign) {
        text = DriverBase.GetAlignedString(text, FiscalTextCharsPerLine, textAlign);
        if (String.IsNullOrEmpty(text))
            text = StringTable.StringEntry127();
        text += StringTable.StringEntry247();
        SendCommand(PrinterCommand.PrintTextFiscal, GetTextBytes(text));
    }

    /// <summary>
    /// Used for its side effect: the reply updates lastErrorState, which OpenFiscal and
    /// OpenNonFiscal check next, and an error in it makes SendFrame throw.
    /// </summary>
    public override void GetStatus() {
        SendCommand(PrinterCommand.GetStatus);
    }

    /// <summary>
    /// Clamps the line count into 1..99, so 0 feeds one line and 150 feeds 99. The count is sent as
    /// a raw byte followed by 0x09, not as text.
    /// </summary>
    public override void PaperFeed(int numberOfLines) {
        numberOfLines = Math.Min(numberOfLines, 99);
        numberOfLines = Math.Max(numberOfLines, 1);
        SendCommand(PrinterCommand.PaperFeed, new byte[] { (byte) numberOfLines, 0x09 });
    }

    /// <summary>
    /// Sends the raw command byte 0x2E, with no arguments, straight through SendFrame. That byte
    /// has the same value as PrinterCommand.OpenNonFiscal.
    /// </summary>
    public override void PaperCut() {
        SendFrame(0x2E, Array.Empty<byte>());
    }

    /// <summary>
    /// Takes the second non-empty tab-separated field of the reply and parses its first characters,
    /// as many as the StringEntry289 format has, with that exact format and the current culture. A
    /// failed parse leaves dateTime as default(DateTime). A reply with fewer than two fields, or a
    /// shorter second field, throws.
    /// </summary>
    public override void GetDateTime(out DateTime dateTime) {
        SendCommand(PrinterCommand.GetDateTime);
        var args = defaultEnc.GetString(receivedArguments).Split(new[] { '\t' },
            StringSplitOptions.RemoveEmptyEntries);
        DateTime.TryParseExact(args[1].Substring(0, StringTable.StringEntry289().Length),
            StringTable.StringEntry289(), null, DateTimeStyles.None, out dateTime);
    }

    /// <summary>
    /// Clamps the amount to ±9999999.99. A positive amount selects StringEntry197, while zero or a
    /// negative amount selects StringEntry120. The absolute value is sent, so -50 goes out as
    /// StringEntry120 with 50 in the StringEntry248 format.
    /// </summary>
    public override void RegisterCash(double amount, string paymentNote, string operatorName) {
        amount = Math.Min(9999999.99, amount);
        amount = Math.Max(-9999999.99, amount);

        StringBuilder arguments = new();
        arguments.Append(amount > 0 ? StringTable.StringEntry197() : StringTable.StringEntry120());
        arguments.Append(StringTable.StringEntry247());

        NumberFormatInfo nfi = new() {
            NumberDecimalSeparator = StringTable.StringEntry293(),
            NumberGroupSeparator = string.Empty,
        };

        arguments.Append(Math.Abs(amount).ToString(StringTable.StringEntry248(), nfi));
        arguments.Append(StringTable.StringEntry247());

        SendCommand(PrinterCommand.RegisterCash, GetTextBytes(arguments.ToString()));
    }

    /// <summary>
    /// Sends a Programming (0xFF) request for StringEntry300 and returns whether the second field
    /// of the reply equals StringEntry120. This split on '\t' keeps empty fields, unlike the one in
    /// GetDateTime, so empty entries count toward field positions.
    /// </summary>
    protected virtual bool IsProgrammingAccepted() {
        StringBuilder arguments = new();

        arguments.Append(StringTable.StringEntry300());
        arguments.Append(StringTable.StringEntry247());
        arguments.Append(StringTable.StringEntry17());
        arguments.Append(StringTable.StringEntry247());
        arguments.Append(StringTable.StringEntry17());
        arguments.Append(StringTable.StringEntry247());

        SendCommand(PrinterCommand.Programming, GetTextBytes(arguments.ToString()));

        return defaultEnc.GetString(receivedArguments).Split('\t')[1] == StringTable.StringEntry120();
    }

    /// <summary>
    /// Reads a stored date through a Programming request for StringEntry301, then the printer's
    /// current date through GetDateTime. Both are parsed the way GetDateTime parses, and an
    /// unparsable value becomes default(DateTime).
    /// </summary>
    protected virtual bool IsClockNotBehind() {
        StringBuilder arguments = new();

        arguments.Append(StringTable.StringEntry301());
        arguments.Append(StringTable.StringEntry247());
        arguments.Append(StringTable.StringEntry17());
        arguments.Append(StringTable.StringEntry247());
        arguments.Append(StringTable.StringEntry17());
        arguments.Append(StringTable.StringEntry247());

        SendCommand(PrinterCommand.Programming, GetTextBytes(arguments.ToString()));
        DateTime.TryParseExact(defaultEnc.GetString(receivedArguments).Split(new[] { '\t' },
            StringSplitOptions.RemoveEmptyEntries)[1].Substring(0, StringTable.StringEntry289().Length), StringTable.StringEntry289(), null, DateTimeStyles.None, out var oldDateTime);
        SendCommand(PrinterCommand.GetDateTime);
        // A current time 1.5 hours behind the stored one truncates to -1 and returns false; 0.5
        // hours behind truncates to 0 and returns true.
        DateTime.TryParseExact(defaultEnc.GetString(receivedArguments).Split(new[] { '\t' },
            StringSplitOptions.RemoveEmptyEntries)[1].Substring(0, StringTable.StringEntry289().Length), StringTable.StringEntry289(), null, DateTimeStyles.None, out var newDateTime);
        // Only whole hours of the difference are compared, so a gap under one hour counts as 0
        // and is accepted.
        return (int)newDateTime.Subtract(oldDateTime).TotalHours >= 0;
    }

    /// <summary>
    /// Frame layout: START, length byte, sequence byte, command, arguments, two checksum bytes,
    /// END. A null argument array counts as zero arguments.
    /// </summary>
    protected virtual byte[] BuildFrame(byte command, byte[] commandArgs) {
        List<byte> message = new();
        // argsLength feeds the length byte: 5 argument bytes give 5 + 3 + 32 = 40. The byte cast
        // keeps only the low 8 bits, so more than 220 argument bytes wrap around.
        int argsLength = commandArgs != null ? commandArgs.Length : 0;
        // header
        message.Add(MARKER_START);

        // block length = args length + 3 (frame length + command + seq) + 32) = 32..127 (@..)

        message.Add((byte) (argsLength + 3 + 32));

        // sequence number
        message.Add((byte) frameSeqNumber);

        // command
        message.Add(command);

        if (commandArgs != null)
            message.AddRange(commandArgs);

        // CRC 2-bytes
        int xor = 0;
        // The checksum is the XOR of every byte after START through the last argument, split into
        // two nibbles that are each offset by 0x30. For example, an XOR of 0x5A gives 0x35 and
        // 0x3A.
        for (int i = 1; i < message.Count; i++)
            xor ^= message[i];
        message.Add((byte) ((xor / 0x10) + 0x30));
        message.Add((byte) ((xor % 0x10) + 0x30));

        // end marker
        message.Add(MARKER_END);

        return message.ToArray();
    }
    
    /// <summary>
    /// Every enum-based command passes through here, and the enum value is cast to the frame's
    /// command byte.
    /// </summary>
    protected virtual void SendCommand(PrinterCommand command, params byte[] commandArgs) {
        SendFrame((byte) command, commandArgs);
    }

    /// <summary>
    /// Sends a frame and waits for a valid reply, making up to Connector.MaxSendRetries attempts
    /// and reconnecting whenever the connector reports no connection. The lock keeps each command
    /// together with its reply when several threads use the driver.
    /// </summary>
    public virtual void SendFrame(byte command, params byte[] commandArgs) {
        var message = BuildFrame(command, commandArgs);

        lock (syncRoot) {
            for (int sendTry = 0; sendTry < Connector.MaxSendRetries; sendTry++) {
                if (!Connector.IsConnected)
                    Connector.Connect();

                DriverBase.LogDriverPortMonitorData(message, true);
                // A failed send, a reply that starts with neither ACK nor START, or a
                // CommandNotAcknowledgedException from GetReceivedMessage all lead to the wait
                // below and another attempt with the same frame.
                if (Connector.SendMessage(message)) {
                    try {
                        receivedMessage = GetReceivedMessage();
                        if (receivedMessage[0] == MARKER_ACK || receivedMessage[0] == MARKER_START) {
                            ProcessReceivedMessage(receivedMessage);
                            // The sequence byte advances only after an accepted reply. An error
                            // decoded from that reply still throws HardwareErrorException, but
                            // only after the sequence has moved on.
                            lastErrorState.Command = command.ToString(CultureInfo.InvariantCulture);
                            frameSeqNumber++;
                            if (frameSeqNumber == 0x3e) frameSeqNumber = 0x20;
                            if (lastErrorState.Errors.Count > 0) throw new HardwareErrorException(lastErrorState, command);
                            return;
                        }
                    } catch (CommandNotAcknowledgedException) {
                    }
                }
                Thread.Sleep(Connector.SendRetryWait);
            }
        }

        // Reached only when every attempt failed; the error is recorded on lastErrorState and
        // thrown with no command attached.
        lastErrorState.SetError(StringTable.StringEntry826());
        throw new HardwareErrorException(lastErrorState, null);
    }

    /// <summary>
    /// Collects one reply up to the END marker. SYNC bytes, sent while the device is busy, are
    /// skipped. ACK bytes are always kept, even before START. Other bytes are dropped until START
    /// has been seen.
    /// </summary>
    private byte[] GetReceivedMessage() {
        List<byte> receivedMessage = new();

        // Only consecutive timeouts or access failures count, because each byte received resets
        // receiveTry to 0. A slow but steady reply therefore never runs out of retries, while
        // MaxReceiveRetries quiet waits in a row end the read with whatever was collected.
        for (int receiveTry = 0; receiveTry < Connector.MaxReceiveRetries;) {
            try {
                var b = Connector.ReceiveByte();
                receiveTry = 0;

                if (b == MARKER_SYNC)
                    continue;

                if (b == MARKER_ACK) {
                    receivedMessage.Add(b);
                    continue;
                }

                // Once the list holds anything, an ACK or START, every later byte is kept. An END
                // byte that arrives before anything is stored still ends the loop, without being
                // stored.
                if (receivedMessage.Count != 0 || b == MARKER_START)
                    receivedMessage.Add(b);

                if (b == MARKER_END)
                    break;

            } catch (TimeoutException) {
                Thread.Sleep(Connector.ReceiveRetryWait);
                receiveTry++;
            } catch (UnauthorizedAccessException) {
                Thread.Sleep(Connector.ReceiveRetryWait);
                receiveTry++;
            }
        }

        // An empty result, or a reply whose fifth byte is NACK, raises
        // CommandNotAcknowledgedException, which SendFrame catches in order to retry.
        if (receivedMessage.Count == 0 || receivedMessage.Count > 4 && receivedMessage[4] == MARKER_NACK)
            throw new CommandNotAcknowledgedException(StringTable.StringEntry827());

        DriverBase.LogDriverPortMonitorData(receivedMessage.ToArray(), false);
        return receivedMessage.ToArray();
    }

    /// <summary>
    /// Rejects null and replies that start with neither ACK nor START, and ignores replies under
    /// five bytes. Otherwise it stores the whole reply as receivedArguments before decoding its
    /// status.
    /// </summary>
    protected virtual void ProcessReceivedMessage(byte[] receivedMessage) {
        if (receivedMessage == null) throw new ArgumentNullException(StringTable.StringEntry297());
        if (receivedMessage.Length < 5) return;
        if (receivedMessage[0] != MARKER_ACK && receivedMessage[0] != MARKER_START)
            throw new InvalidDataException();
        // Byte 3 is read as the command for both reply kinds; in an ACK reply it is the second
        // status byte that UpdateErrorState reads.
        receivedCommand = (PrinterCommand) receivedMessage[3];
        receivedArguments = receivedMessage;
        UpdateErrorState(receivedMessage);
    }

    /// <summary>
    /// Clears lastErrorState, then decodes the status in one of two ways. An ACK reply carries
    /// single status codes in bytes 2 and 3, each matched against a fixed list. A START reply
    /// carries bit flags in bytes 4 to 8, and each set bit adds its entry as an error, a warning or
    /// information.
    /// </summary>
    protected virtual void UpdateErrorState(byte[] commandBytes) {
        lastErrorState.Clear();

        // Only the listed codes set anything; any other value in byte 2 or 3 leaves the state as
        // cleared. In byte 2, codes 0x34 and 0x37 both set the StringEntry177 warning.
        if (commandBytes[0] == 0x06) {
            byte statusByte = commandBytes[2];
            if (statusByte == 0x31)
                lastErrorState.SetError(StringTable.StringEntry16());
            else if (statusByte == 0x32)
                lastErrorState.SetError(StringTable.StringEntry828());
            else if (statusByte == 0x33)
                lastErrorState.SetError(StringTable.StringEntry829());
            else if (statusByte == 0x34)
                lastErrorState.SetWarning(StringTable.StringEntry177());
            else if (statusByte == 0x36)
                lastErrorState.SetWarning(StringTable.StringEntry179());
            else if (statusByte == 0x37)
                lastErrorState.SetWarning(StringTable.StringEntry177());
            else if (statusByte == 0x38)
                lastErrorState.SetError(StringTable.StringEntry187());
            else if (statusByte == 0x39)
                lastErrorState.SetError(StringTable.StringEntry19());
            else if (statusByte == 0x3a)
                lastErrorState.SetWarning(StringTable.StringEntry830());
            else if (statusByte == 0x3b)
                lastErrorState.SetError(StringTable.StringEntry831());
            else if (statusByte == 0x3c)
                lastErrorState.SetError(StringTable.StringEntry832());
            else if (statusByte == 0x3d)
                lastErrorState.SetWarning(StringTable.StringEntry833());
            else if (statusByte == 0x3e)
                lastErrorState.SetError(StringTable.StringEntry834());

            statusByte = commandBytes[3];
            if (statusByte == 0x31)
                lastErrorState.SetError(StringTable.StringEntry835());
            else if (statusByte == 0x34)
                lastErrorState.SetError(StringTable.StringEntry167());
            else if (statusByte == 0x35)
                lastErrorState.SetError(StringTable.StringEntry828());
            else if (statusByte == 0x36)
                lastErrorState.SetWarning(StringTable.StringEntry179());
            else if (statusByte == 0x37)
                lastErrorState.SetWarning(StringTable.StringEntry177());
            else if (statusByte == 0x38)
                lastErrorState.SetError(StringTable.StringEntry187());
            else if (statusByte == 0x39)
                lastErrorState.SetError(StringTable.StringEntry19());
            else if (statusByte == 0x3a)
                lastErrorState.SetWarning(StringTable.StringEntry830());
        } else if (commandBytes[0] == 0x02) {
            // A START reply must hold at least nine bytes, because bytes 4 to 8 are read below.
            receivedCommand = (PrinterCommand) commandBytes[3];

            // Several bits map to the same entry: in this byte, bits 0x08, 0x10 and 0x40 all set
            // the StringEntry829 error.
            byte statusBytesTen = commandBytes[4];
            if ((statusBytesTen & 0x02) != 0)
                lastErrorState.SetWarning(StringTable.StringEntry833());
            if ((statusBytesTen & 0x04) != 0)
                lastErrorState.SetWarning(StringTable.StringEntry832());
            if ((statusBytesTen & 0x08) != 0)
                lastErrorState.SetError(StringTable.StringEntry829());
            if ((statusBytesTen & 0x10) != 0)
                lastErrorState.SetError(StringTable.StringEntry829());
            if ((statusBytesTen & 0x20) != 0)
                lastErrorState.SetError(StringTable.StringEntry173());
            if ((statusBytesTen & 0x40) != 0)
                lastErrorState.SetError(StringTable.StringEntry829());

            byte statusBytesEleven = commandBytes[5];
            if ((statusBytesEleven & 0x01) != 0)
                lastErrorState.SetError(StringTable.StringEntry16());
            if ((statusBytesEleven & 0x02) != 0)
                lastErrorState.SetError(StringTable.StringEntry836());
            if ((statusBytesEleven & 0x04) != 0)
                lastErrorState.SetError(StringTable.StringEntry831());
            if ((statusBytesEleven & 0x08) != 0)
                lastErrorState.SetInformation(StringTable.StringEntry837());
            if ((statusBytesEleven & 0x10) != 0)
                lastErrorState.SetError(StringTable.StringEntry838());
            if ((statusBytesEleven & 0x20) != 0)
                lastErrorState.SetError(StringTable.StringEntry839());
            if ((statusBytesEleven & 0x40) != 0)
                lastErrorState.SetWarning(StringTable.StringEntry840());

            byte statusBytesTwelve = commandBytes[6];
            if ((statusBytesTwelve & 0x01) != 0)
                lastErrorState.SetWarning(StringTable.StringEntry179());
            if ((statusBytesTwelve & 0x02) != 0)
                lastErrorState.SetWarning(StringTable.StringEntry177());
            if ((statusBytesTwelve & 0x08) != 0)
                lastErrorState.SetInformation(StringTable.StringEntry841());
            if ((statusBytesTwelve & 0x20) != 0)
                lastErrorState.SetWarning(StringTable.StringEntry842());
            if ((statusBytesTwelve & 0x40) != 0)
                lastErrorState.SetInformation(StringTable.StringEntry186());

            byte statusBytesThirteen = commandBytes[7];
            if ((statusBytesThirteen & 0x01) != 0)
                lastErrorState.SetInformation(StringTable.StringEntry843());
            if ((statusBytesThirteen & 0x02) != 0)
                lastErrorState.SetInformation(StringTable.StringEntry187());
            if ((statusBytesThirteen & 0x04) != 0)
                lastErrorState.SetInformation(StringTable.StringEntry186());
            if ((statusBytesThirteen & 0x08) != 0)
                lastErrorState.SetInformation(StringTable.StringEntry185());
            if ((statusBytesThirteen & 0x20) != 0)
                lastErrorState.SetInformation(StringTable.StringEntry189());

            byte statusBytesFourteen = commandBytes[8];
            if ((statusBytesFourteen & 0x01) != 0)
                lastErrorState.SetInformation(StringTable.StringEntry174());
            if ((statusBytesFourteen & 0x02) != 0)
                lastErrorState.SetInformation(StringTable.StringEntry192());
            if ((statusBytesFourteen & 0x10) != 0)
                lastErrorState.SetError(StringTable.StringEntry844());
        }
    }

    /// <summary>
    /// Throws a critical HardwareErrorException carrying str only when the license status is
    /// TrialExpired. In any other status it returns and the caller continues.
    /// </summary>
    private void RaiseBreakingConnectionException(string str = "EvalLimitation") {
        if (lic.Status != LicenseConsumerStatus.TrialExpired)
            return;
        Exception ex = new();
        throw new HardwareErrorException(new ErrorState(str, HardwareErrorSeverity.Critical), ex);
    }
}
