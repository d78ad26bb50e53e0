/*
 * Adds sale-return support to the main application: a report query with its filters and sort
 * order, an editor that maps sales-return operations to page C, a launcher that adds menu items,
 * restriction nodes and a report entry, a document chooser, and an XML form template provider.
 * Initialize must run with the main form before the menu items exist to open the page or run the
 * report. It places every new entry after its sales-order counterpart and reuses items the menu
 * already holds instead of creating them again. It ends by refreshing restrictions so the form
 * reflects the nodes inserted earlier. The report entry ties the report id to the SalesReportQuery
 * type, and the report menu item hands itself to CreateReport when clicked.
 */
using System;
using App.Localization;
using ValtaTro.Addins;
using Warehouse.Data;
using Warehouse.Business.Reporting;
using Warehouse.Business.Common;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.OS;
using Warehouse.Presentation.Preview;
using Warehouse.Component.Dialogs;
using Warehouse.Component.ListView;
using Warehouse.Component.WorkBook;
using Warehouse.Data.Model;
using Warehouse.Business.Entities;
using Warehouse.Business;
using System.Reflection;
using System.Xml.Linq;
using Warehouse.Component.Documenting;

namespace App
{
    /// <summary>
    /// Sales return document query
    /// </summary>
    public class SalesReportQuery: ReportQueryBase
    {
        /// <summary>
        /// Sets the localized report name, then appends the filters one after another in the
        /// sequence they are listed here, and finally sets the sort order.
        /// </summary>
        public SalesReportQuery()
        {
            Name = Translator.GetString(StringTable.GetString271());
            AppendFilter(new FilterRange(true, true, DataFilterLabel.DocumentPeriod, Operation.DocDateFld));
            // Only one of the two period filters is appended, and Mode24Hours is read once, when
            // the query is built. Changing the setting later does not affect a query that already
            // exists.
            if(BusinessDomain.AppConfiguration.Mode24Hours)
                AppendFilter(new FilterDateTimeRange(true, true, DataFilterLabel.DocumentTimePeriod, Operation.DocDateTimeFld));
            else
                AppendFilter(new FilterDateRange(true, true, DataFilterLabel.DocumentDatePeriod, Operation.DocDateFld));
            AppendFilter(new FilterFind(false, true, DataFilterLabel.DocumentSeries, Operation.DocSeriesFld));
            AppendFilter(new FilterFind(true, true, DataFilterLabel.DocumentNumber, Operation.DocNumberFld));
            // One flags filter searches three fields together: flags, parent id and document id.
            AppendFilter(new FilterFind(false, true, DataFilterLabel.OperationFlags, Operation.FlagsFld, Operation.ParentIDFld, Operation.DocumentIDFld));
            AppendFilter(new FilterFind(false, true, DataFilterLabel.OperationNotes, Operation.DocumentNotesFld, Operation.NotesFld, Operation.ShippingNotesFld));
            AppendFilter(new FilterGroupFind(false, true, DataFilterLabel.OperationNodeNumber, Operation.NodeNumberFld));
            // The base class adds the lot filters here, between the node-number filter and the
            // job-unit filter.
            AppendFiltersForLots();
            AppendFilter(new FilterFind(false, true, DataFilterLabel.JobUnitTitle, Operation.JournalIDFld));
            AppendFilter(new FilterGroupFind(false, true, DataFilterLabel.Tags, Operation.TagsFld));
            AppendFilter(new FilterFind(false, true, DataFilterLabel.PaymentMethodTitle, Operation.PaymentMethodIDFld));
            AppendFilter(new FilterGroupFind(false, true, DataFilterLabel.CardTitle, Operation.CardIDFld));
            AppendFilter(new FilterFind(false, true, DataFilterLabel.OperationStatus, Operation.AttributesFld));
            AppendFilter(new FilterGroupFind(false, true, DataFilterLabel.ShippingTransportTitle, Operation.ShippingTransportFld));
            AppendFilter(new FilterCompare(false, true, DataFilterLabel.Content, Operation.DocTotalFld));
            AppendFilter(new FilterCompare(true, true, DataFilterLabel.DebtAmount, Operation.DebtAmntFld));
            AppendFilter(new FilterFind(false, false, DataFilterLabel.OperationLog, Operation.LogFld));
            // Rows are sorted by date, then time, number and series, so documents from the same
            // day appear in time order before number order.
            AppendOrder(new Warehouse.Business.Reporting.Order(Operation.DocDateFld, Operation.DocTimeFld, Operation.DocNumberFld, Operation.DocSeriesFld));
        }
    }

