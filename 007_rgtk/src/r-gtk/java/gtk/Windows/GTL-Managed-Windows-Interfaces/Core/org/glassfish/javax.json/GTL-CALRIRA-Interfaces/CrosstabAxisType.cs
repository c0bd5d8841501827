// CALRIRA model CrosstabAxisType enum

namespace GTL_CALRIRA_Interfaces
{
    public enum CrosstabAxisType
    {
        COLUMN,
        ROW
    }
}
