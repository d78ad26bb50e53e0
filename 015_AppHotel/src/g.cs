/*
 * Defines the hotel reports. Each report class sets a translated name, its filters and its sort
 * order in the constructor, and its ExecuteReport hands the query to a matching DataAccessProvider
 * method. FilterChoiceHelper puts an extra first option with key -1 in front of the status and
 * clean-state choice lists. The occupancy-by-day report has no filters and calls the provider with
 * a fixed date window.
 */
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Reporting;
using Warehouse.Business.Resv;
using Warehouse.Data;

namespace App.Hotel
{
    internal static class FilterChoiceHelper
    {
        /// <summary>
        /// Returns a new array: the pair (-1, translated pooled text) first, then every input pair
        /// in its original order. The input array is not changed, and an empty input gives a
        /// one-element result.
        /// </summary>
        public static KeyValuePair<int, string>[] PrependNoneOption(KeyValuePair<int, string>[] values)
        {
            var result = new List<KeyValuePair<int, string>> { new KeyValuePair<int, string>(-1, Translator.GetString(Resources.StringPool.GetString173())) };
            result.AddRange(values);
            return result.ToArray();
        }
    }

    public class ResvStaysReport : ReportQueryBase
    {
        public ResvStaysReport()
        {
            Name = Translator.GetString("Stays");
            AppendFilter(new FilterDateTimeRange(true, true, DataFilterLabel.DateAndTime, DataField.DocDate));
            // The status choices filter on DocType and include the -1 entry at the head.
            AppendFilter(new FilterChoose(true, true, FilterChoiceHelper.PrependNoneOption(Booking.GetAllStatuses()), DataFilterLabel.Status, DataField.DocType));
            AppendFilter(new FilterFind(false, true, DataFilterLabel.PartyName, DataField.PartyCode));
            AppendFilter(new FilterFind(false, true, DataFilterLabel.Location, DataField.LocationCode));
            // Rows are sorted by document date first, then location, then party code.
            AppendOrder(new Order(DataField.DocDate, DataField.LocationCode, DataField.PartyCode));
        }
        public override DataQueryResult ExecuteReport(DataQuery query) => BusinessDomain.DataAccessProvider.ReportResvStays(query);
    }


    public class OccupancyReport : ReportQueryBase
    {
        public OccupancyReport()
        {
            Name = Translator.GetString("Occupancy");
            AppendFilter(new FilterDateTimeRange(true, false, DataFilterLabel.DateAndTime, DataField.DocDate));
            AppendOrder(new Order(DataField.ItemCode, DataField.ResvDate));
        }
        public override DataQueryResult ExecuteReport(DataQuery query) => BusinessDomain.DataAccessProvider.ReportResvOccupancy(query);
    }

   
    public class FolioChargesReport : ReportQueryBase
    {
        public FolioChargesReport()
        {
            Name = Translator.GetString("Folio charges");
            // The date-range filter carries the delivery-date label but applies to the DueDate
            // field.
            AppendFilter(new FilterDateTimeRange(true, true, DataFilterLabel.DeliveryDate, DataField.DueDate));
            AppendFilter(new FilterFind(false, true, DataFilterLabel.PartyName, DataField.PartyCode));
            AppendFilter(new FilterFind(false, true, DataFilterLabel.Item, DataField.ItemId));
            AppendFilter(new FilterFind(false, true, DataFilterLabel.IdentityCode, DataField.IdentityCode));
            AppendOrder(new Order(DataField.DueDate, DataField.PartyCode, DataField.ItemId));
        }
        public override DataQueryResult ExecuteReport(DataQuery query) => BusinessDomain.DataAccessProvider.ReportResvFolioCharges(query);
    }

    // Occupancy per day over a trailing 30-day period; no user date filter.
    public class OccupancyByDayReport : ReportQueryBase
    {
        public OccupancyByDayReport()
        {
            Name = Translator.GetString("Occupancy by day");
            // With no filters appended, this ordering is all the user-facing query definition this
            // report adds.
            AppendOrder(new Order(DataField.Code, DataField.ResvDay));
        }

        public override DataQueryResult ExecuteReport(DataQuery query)
        {
            // The window start is BusinessDomain.Today minus 30 days; for example, if today is the
            // 31st of a month, the start is the 1st. The provider also receives the value 91 as
            // given.
            return BusinessDomain.DataAccessProvider.ReportResvOccupancyByDay(query, BusinessDomain.Today.AddDays(-30), 91);
        }
    }

    // Housekeeping board: rooms with their clean state.
    public class HousekeepingReport : ReportQueryBase
    {
        public HousekeepingReport()
        {
            Name = Translator.GetString("Housekeeping");
            // The clean-state choices come from Resource.GetAllCleanStates, with the -1 entry
            // placed first.
            AppendFilter(new FilterChoose(true, true, FilterChoiceHelper.PrependNoneOption(Resource.GetAllCleanStates()), DataFilterLabel.CleanState, DataField.CleanState));
            AppendFilter(new FilterFind(false, true, DataFilterLabel.Location, DataField.LocationCode));
            // Sorted by display text first, then by clean state.
            AppendOrder(new Order(DataField.DisplayText, DataField.CleanState));
        }
        public override DataQueryResult ExecuteReport(DataQuery query) => BusinessDomain.DataAccessProvider.ReportResvHousekeeping(query);
    }
}