    /// <summary>
    /// Registered under the operation-editor extension path, it reports that it handles the
    /// SalesReturn operation type.
    /// </summary>
    [Extension("/Warehouse/Presentation/OperationEditor")]
    public class SaleOperationEditor: IOperationEditor
    {
        public OperationType SupportedType => OperationType.SalesReturn;

        public WbpOperationBase GetEditorPage(object id)
        {
            // The as-cast gives null unless id is a boxed long. A boxed int 5 gives null, a boxed
            // 5L gives 5, and the nullable value is passed to C as it is.
            long? operationId = id as long?;
            return new C(operationId);
        }
    }

    public partial class SaleReturnMenuLauncher: IMenuLauncher
    {
        /// <summary>
        /// Returns without touching menus or trees when no main form is given.
        /// </summary>
        public void Initialize(FrmMain mainForm)
        {
            if(mainForm == null)
                return;

            OSIntegration osIntegration = PresentationDomain.OSIntegration;

            // The main item and its restriction are created only when the menu lacks the item. The
            // restriction is restricted by default for the Operator level, then explicitly allowed
            // for Operator on this item, and placed after the sales-order node.
            MenuItemBase menuItem = mainForm.MainMenu.FindMenuItem(MenuItems.MnuSaleReturn);
            if(menuItem == null)
            {
                menuItem = osIntegration.CreateMenuItem(MenuItems.MnuSaleReturn, () => GetMenuTitle());
                menuItem.SetImage(StringTable.GetString264());
                menuItem.Activated += OpenSaleReturnPage;
                mainForm.MainMenu.InsertAfter(MenuItems.MnuSalesOrder, menuItem);
                RestrictionNode restriction = new RestrictionNode(MenuItems.MnuSaleReturn, () => GetMenuTitle()).RestrictByDefaultFor(UserAccessLevel.Operator);
                restriction.SetRestriction(UserAccessLevel.Operator, MenuItems.MnuSaleReturn, UserRestrictionState.Allowed);
                BusinessDomain.RestrictionTree.InsertAfter(MenuItems.MnuSalesOrder, restriction);
            }
            menuItem = mainForm.MainMenu.FindMenuItem(MenuItems.MnuEditSaleReturn);
            // An existing edit restriction node is reused if the tree has one. The node is
            // inserted into the tree only in the branch that also creates the menu item.
            RestrictionNode editRestriction = BusinessDomain.RestrictionTree.FindNode(MenuItems.MnuEditSaleReturn)
                                     ?? new RestrictionNode(MenuItems.MnuEditSaleReturn, () => GetMenuTitle());
            if(menuItem == null)
            {
                menuItem = osIntegration.CreateMenuItem(MenuItems.MnuEditSaleReturn, () => GetMenuTitle());
                menuItem.SetImage(StringTable.GetString264());
                menuItem.Activated += HandleMnuEditSaleReturnActivated;
                BusinessDomain.RestrictionTree.InsertAfter(MenuItems.MnuEditSalesOrder, editRestriction);
                mainForm.MainMenu.InsertAfter(MenuItems.MnuEditSalesOrder, menuItem);
            }
            // Reprint follows the same pattern as edit, placed after the sales-order reprint entry
            // in both the restriction tree and the menu.
            menuItem = mainForm.MainMenu.FindMenuItem(MenuItems.MnuReprintSaleReturn);
            RestrictionNode reprintRestriction = BusinessDomain.RestrictionTree.FindNode(MenuItems.MnuReprintSaleReturn)
                                     ?? new RestrictionNode(MenuItems.MnuReprintSaleReturn, () => GetMenuTitle());
            if(menuItem == null)
            {
                menuItem = osIntegration.CreateMenuItem(MenuItems.MnuReprintSaleReturn, () => GetMenuTitle());
                menuItem.SetImage(StringTable.GetString264());
                menuItem.Activated += HandleMnuReprintSaleReturnActivated;
                BusinessDomain.RestrictionTree.InsertAfter(MenuItems.MnuReprintSalesOrder, reprintRestriction);
                mainForm.MainMenu.InsertAfter(MenuItems.MnuReprintSalesOrder, menuItem);
            }

            OSIntegration reportIntegration = PresentationDomain.OSIntegration;
            // Adds the report entry, bound to the SalesReportQuery type, only when the reports
            // tree has no node with this id.
            ReportEntryNode reportNode = PresentationDomain.ReportsTree.FindNode(MenuItems.MnuRepSaleReturns);
            if(reportNode == null)
            {
                reportNode = new ReportEntryNode(MenuItems.MnuRepSaleReturns, typeof(SalesReportQuery));
                PresentationDomain.ReportsTree.InsertAfter(MenuItems.MnuRepSalesOrder, reportNode);
            }
            MenuItemBase reportMenuItem = mainForm.MainMenu.FindMenuItem(MenuItems.MnuRepSaleReturns);
            // The title is given as a delegate, so it is formatted from the string-table pattern
            // and the translated menu title each time the item calls it.
            if(reportMenuItem == null)
                reportMenuItem = reportIntegration.CreateMenuItem(MenuItems.MnuRepSaleReturns, () => string.Format(StringTable.GetString428(), GetMenuTitle()))
                                .OnActivated(RunReport);

            MenuItemBase reportItem = reportMenuItem;
            // Unlike the other items, this insertion runs whether the report item was found or
            // newly created.
            mainForm.MainMenu.InsertAfter(MenuItems.MnuRepSalesOrder, reportItem, true);
            // Runs last, after all restriction nodes have been inserted.
            mainForm.RefreshRestrictions();
        }

