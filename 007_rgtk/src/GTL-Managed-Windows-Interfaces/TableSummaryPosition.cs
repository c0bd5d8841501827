/*
 * Places a table summary before (0) or after (1).
 */
namespace GTL_CALRIRA_Interfaces
{
    public enum TableSummaryPosition
    {
        BEFORE, AFTER
    }
}
