// CALRIRA model CrosstabStylePrecedence enum

namespace GTL_CALRIRA_Interfaces
{
    public enum CrosstabStylePrecedence
    {
        ROW,
        COLUMN
    }
}
