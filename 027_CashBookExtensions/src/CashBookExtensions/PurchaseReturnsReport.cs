/*
 * Defines the purchase-return report query and the form template provider for purchase-return
 * documents. The query constructor sets a localized name, appends its filters in a fixed sequence
 * and sorts by date, time, number and series. The provider loads an XML form from this assembly.
 */
using System.Reflection;
using System.Xml.Linq;
using App.Localization;
using ValtaTro.Addins;
using Warehouse.Data;
using Warehouse.Business.Reporting;
using Warehouse.Component.Dialogs;
using Warehouse.Component.Documenting;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Data.Model;
using Warehouse.Business;
using Warehouse.Business.Entities;

namespace CashBookExtensions
{
    /// <summary>
    /// Purchase return document query
    /// </summary>
    public class PurchaseReturnsReport: ReportQueryBase
    {
        /// <summary>
        /// Filters are appended one by one in the sequence written here, and the sort order is set
        /// last.
        /// </summary>
        public PurchaseReturnsReport()
        {
            Name = Translator.GetString(StringTable.GetString271());
            // The whole-period range on the date field comes first, before the mode-dependent
            // filter.
            AppendFilter(new FilterRange(true, true, DataFilterLabel.DocumentPeriod, Operation.DocDateFld));
            // The second filter depends on the 24-hour mode setting: a combined date-time range on
            // the date-time field in 24-hour mode, otherwise a date range on the date field.
            if(BusinessDomain.AppConfiguration.Mode24Hours)
                AppendFilter(new FilterDateTimeRange(true, true, DataFilterLabel.DocumentTimePeriod, Operation.DocDateTimeFld));
            else
                AppendFilter(new FilterDateRange(true, true, DataFilterLabel.DocumentDatePeriod, Operation.DocDateFld));
            AppendFilter(new FilterFind(false, true, DataFilterLabel.DocumentSeries, Operation.DocSeriesFld));
            AppendFilter(new FilterFind(true, true, DataFilterLabel.DocumentNumber, Operation.DocNumberFld));
            // A single flags filter covers the flags, parent id and document id fields.
            AppendFilter(new FilterFind(false, true, DataFilterLabel.OperationFlags, Operation.FlagsFld, Operation.ParentIDFld, Operation.DocumentIDFld));
            AppendFilter(new FilterFind(false, true, DataFilterLabel.OperationNotes, Operation.DocumentNotesFld, Operation.NotesFld, Operation.ShippingNotesFld));
            AppendFilter(new FilterGroupFind(false, true, DataFilterLabel.OperationNodeNumber, Operation.NodeNumberFld));
            // The base class supplies the lot filters at this point in the sequence.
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
            // Within a date, rows are ordered by time, then by document number and series.
            AppendOrder(new Warehouse.Business.Reporting.Order(Operation.DocDateFld, Operation.DocTimeFld, Operation.DocNumberFld, Operation.DocSeriesFld));
        }
    }

    #region Document template

    /// <summary>
    /// Registered under the template extension path used by the documenting system.
    /// </summary>
    [Extension("/Warehouse/Business/Documenting/FromTemplate")]
    class PurchaseReturnFormProvider: CustomFormProvider
    {
        public override XElement GetFormRoot()
        {
            // Reads the XML named by the string-table entry from the assembly holding this class
            // and returns its root element.
            return BusinessHelper.LoadXML(Assembly.GetExecutingAssembly(), StringTable.GetString282()).Root;
        }
    }

    #endregion
}
