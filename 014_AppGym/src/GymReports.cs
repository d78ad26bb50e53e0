/*
 * Defines five gym reports on the shared ReportQueryBase pattern. Each constructor sets a
 * translated Name, then registers the filters and the sort order the report offers. Each
 * ExecuteReport override hands the incoming DataQuery to its own method on
 * BusinessDomain.DataAccessProvider and returns that result unchanged. The data provider does all
 * of the querying and grouping; these classes only declare which fields can be filtered and
 * sorted.
 */
using Warehouse.Business;
using Warehouse.Business.Reporting;
using Warehouse.Data;
using App.Strings;

namespace App.Gym;

/// <summary>Check-in history: who came in, when, and with what status.</summary>
public class CheckinsReport : ReportQueryBase
{
    public CheckinsReport()
    {
        Name = Translator.GetString(StringTable.GetString1068());
        // Check-in time is filtered on the reservation check date-time field, the same field that
        // leads the sort order below.
        AppendFilter(new FilterDateTimeRange(true, true, DataFilterLabel.CheckinTime, DataField.ResvCheckDateTime));
        AppendFilter(new FilterFind(true, true, DataFilterLabel.Member, DataField.PartnerId));
        AppendFilter(new FilterFind(false, true, DataFilterLabel.ResourceName, DataField.ResourceName));
        AppendFilter(new FilterFind(false, true, DataFilterLabel.Status, DataField.ResvStatus));
        // Rows sort by check-in time, then member, then status, so a member's repeated visits stay
        // in time order.
        AppendOrder(new Order(DataField.ResvCheckDateTime, DataField.PartnerId, DataField.ResvStatus));
    }

    public override DataQueryResult ExecuteReport(DataQuery query)
    {
        // The data provider does all the fetching; the report adds no processing of its own.
        return BusinessDomain.DataAccessProvider.ReportResvCheckins(query);
    }
}

/// <summary>Check-ins spread over the clock and the week: when the place is actually busy.</summary>
public class CheckinsByHourReport : ReportQueryBase
{
    public CheckinsByHourReport()
    {
        Name = Translator.GetString(StringTable.GetString1069());
        AppendFilter(new FilterDateTimeRange(true, false, DataFilterLabel.CheckinTime, DataField.ResvCheckDateTime));
        AppendFilter(new FilterFind(false, false, DataFilterLabel.Member, DataField.PartnerId));
        // Sorts on the two grouping columns the provider fills in, so the output follows whatever
        // buckets ReportResvCheckinsByHour builds.
        AppendOrder(new Order(DataField.GroupAttribute1, DataField.GroupAttribute2));
    }

    public override DataQueryResult ExecuteReport(DataQuery query)
    {
        return BusinessDomain.DataAccessProvider.ReportResvCheckinsByHour(query);
    }
}

/// <summary>Classes held and how full they ran.</summary>
public class ClassAttendanceReport : ReportQueryBase
{
    public ClassAttendanceReport()
    {
        Name = Translator.GetString(StringTable.GetString1070());
        AppendFilter(new FilterDateTimeRange(true, true, DataFilterLabel.ClassTime, DataField.ReserveStartDate));
        AppendFilter(new FilterFind(false, true, DataFilterLabel.ItemsGroupName, DataField.ItemsGroupName));
        // The Trainer label maps to the Clerk field, so trainer filtering matches against the
        // clerk recorded on the class.
        AppendFilter(new FilterFind(false, true, DataFilterLabel.Trainer, DataField.Clerk));
        AppendOrder(new Order(DataField.ReserveStartDate, DataField.ItemsGroupName, DataField.Clerk, DataField.ResvResourceName));
    }

    public override DataQueryResult ExecuteReport(DataQuery query)
    {
        return BusinessDomain.DataAccessProvider.ReportResvClassAttendance(query);
    }
}

/// <summary>Members who were coming in and have stopped, longest absence first. It opens with
/// <see cref="InactiveMembersReport.DefaultDays"/> days of silence applied.</summary>
public class InactiveMembersReport : ReportQueryBase
{
    /// <summary>
    /// Default threshold in days; it is seeded into the days-since-check-in filter as text.
    /// </summary>
    public const int DefaultDays = 15;

    public InactiveMembersReport()
    {
        Name = Translator.GetString(StringTable.GetString1071());
        // ValueGreaterEqual with the default of 15 keeps members whose days since their last
        // check-in are 15 or more.
        AppendFilter(new DefaultedFilter(true, true, DataFilterLabel.LastCheckinAt, DataFilterLogic.ValueGreaterEqual, DefaultDays.ToString(), DataField.DaysSinceCheckin));
        AppendFilter(new FilterFind(false, true, DataFilterLabel.Member, DataField.PartnerId));
        AppendFilter(new FilterFind(false, true, DataFilterLabel.ItemsGroupName, DataField.ItemsGroupName));
        // The Desc direction puts the largest days-since-check-in first, which is the longest
        // absence.
        AppendOrder(new Order(DataField.DaysSinceCheckin, DataField.PartnerId, DataField.GroupEmail) { Direction = SortDirection.Desc });
    }

    public override DataQueryResult ExecuteReport(DataQuery query)
    {
        return BusinessDomain.DataAccessProvider.ReportResvInactive(query);
    }
}

/// <summary>Membership sales over time.</summary>
public class MembershipFlowReport : ReportQueryBase
{
    public MembershipFlowReport()
    {
        Name = Translator.GetString(StringTable.GetString1072());
        // This report filters on a plain date range over the sale date, unlike the date-time
        // ranges the check-in reports use.
        AppendFilter(new FilterDateRange(true, false, DataFilterLabel.SoldAt, DataField.Date));
        AppendOrder(new Order(DataField.GroupDate, DataField.GroupField, DataField.GroupClassFieldsId, DataField.SeatsNum));
    }

    public override DataQueryResult ExecuteReport(DataQuery query)
    {
        return BusinessDomain.DataAccessProvider.ReportResvMembershipFlow(query);
    }
}
