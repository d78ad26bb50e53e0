// The values of this table were written from its callers (027_CashBookExtensions): menu, restriction and report
// ids and other keys that only have to match themselves (the MenuItems ids, the anchors they are put after, the
// grid and state keys), property names the grids and filters read, image, layout and print-form resource names,
// the SQL of the two queries, format strings with the placeholders the callers fill, and the words of the labels.
namespace App.Localization
{
	internal static class StringTable
	{
		// Licence consumer and the production, stock-taking and trade-screen menus
		internal static string GetString0 () => "CashBookExtensions";
		internal static string GetString1 () => "Cash book, consignments, orders, returns, write-off and operation transformation";
		/// <summary>
		/// Two placeholders: {0} takes the first argument and {1} the second. A caller that passes
		/// only one makes the format call throw a FormatException.
		/// </summary>
		internal static string GetString2 () => "{0} is not licensed. A licence of {1} is needed to use it.";
		internal static string GetString3 () => "mnuOperProductionComplexProducing";
		/// <summary>
		/// Icon names in this table start with Icons. and end in .png, while button images such as
		/// New.png and Ok.png have no prefix. Each value must keep its own form to name the same
		/// resource.
		/// </summary>
		internal static string GetString4 () => "Icons.Production.png";
		internal static string GetString5 () => "mnuOperTransfer";
		internal static string GetString6 () => "mnuEditAdminRevision";
		internal static string GetString7 () => "Icons.StockTaking.png";
		internal static string GetString8 () => "mnuOperWaste";
		internal static string GetString9 () => "mnuOperTradeScreen";
		internal static string GetString10 () => "Icons.TradeScreen.png";
		internal static string GetString11 () => "mnuOperSales";
		internal static string GetString12 () => "Complex production";
		internal static string GetString13 () => "Stock-taking";
		internal static string GetString14 () => "Trade screen";

		// Cash book menus and reports
		internal static string GetString15 () => "mnuOperDeliveries";
		internal static string GetString16 () => "Icons.CashBook.png";
		internal static string GetString17 () => "mnuRepPayments";
		// The cash-book report id (MenuItems.MnuRepCashBook) and the anchor of the income-by-currency report.
		internal static string GetString18 () => "mnuRepCashBook";
		// The income-by-currency report id and the anchor of the balance report.
		internal static string GetString19 () => "mnuRepCashBookIncomeCurrency";
		/// <summary>
		/// Same text as GetString133 further down, but a separate entry, so changing one leaves the
		/// other as it is.
		/// </summary>
		internal static string GetString20 () => "Cash book";
		internal static string GetString21 () => "Cash book report";
		internal static string GetString22 () => "Cash book income by currency";
		internal static string GetString23 () => "Cash book balance";

