// CALRIRA model BinUnit enum

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Implicit underlying values follow declaration order, so YEAR is 0 and TIMEOFDAY is 13;
    /// reordering members changes them.
    /// </summary>
    public enum BinUnit
    {
        YEAR,
        QUARTER,
        MONTH,
        DAY,
        WEEK,
        WEEKOFYEAR,
        WEEKOFMONTH,
        DAYOFYEAR,
        DAYOFMONTH,
        DAYOFWEEK,
        HOUR,
        MINUTE,
        SECOND,
        TIMEOFDAY
    }
}
