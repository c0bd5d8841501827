// CALRIRA model CrosstabLayout enum

namespace GTL_CALRIRA_Interfaces
{
    public enum CrosstabLayout
    {
        LEVEL,
        INDENTED,
        ODSLEVEL
    }
}