		// Cash-book entry and transfer dialogs
		internal static string GetString24 () => "New cash book entry";
		internal static string GetString27 () => "New.png";
		// A property of the operation rows, shown under the same name as its column's caption.
		internal static string GetString29 () => "Location";
		internal static string GetString31 () => "Ok.png";
		internal static string GetString32 () => "Cancel.png";
		internal static string GetString33 () => "Key";
		internal static string GetString34 () => "Value";
		internal static string GetString35 () => "OK";
		internal static string GetString36 () => "Cancel";
		internal static string GetString37 () => "Edit cash book entry";
		internal static string GetString38 () => "Date";
		internal static string GetString39 () => "Description";
		/// <summary>
		/// Same text as GetString29, which also serves as a property name. As separate entries,
		/// this one can be reworded without renaming the property.
		/// </summary>
		internal static string GetString40 () => "Location";
		internal static string GetString41 () => "Type";
		internal static string GetString42 () => "Amount";
		/// <summary>
		/// GetString42, GetString43 and GetString85 all read Amount. Each is its own entry, so a
		/// change to one shows only where that one is used.
		/// </summary>
		internal static string GetString43 () => "Amount";
		/// <summary>
		/// Paired with the closing bracket on the next line, and it carries its own leading space.
		/// Texts A and B joined around the pair read "A (B)".
		/// </summary>
		internal static string GetString44 () => " (";
		internal static string GetString45 () => ")";
		internal static string GetString46 () => "Print cash order";
		/// <summary>
		/// The single placeholder is filled with the value shown in brackets after the close of
		/// operations. GetString48 and GetString432 take the same one argument.
		/// </summary>
		internal static string GetString47 () => "The entry is dated before the close of operations ({0}) and cannot be changed.";
		internal static string GetString48 () => "The date of the entry is before the close of operations ({0}). Choose a later date.";
		internal static string GetString49 () => "Please choose a location.";
		internal static string GetString50 () => "Save and new";
		internal static string GetString51 () => "Information.png";
		internal static string GetString52 () => "The entry was saved. You can enter the next one.";
		/// <summary>
		/// Income and expense cash orders each have their own print form, and the two resource
		/// names differ only in the last word before .xml.
		/// </summary>
		internal static string GetString53 () => "CashBookExtensions.Forms.CashOrderIncome.xml";
		internal static string GetString54 () => "CashBookExtensions.Forms.CashOrderExpense.xml";
		internal static string GetString57 () => "Print.png";
		internal static string GetString58 () => "Print";
		internal static string GetString77 () => "CashBookExtensions.TransferCashBookDialog.ui";
		internal static string GetString78 () => "dlgTransferCashBookEntry";
		/// <summary>
		/// A single space, so text joined around it keeps a one-character gap.
		/// </summary>
		internal static string GetString79 () => " ";
		internal static string GetString80 () => "or";
		internal static string GetString81 () => "-";
		internal static string GetString82 () => "Cash book transfer";
		internal static string GetString83 () => "From location";
		internal static string GetString84 () => "To location";
		internal static string GetString85 () => "Amount";
		internal static string GetString86 () => "Amount received";
		internal static string GetString87 () => "Rate";
		internal static string GetString88 () => "Reference location";
		internal static string GetString89 () => "Please enter a description.";
		internal static string GetString90 () => "Please enter the amount in the default currency.";
		internal static string GetString91 () => "The cash book types of a transfer are not set. Choose them in the shift settings.";
		internal static string GetString92 () => "Please enter both amounts.";
		internal static string GetString93 () => "The outgoing and the incoming cash book type of a transfer must go in different directions.";

		// Cash book page
		internal static string GetString94 () => "SELECT COUNT(*) FROM cashbook";
		/// <summary>
		/// grdCashBookSummary begins with grdCashBook, so matching these keys by their start rather
		/// than in full would not tell the two grids apart.
		/// </summary>
		internal static string GetString95 () => "grdCashBook";
		internal static string GetString96 () => "grdCashBookSummary";
		internal static string GetString97 () => "CashBookExtensions.CashBookReportPage.ui";
		internal static string GetString98 () => "hboxRoot";
		internal static string GetString99 () => "Icons.Transfer.png";
		internal static string GetString100 () => "Edit.png";
		internal static string GetString101 () => "Delete.png";
		internal static string GetString102 () => "Refresh.png";
		internal static string GetString103 () => "Icons.CashBookTypes.png";
		internal static string GetString104 () => "Close";
		// The New button and the restriction of new entries.
		internal static string GetString105 () => "New entry";
		internal static string GetString106 () => "Transfer";
		internal static string GetString107 () => "Edit entry";
		internal static string GetString108 () => "Delete entry";
		internal static string GetString109 () => "Cash order";
		internal static string GetString110 () => "Refresh";
		internal static string GetString111 () => "Cash book types";
		internal static string GetString112 () => "Summary";
		internal static string GetString113 () => "Monthly";
		internal static string GetString114 () => "Weekly";
		internal static string GetString115 () => "Daily";
		internal static string GetString116 () => "Opening balance";
		internal static string GetString117 () => "0";
		internal static string GetString118 () => "Closing balance";
		/// <summary>
		/// Written in Pango font-description form with no family: bold at size 12, with the family
		/// left to the default.
		/// </summary>
		internal static string GetString119 () => "Bold 12";
		/// <summary>
		/// GetString120 and GetString139 both read CashBook. They are separate keys, so a caller
		/// depends only on the one it uses.
		/// </summary>
		internal static string GetString120 () => "CashBook";
		internal static string GetString122 () => "TimeStamp";
		internal static string GetString123 () => "Date";
		internal static string GetString133 () => "Cash book";
		/// <summary>
		/// The limit of 100 is written into this message and into GetString135, GetString136 and
		/// GetString140. All four must change together to state another number.
		/// </summary>
		internal static string GetString134 () => "Without a valid licence the cash book is limited to 100 operations. The cash order cannot be printed.";
		internal static string GetString135 () => "Without a valid licence the cash book is limited to 100 operations. No entry can be added.";
		internal static string GetString136 () => "Without a valid licence the cash book is limited to 100 operations. The entry cannot be edited.";
		// The start of a transfer entry's source document id; CashBookEntry writes it when it saves a transfer.
		internal static string GetString137 () => "TR-";
		/// <summary>
		/// Four placeholders in before-and-after pairs: {0} and {1} are the type before and after,
		/// {2} and {3} the amount before and after. Arguments must be passed in that order.
		/// </summary>
		internal static string GetString138 () => "Cash book entry changed: type {0} to {1}, amount {2} to {3}";
		internal static string GetString139 () => "CashBook";
		internal static string GetString140 () => "Without a valid licence the cash book is limited to 100 operations. The entry cannot be deleted.";
		internal static string GetString141 () => "Delete transfer";
		internal static string GetString142 () => "Do you want to delete this transfer? Both of its entries will be deleted.";
		internal static string GetString143 () => "Cash book transfer deleted, amount {0}";
		internal static string GetString144 () => "Delete entry";
		internal static string GetString145 () => "Do you want to delete the selected cash book entry?";
		/// <summary>
		/// Here the type goes in {0} and the amount in {1}, whereas GetString143 above takes the
		/// amount as {0}. The argument order differs between the two.
		/// </summary>
		internal static string GetString146 () => "Cash book entry deleted: type {0}, amount {1}";

