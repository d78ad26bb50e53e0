/*
 * Builds a fixed catalogue of ready-made report templates, each pairing a translated label and
 * description with a factory that turns a report name into a custom query definition. The factory
 * calls Query with a data source id ("payments", "operations", "store" or "lots"), the columns to
 * show, the fields offered as filters and, for most templates, a Period preset. When a preset is
 * given, Query builds a throwaway CustomQueryReport over the definition's custom query. The preset
 * then finds that report's date-range and choose filters through Find and sets them, and their
 * data filters are saved on the definition as its starting query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business;
using Warehouse.Business.Reporting;
using Warehouse.Data;

namespace Warehouse.Reports
{
    /// <summary>
    /// Aggregation applied to one column of a custom query; Column picks None unless an aggregate
    /// is passed.
    /// </summary>
    public enum CustomQueryAggregate
    {
        /// <summary>
        /// Default for Column; in the templates, the columns left at None are the ones shown beside
        /// the Sum and Count columns.
        /// </summary>
        None,
        Sum,
        Count,
        Avg,
        Min,
        Max
    }

    /// <summary>
    /// Ready-made templates for the most common analytics questions. Each one is a custom report
    /// definition (entity + columns + filters, and optionally a default period) plus a label and a
    /// short description.
    /// </summary>
    public static class CustomReportTemplates
    {
        /// <summary>
        /// Each entry takes two lambdas for label and description, so Translator.GetString runs
        /// when they are invoked rather than once at type load. The third lambda receives the
        /// report name and hands it to Query. readonly only fixes the reference: the List itself
        /// still accepts Add and Remove, and callers enumerate the templates in the order written
        /// here.
        /// </summary>
        public static readonly IList<CustomReportTemplate> All = new List<CustomReportTemplate>
        {
            // Cash: how much was collected each day and by payment type (this month).
            new CustomReportTemplate(
                () => Translator.GetString("Collections by payment type and day"),
                () => Translator.GetString("Amount collected each day by payment type (cash, card…). Sales of this month."),
                name => Query(name, "payments",
                    new[] { Column(DataField.ReportValuePaymentShortDate), Column(DataField.ReportValuePaymentPayMethod), Column(DataField.ReportValuePaymentAmount, CustomQueryAggregate.Sum) },
                    new[] { DataField.ReportValuePaymentShortDate, DataField.ReportValuePaymentTypeId, DataField.ReportValuePaymentPayMethod },
                    Period(DataField.ReportValuePaymentShortDate, FilterDateRange.DateRanges.ThisMonth, DataField.ReportValuePaymentTypeId, OperationType.Sales))
                ),

            // Cash closing per user: what each one collected today, by payment type.
            new CustomReportTemplate(
                () => Translator.GetString("Cash closing by user"),
                () => Translator.GetString("What each user collected today, by payment type, and how many payments."),
                name => Query(name, "payments",
                    new[] { Column(DataField.ReportValuePaymentUserName), Column(DataField.ReportValuePaymentPayMethod), Column(DataField.ReportValuePaymentAmount, CustomQueryAggregate.Sum), Column(DataField.ReportValuePaymentId, CustomQueryAggregate.Count) },
                    new[] { DataField.ReportValuePaymentShortDate, DataField.ReportValuePaymentTypeId, DataField.LocationName },
                    Period(DataField.ReportValuePaymentShortDate, FilterDateRange.DateRanges.Today, DataField.ReportValuePaymentTypeId, OperationType.Sales))
                ),

            // Collections in each location (this month).
            new CustomReportTemplate(
                () => Translator.GetString("Collections by location"),
                () => Translator.GetString("Amount collected in each location by payment type. Sales of this month."),
                name => Query(name, "payments",
                    new[] { Column(DataField.LocationName), Column(DataField.ReportValuePaymentPayMethod), Column(DataField.ReportValuePaymentAmount, CustomQueryAggregate.Sum) },
                    new[] { DataField.ReportValuePaymentShortDate, DataField.ReportValuePaymentTypeId },
                    Period(DataField.ReportValuePaymentShortDate, FilterDateRange.DateRanges.ThisMonth, DataField.ReportValuePaymentTypeId, OperationType.Sales))
                ),

            // Collections at certain times and dates (hour of the day, this month).
            new CustomReportTemplate(
                () => Translator.GetString("Collections by hour"),
                () => Translator.GetString("Amount collected in each hour of the day, by payment type. Sales of this month."),
                name => Query(name, "payments",
                    new[] { Column(DataField.ReportValuePaymentHour), Column(DataField.ReportValuePaymentPayMethod), Column(DataField.ReportValuePaymentAmount, CustomQueryAggregate.Sum) },
                    new[] { DataField.ReportValuePaymentShortDate, DataField.ReportValuePaymentTypeId, DataField.LocationName },
                    Period(DataField.ReportValuePaymentShortDate, FilterDateRange.DateRanges.ThisMonth, DataField.ReportValuePaymentTypeId, OperationType.Sales))
                ),

            // Sales by item group (this month).
            new CustomReportTemplate(
                () => Translator.GetString("Sales by item group"),
                () => Translator.GetString("Quantity, amount and margin sold of each item group. This month."),
                name => Query(name, "operations",
                    new[] { Column(DataField.ItemsGroupName), Column(DataField.ReportValueOperationItemQuantity, CustomQueryAggregate.Sum), Column(DataField.ReportValueOperationSubtotal, CustomQueryAggregate.Sum), Column(DataField.ReportValueOperationMargin, CustomQueryAggregate.Sum) },
                    new[] { DataField.ReportValueOperationDate, DataField.LocationName },
                    Period(DataField.ReportValueOperationDate, FilterDateRange.DateRanges.ThisMonth, DataField.ReportValueOperationType, OperationType.Sales))
                ),

            // Sales by item (this month).
            new CustomReportTemplate(
                () => Translator.GetString("Best-selling items"),
                () => Translator.GetString("Quantity and amount sold of each item. This month; sort by clicking a column."),
                name => Query(name, "operations",
                    new[] { Column(DataField.ItemName), Column(DataField.ReportValueOperationItemQuantity, CustomQueryAggregate.Sum), Column(DataField.ReportValueOperationSubtotal, CustomQueryAggregate.Sum) },
                    new[] { DataField.ReportValueOperationDate, DataField.ItemsGroupName, DataField.LocationName },
                    Period(DataField.ReportValueOperationDate, FilterDateRange.DateRanges.ThisMonth, DataField.ReportValueOperationType, OperationType.Sales))
                ),

            // Margin by item: the profitable ones (this month).
            new CustomReportTemplate(
                () => Translator.GetString("Margin by item"),
                () => Translator.GetString("Sales, cost, margin and margin % of each item (without VAT). This month."),
                name => Query(name, "operations",
                    new[] { Column(DataField.ItemName), Column(DataField.ReportValueOperationSubtotal, CustomQueryAggregate.Sum), Column(DataField.ReportValueOperationCost, CustomQueryAggregate.Sum), Column(DataField.ReportValueOperationMargin, CustomQueryAggregate.Sum), Column(DataField.ReportValueOperationMarginRate, CustomQueryAggregate.Sum) },
                    new[] { DataField.ReportValueOperationDate, DataField.ItemsGroupName, DataField.LocationName },
                    Period(DataField.ReportValueOperationDate, FilterDateRange.DateRanges.ThisMonth, DataField.ReportValueOperationType, OperationType.Sales))
                ),

            // Sales by operator (this month).
            new CustomReportTemplate(
                () => Translator.GetString("Sales by operator"),
                () => Translator.GetString("Quantity and amount sold by each operator or waiter. This month."),
                name => Query(name, "operations",
                    new[] { Column(DataField.ReportValueOperationWaiterName), Column(DataField.ReportValueOperationItemQuantity, CustomQueryAggregate.Sum), Column(DataField.ReportValueOperationSubtotal, CustomQueryAggregate.Sum) },
                    new[] { DataField.ReportValueOperationDate, DataField.LocationName },
                    Period(DataField.ReportValueOperationDate, FilterDateRange.DateRanges.ThisMonth, DataField.ReportValueOperationType, OperationType.Sales))
                ),

            // Who buys a lot, with their group (this month).
            new CustomReportTemplate(
                () => Translator.GetString("Sales by customer"),
                () => Translator.GetString("Amount sold to each customer, with their group. This month."),
                name => Query(name, "operations",
                    new[] { Column(DataField.ReportValueOperationPartnerName), Column(DataField.ReportValueOperationPartnerTypeName), Column(DataField.ReportValueOperationSubtotal, CustomQueryAggregate.Sum) },
                    new[] { DataField.ReportValueOperationDate, DataField.ReportValueOperationPartnerTypeName },
                    Period(DataField.ReportValueOperationDate, FilterDateRange.DateRanges.ThisMonth, DataField.ReportValueOperationType, OperationType.Sales))
                ),

            // Busy hours (this month).
            new CustomReportTemplate(
                () => Translator.GetString("Sales by hour"),
                () => Translator.GetString("Amount and quantity sold in each hour of the day: the busy hours. This month."),
                name => Query(name, "operations",
                    new[] { Column(DataField.ReportValueOperationHour), Column(DataField.ReportValueOperationSubtotal, CustomQueryAggregate.Sum), Column(DataField.ReportValueOperationItemQuantity, CustomQueryAggregate.Sum) },
                    new[] { DataField.ReportValueOperationDate, DataField.LocationName },
                    Period(DataField.ReportValueOperationDate, FilterDateRange.DateRanges.ThisMonth, DataField.ReportValueOperationType, OperationType.Sales))
                ),

            // Busy days of the week (this month).
            new CustomReportTemplate(
                () => Translator.GetString("Sales by day of the week"),
                () => Translator.GetString("Amount sold each day of the week. This month."),
                name => Query(name, "operations",
                    new[] { Column(DataField.ReportValueOperationDayOfWeek), Column(DataField.ReportValueOperationSubtotal, CustomQueryAggregate.Sum) },
                    new[] { DataField.ReportValueOperationDate, DataField.LocationName },
                    Period(DataField.ReportValueOperationDate, FilterDateRange.DateRanges.ThisMonth, DataField.ReportValueOperationType, OperationType.Sales))
                ),

            // Evolution by month: how the business goes (this year), with margin and margin %.
            new CustomReportTemplate(
                () => Translator.GetString("Sales by month"),
                () => Translator.GetString("Amount, margin and margin % of each month. This year."),
                name => Query(name, "operations",
                    new[] { Column(DataField.ReportValueOperationMonth), Column(DataField.ReportValueOperationSubtotal, CustomQueryAggregate.Sum), Column(DataField.ReportValueOperationMargin, CustomQueryAggregate.Sum), Column(DataField.ReportValueOperationMarginRate, CustomQueryAggregate.Sum) },
                    new[] { DataField.ReportValueOperationDate, DataField.LocationName },
                    Period(DataField.ReportValueOperationDate, FilterDateRange.DateRanges.ThisYear, DataField.ReportValueOperationType, OperationType.Sales))
                ),

            // What was bought and from whom (this month).
            new CustomReportTemplate(
                () => Translator.GetString("Purchases by supplier"),
                () => Translator.GetString("Amount bought from each supplier. This month."),
                name => Query(name, "operations",
                    new[] { Column(DataField.ReportValueOperationPartnerName), Column(DataField.ReportValueOperationCost, CustomQueryAggregate.Sum) },
                    new[] { DataField.ReportValueOperationDate, DataField.LocationName },
                    Period(DataField.ReportValueOperationDate, FilterDateRange.DateRanges.ThisMonth, DataField.ReportValueOperationType, OperationType.Purchases))
                ),

            // Stock of each item in each warehouse, by item group.
            new CustomReportTemplate(
                () => Translator.GetString("Stock by location and group"),
                () => Translator.GetString("Quantity in stock of each item, by location and item group."),
                name => Query(name, "store",
                    new[] { Column(DataField.LocationName), Column(DataField.ItemsGroupName), Column(DataField.ItemName), Column(DataField.ReportValueStoreQuantity, CustomQueryAggregate.Sum) },
                    new[] { DataField.LocationName, DataField.ItemsGroupName },
                    null)
                ),

            // Lots with their expiry date (otherwise you only see quantities, not when).
            new CustomReportTemplate(
                () => Translator.GetString("Lots by expiry date"),
                () => Translator.GetString("Lots in stock with their expiry date and quantity; filter by the expiry date."),
                name => Query(name, "lots",
                    new[] { Column(DataField.ItemName), Column(DataField.ReportValueLotLotCode), Column(DataField.ReportValueLotExpiryDate), Column(DataField.ReportValueStoreQuantity, CustomQueryAggregate.Sum) },
                    new[] { DataField.ReportValueLotExpiryDate, DataField.LocationName },
                    null)
                ),
        };

        private const CustomQueryAggregate Sum = CustomQueryAggregate.Sum;

        /// <summary>
        /// Wraps the enum field in a DbField and pairs it with an aggregate.
        /// Column(DataField.ItemName) yields a plain column, while
        /// Column(DataField.ReportValueOperationSubtotal, CustomQueryAggregate.Sum) yields a summed
        /// one.
        /// </summary>
        private static CustomQueryColumn Column(DataField field, CustomQueryAggregate aggregate = CustomQueryAggregate.None)
        {
            return new CustomQueryColumn(new DbField(field), aggregate);
        }

        /// <summary>
        /// Produces a definition that always names CustomQueryReport as its report type, so every
        /// template opens through the same report class and differs only in source, columns,
        /// filters and preset. columns and filters must be non-null, since LINQ's ToList and Select
        /// throw ArgumentNullException on a null source; preset may be null.
        /// </summary>
        private static CustomReportDefinition Query(string name, string sourceId, CustomQueryColumn[] columns, DataField[] filters, Action<CustomQueryReport> preset = null)
        {
            // BaseReportType holds the assembly-qualified type name as a string, a form that
            // Type.GetType can resolve. Filters are stored as enum names, so
            // DataField.LocationName becomes "LocationName". Columns is a new list copied from the
            // array, so later edits to the definition do not touch the array.
            CustomReportDefinition def = new CustomReportDefinition
            {
                Name = name,
                BaseMenuName = null,
                BaseReportType = typeof(CustomQueryReport).AssemblyQualifiedName,
                AskFilters = true,
                CustomQuery = new CustomQueryDefinition
                {
                    SourceId = sourceId,
                    Columns = columns.ToList(),
                    Filters = filters.Select(f => f.ToString()).ToList()
                }
            };

            // With no preset, as in the stock and lots templates, def.Query is not assigned here
            // and keeps whatever the definition type gives it by default.
            if (preset != null)
            {
                // The report is built only after def.CustomQuery is fully populated, because the
                // preset searches report.Filters and can only change filters that this report
                // exposes.
                CustomQueryReport report = new CustomQueryReport(def.CustomQuery);
                // The preset mutates filters on this temporary report. Nothing is stored on the
                // definition until the loop below copies the filters out.
                preset(report);
                // A fresh query from ReportProvider receives one data filter per report filter, in
                // the report's order. This includes filters the preset did not touch, so the saved
                // query carries the full filter set and not just the preset ones.
                DataQuery query = ReportProvider.CreateDataQuery();
                foreach (FilterBase f in report.Filters)
                    query.Filters.Add(f.GetDataFilter());
                // Storing the query is what makes the chosen period and operation type part of the
                // definition itself rather than only of the discarded report instance.
                def.Query = query;
            }

            return def;
        }

        /// <summary>
        /// Returns the first filter of type T whose FilteredFields contains an entry with
        /// StrongField equal to field, or null when none matches. OfType narrows by filter kind
        /// first, so for example Find&lt;FilterChoose&gt;(report,
        /// DataField.ReportValuePaymentTypeId) ignores a date filter even if it covered the same
        /// field.
        /// </summary>
        private static T Find<T>(ReportQueryBase report, DataField field) where T : FilterBase
        {
            return report.Filters.OfType<T>().FirstOrDefault(f => f.FilteredFields.Any(x => x.StrongField == field));
        }

        /// <summary>
        /// Returns a closure, so no filter is touched until Query invokes it on a report.
        /// DataField.UnknownMax acts as the "no type filter" marker, and type defaults to Sales.
        /// Worked case from the first template: the filter on ReportValuePaymentShortDate gets
        /// ThisMonth, and the choose filter on ReportValuePaymentTypeId gets
        /// (int)OperationType.Sales.
        /// </summary>
        private static Action<CustomQueryReport> Period(DataField dateField, FilterDateRange.DateRanges range, DataField typeField = DataField.UnknownMax, OperationType type = OperationType.Sales)
        {
            return report =>
            {
                // If the report has no date-range filter on dateField, the range is skipped
                // without error and the saved query keeps that filter's unset state.
                FilterDateRange dates = Find<FilterDateRange>(report, dateField);
                if (dates != null)
                    dates.SetDateRange(range);

                // The type filter is only looked up when a real field was passed, so a call that
                // leaves typeField at its default touches only the date range.
                if (typeField != DataField.UnknownMax)
                {
                    // A missing choose filter is skipped the same way as a missing date filter.
                    FilterChoose choose = Find<FilterChoose>(report, typeField);
                    // The choice is passed as the enum's integer value. The purchases template
                    // passes OperationType.Purchases here, while the sales-based templates use
                    // OperationType.Sales.
                    if (choose != null)
                        choose.SetData((int)type);
                }
            };
        }
    }
}
