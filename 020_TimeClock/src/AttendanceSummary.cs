/*
 * Holds one employee's figures as six get-only values, each typed by its own type parameter and
 * set once in the constructor.
 */
namespace TimeClock
{
    /// <summary>One employee's hours over the chosen range, as the attendance panel lists them.</summary>
    public sealed class cb<TId, TName, THours, TOvertime, TDays, TOpen>
    {
        /// <summary>
        /// Each argument is stored as given, with no checks, so a null or negative value comes back
        /// unchanged from its property.
        /// </summary>
        public cb(TId employeeId, TName name, THours hours, TOvertime overtime, TDays days, TOpen open)
        {
            EmployeeId = employeeId;
            Name = name;
            Hours = hours;
            Overtime = overtime;
            Days = days;
            Open = open;
        }

        public TId EmployeeId { get; }
        public TName Name { get; }
        public THours Hours { get; }
        public TOvertime Overtime { get; }
        public TDays Days { get; }
        public TOpen Open { get; }
    }
}