		// Consignments
		internal static string GetString147 () => "Icons.Consignment.png";
		/// <summary>
		/// PartnerName is written like a property name, while Partner next to it is plain label
		/// text.
		/// </summary>
		internal static string GetString149 () => "PartnerName";
		internal static string GetString150 () => "Partner";
		internal static string GetString151 () => "mnuEditDocsDeliveries";
		internal static string GetString152 () => "mnuEditReprintDeliveries";
		internal static string GetString153 () => "mnuRepDeliveries";
		internal static string GetString154 () => "The document could not be printed.";
		internal static string GetString156 () => "Consignments";
		/// <summary>
		/// Same text as GetString208, and GetString158 likewise matches GetString188. Each pair is
		/// two entries, so rewording one does not reword its twin.
		/// </summary>
		internal static string GetString157 () => "Consignment sale";
		internal static string GetString158 () => "Consignment return";
		internal static string GetString159 () => "CashBookExtensions.Forms.Consignment.xml";
		internal static string GetString163 () => "Consignments flow";
		internal static string GetString164 () => "Consignees' debt";
		internal static string GetString166 () => "Consignment";
		internal static string GetString188 () => "Consignment return";
		internal static string GetString208 () => "Consignment sale";

		// Offers and purchase orders
		internal static string GetString217 () => "Icons.Offer.png";
		internal static string GetString221 () => "CashBookExtensions.Forms.Offer.xml";
		internal static string GetString223 () => "Offer";
		internal static string GetString224 () => "Offers";
		internal static string GetString241 () => "Icons.PurchaseOrder.png";
		internal static string GetString242 () => "Purchase orders";
		internal static string GetString243 () => "Annul purchase order";
		internal static string GetString244 () => "Do you want to annul the selected purchase order?";
		internal static string GetString245 () => "CashBookExtensions.Forms.PurchaseOrder.xml";
		internal static string GetString247 () => "mnuEditReprintWaste";
		internal static string GetString248 () => "mnuRepWaste";
		internal static string GetString250 () => "Purchase order";
		internal static string GetString251 () => "Purchase orders";

		// Returns, sales orders and transfer orders
		internal static string GetString264 () => "Icons.SaleReturn.png";
		internal static string GetString268 () => "CashBookExtensions.Forms.SampleDocument.xml";
		internal static string GetString269 () => "Icons.PurchaseReturn.png";
		internal static string GetString270 () => "Purchase return";
		// The name of both the purchase-returns and the sale-returns report.
		internal static string GetString271 () => "Returns";
		internal static string GetString282 () => "CashBookExtensions.Forms.PurchaseReturn.xml";
		internal static string GetString283 () => "Sale return";
		internal static string GetString288 () => "Icons.SalesOrder.png";
		internal static string GetString289 () => "Choose a sale document";
		internal static string GetString290 () => "Annul document";
		internal static string GetString291 () => "Do you want to annul the selected document?";
		/// <summary>
		/// Starts with App.Forms, unlike the CashBookExtensions.Forms names above. GetString311 and
		/// GetString334 share this prefix, and each name has to match its resource in full.
		/// </summary>
		internal static string GetString292 () => "App.Forms.SaleReturn.xml";
		internal static string GetString293 () => "Sales orders";
		internal static string GetString295 () => "Sales order";
		internal static string GetString311 () => "App.Forms.SalesOrder.xml";
		internal static string GetString312 () => "Transfer orders";
		// The sale-return menu ids (MenuItems) and the anchors of the transfer-order menus.
		internal static string GetString313 () => "mnuSaleReturn";
		internal static string GetString314 () => "mnuEditSaleReturn";
		internal static string GetString315 () => "mnuReprintSaleReturn";
		internal static string GetString317 () => "Transfer order";

