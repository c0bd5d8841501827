// CALRIRA model CrosstabSummaryPosition enum

namespace GTL_CALRIRA_Interfaces
{
    public enum CrosstabSummaryPosition
    {
        BEFORE,
        AFTER
    }
}
