/*
 * Twelve time intervals, AUTO and then SECOND through YEAR; AUTO is zero, so it is the default
 * value.
 */
namespace GTL_gtl_Interfaces
{
    public enum TimeInterval
    {
        AUTO,
        SECOND,
        MINUTE,
        HOUR,
        DAY,
        TENDAY,
        WEEK,
        SEMIMONTH,
        MONTH,
        QUARTER,
        SEMIYEAR,
        YEAR
    }
}