		// Write-off, management and approvals
		internal static string GetString330 () => "Icons.WriteOff.png";
		internal static string GetString334 () => "App.Forms.TransferOrder.xml";
		internal static string GetString335 () => "Write-offs";
		internal static string GetString337 () => "Write-off";
		// The approval type of write-offs; OperationApprovals.ResolveApprovalType returns it for a write-off.
		internal static string GetString343 () => "WriteOff";
		internal static string GetString348 () => "Management";
		/// <summary>
		/// Three values, a space between the first two and the third in brackets: arguments A, B
		/// and C give "A B (C)".
		/// </summary>
		internal static string GetString349 () => "{0} {1} ({2})";
		internal static string GetString350 () => "The document waits for approval.";
		/// <summary>
		/// {0} takes the document, here and in GetString352. GetString350 says the same without
		/// naming it.
		/// </summary>
		internal static string GetString351 () => "Document {0} waits for approval.";
		internal static string GetString352 () => "Document {0} was rejected.";

		// Menu and restriction ids (MenuItems); the cash-book entries start with the cash-book id, which
		// EnsureCashBookMenu counts them by.
		internal static string GetString353 () => "mnuCashBook";
		/// <summary>
		/// These three start with mnuCashBook, and mnuCashBook itself starts with that text too, so
		/// a prefix test on it matches four ids.
		/// </summary>
		internal static string GetString354 () => "mnuCashBookNewEntry";
		internal static string GetString355 () => "mnuCashBookEditEntry";
		internal static string GetString356 () => "mnuCashBookDeleteEntry";
		/// <summary>
		/// Starts with mnuRep, not mnuCashBook, so it falls outside the cash-book prefix:
		/// "mnuRepCashBookBalance" does not begin with "mnuCashBook".
		/// </summary>
		internal static string GetString357 () => "mnuRepCashBookBalance";
		/// <summary>
		/// Consignments have a Parent id in each of the base, mnuEdit, mnuReprint and mnuRep forms,
		/// and each Parent is followed by its own child ids.
		/// </summary>
		internal static string GetString358 () => "mnuConsignmentParent";
		internal static string GetString359 () => "mnuConsignment";
		internal static string GetString360 () => "mnuConsignmentSale";
		internal static string GetString361 () => "mnuConsignmentReturn";
		internal static string GetString362 () => "mnuEditConsignmentParent";
		internal static string GetString363 () => "mnuEditConsignment";
		internal static string GetString364 () => "mnuEditConsignmentSale";
		internal static string GetString365 () => "mnuEditConsignmentReturn";
		internal static string GetString366 () => "mnuReprintConsignmentParent";
		internal static string GetString367 () => "mnuReprintConsignment";
		internal static string GetString368 () => "mnuReprintConsignmentSale";
		internal static string GetString369 () => "mnuReprintConsignmentReturn";
		internal static string GetString370 () => "mnuRepConsignmentParent";
		internal static string GetString371 () => "mnuRepConsignments";
		internal static string GetString372 () => "mnuRepConsignmentsFlow";
		internal static string GetString373 () => "mnuRepConsigneesDebt";
		internal static string GetString374 () => "mnuRepSaleReturns";
		/// <summary>
		/// The document kinds from here on come in four ids: a base id, then the same name after
		/// mnuEdit, mnuReprint and mnuRep. For example: mnuWriteOff, mnuEditWriteOff,
		/// mnuReprintWriteOff and mnuRepWriteOff.
		/// </summary>
		internal static string GetString375 () => "mnuWriteOff";
		internal static string GetString376 () => "mnuEditWriteOff";
		internal static string GetString377 () => "mnuReprintWriteOff";
		internal static string GetString378 () => "mnuRepWriteOff";
		internal static string GetString379 () => "mnuOperManagement";
		internal static string GetString380 () => "mnuEditManagement";
		internal static string GetString381 () => "mnuReprintManagement";
		/// <summary>
		/// Begins with mnuReport where the other report ids begin with mnuRep. Since mnuReport
		/// starts with mnuRep, a test for that start still matches it, just as it matches every
		/// mnuReprint id.
		/// </summary>
		internal static string GetString382 () => "mnuReportManagement";
		internal static string GetString383 () => "mnuOffer";
		internal static string GetString384 () => "mnuEditOffer";
		internal static string GetString385 () => "mnuReprintOffer";
		internal static string GetString386 () => "mnuRepOffer";
		internal static string GetString387 () => "mnuPurchaseOrder";
		internal static string GetString388 () => "mnuEditPurchaseOrder";
		internal static string GetString389 () => "mnuReprintPurchaseOrder";
		internal static string GetString390 () => "mnuRepPurchaseOrder";
		internal static string GetString391 () => "mnuTransferOrder";
		internal static string GetString392 () => "mnuEditTransferOrder";
		internal static string GetString393 () => "mnuReprintTransferOrder";
		internal static string GetString394 () => "mnuRepTransferOrder";
		internal static string GetString395 () => "mnuSalesOrder";
		internal static string GetString396 () => "mnuEditSalesOrder";
		internal static string GetString397 () => "mnuReprintSalesOrder";
		internal static string GetString398 () => "mnuRepSalesOrder";
		internal static string GetString399 () => "mnuPurchaseReturn";
		internal static string GetString400 () => "mnuEditPurchaseReturn";
		internal static string GetString401 () => "mnuReprintPurchaseReturn";
		/// <summary>
		/// Ends in Returns, plural, as GetString374 does for sale returns, while the other three
		/// purchase-return ids are singular.
		/// </summary>
		internal static string GetString402 () => "mnuRepPurchaseReturns";
		// The users that are not deleted; {0} takes the aliased user name and access level.
		internal static string GetString403 () => "SELECT users.ID, {0} FROM users WHERE users.Deleted = @deleted ORDER BY users.ID";
		internal static string GetString404 () => "deleted";