        public void OpenSaleReturnPage(object sender, EventArgs e)
        {
            // Looks for a page whose exact runtime type is C, so a subclass would not match. The
            // first match becomes the current page and the method returns, and a new page is added
            // only when none is found.
            for(int i = 0; i < PresentationDomain.MainForm.WorkBook.PagesCount; i++)
            {
                WorkBookPage page = PresentationDomain.MainForm.WorkBook.GetPageAt(i);
                if(page.GetType() == typeof(C))
                {
                    PresentationDomain.MainForm.WorkBook.CurrentPage = page;
                    return;
                }
            }
            PresentationDomain.MainForm.AddNewPage(new C());
        }

        public void RunReport(object sender, EventArgs e)
        {
            // The clicked menu item is passed on as sender.
            PresentationDomain.CreateReport(sender);
        }

        /// <summary>
        /// One translated title serves every menu item and restriction node this class creates.
        /// </summary>
        internal static string GetMenuTitle()
        {
            return Translator.GetString(StringTable.GetString283());
        }
    }

    public class SaleOperationChooser: ChooseOperation<CashBookExtensions.MenuIds>
    {
        /// <summary>
        /// Forwards the option and choice type unchanged to the base constructor.
        /// </summary>
        public SaleOperationChooser(bool option, DocumentChoiceType documentChoiceType): base(option, documentChoiceType, OperationType.Any)
        {
        }

        protected override Gtk.Image GetIcon()
        {
            // Both icon methods load the same image name, the one GetIconName returns.
            return FormHelper.LoadImage(GetIconName());
        }

        protected override Gtk.Image GetSmallIcon()
        {
            return FormHelper.LoadImage(StringTable.GetString288());
        }

        protected override string GetIconName()
        {
            return StringTable.GetString288();
        }

        protected override void InitializeFormStrings()
        {
            base.InitializeFormStrings();
            dlgChoose.Title = Translator.GetString(StringTable.GetString289());
        }

        protected override void GetEntities()
        {
            // For storno choices, a not-equal-zero condition on the document date field is added
            // before the entities are fetched, so it applies to that fetch. After the base step
            // runs, entities is cast to IFilterable, which throws InvalidCastException if it does
            // not implement that interface.
            DataQuery dateFilter = GetDateFilter();
            if(choiceType == DocumentChoiceType.Storno)
            {
                dateFilter.Filters.Add(new DataFilter(DataFilterLogic.NotEqual, Operation.DocDateFld){Values = new object[]{0}});
            }
            entities = CashBookExtensions.MenuIds.A(dateFilter);
            base.GetEntities();
            ((IFilterable) entities).FilterProperties.Add(StringTable.GetString149());
        }

        protected override void AddPartnerColumn(ColumnController columns)
        {
            // The column binds to the same property name that GetEntities registers for filtering,
            // and its minimum width is 70.
            columns.Add(new Column(Translator.GetString(StringTable.GetString150()), StringTable.GetString149(), 0.2, StringTable.GetString149()){MinWidth = 70});
        }

        protected override string GetAnnulTitle()
        {
            return Translator.GetString(StringTable.GetString290());
        }

        protected override string GetAnnulQuestion()
        {
            return Translator.GetString(StringTable.GetString291());
        }

        protected override PreviewOperation GetPreviewWidget()
        {
            // The preview is shown in a CashBookPrintDialog.
            return new CashBookPrintDialog();
        }
    }

    #region Document template

    /// <summary>
    /// Registered under the template extension path, so the documenting system can find it.
    /// </summary>
    [Extension("/Warehouse/Business/Documenting/FromTemplate")]
    class SaleReturnFormProvider: CustomFormProvider
    {
        public override XElement GetFormRoot()
        {
            // Loads the XML named by the string-table entry from the assembly containing this
            // class and returns only its root element.
            return BusinessHelper.LoadXML(Assembly.GetExecutingAssembly(), StringTable.GetString292()).Root;
        }
    }

    #endregion
}