		// Operation transformation
		internal static string GetString405 () => "App.ChooseOperationDialog.ui";
		internal static string GetString406 () => "dlgChooseOperationTransformation";
		internal static string GetString407 () => "Icons.Transformation.png";
		internal static string GetString408 () => "Source document type";
		internal static string GetString409 () => "Target document type";
		internal static string GetString410 () => "Icons.Preview.png";
		internal static string GetString411 () => "Preview";
		internal static string GetString412 () => "Annul the source documents";
		internal static string GetString413 () => "Operation transformation";
		internal static string GetString414 () => "Id";
		internal static string GetString415 () => "Number";
		/// <summary>
		/// Same text as GetString35, but a separate entry.
		/// </summary>
		internal static string GetString416 () => "OK";
		internal static string GetString417 () => "Clear";
		internal static string GetString418 () => "Filter";
		internal static string GetString419 () => "Rows:";
		internal static string GetString420 () => "Choose the documents to transform and the type of the new document.";
		internal static string GetString421 () => "The licence was rejected. Documents cannot be transformed.";
		// A private field of the list model that holds its query; looked up by reflection for the log only.
		internal static string GetString422 () => "commandText";
		internal static string GetString423 () => "unknown";
		/// <summary>
		/// The placeholders appear in the order 0, 3, 2, 1, and the arguments keep their numbers,
		/// not their place in the text. Arguments A, m, 5 and 7 read "A: selected row 7 is past the
		/// end of the list (5 rows, model m)".
		/// </summary>
		internal static string GetString424 () => "{0}: selected row {3} is past the end of the list ({2} rows, model {1})";
		/// <summary>
		/// GetString405 without its .ui ending: "App.ChooseOperationDialog.ui" minus ".ui" gives
		/// this value, so renaming that resource means changing both.
		/// </summary>
		internal static string GetString425 () => "App.ChooseOperationDialog";
		internal static string GetString426 () => "mnuOperTransformation";
		/// <summary>
		/// Appends three full stops to {0}, so Preview becomes "Preview...". The dots are three
		/// characters, not a single ellipsis character.
		/// </summary>
		internal static string GetString428 () => "{0}...";
		/// <summary>
		/// Same texts as GetString163 and GetString164 in the consignments block, kept as separate
		/// entries.
		/// </summary>
		internal static string GetString429 () => "Consignments flow";
		internal static string GetString430 () => "Consignees' debt";
		internal static string GetString431 () => "Management reports";
		internal static string GetString432 () => "The source documents are dated before the close of operations ({0}) and were not annulled.";
	}
}
