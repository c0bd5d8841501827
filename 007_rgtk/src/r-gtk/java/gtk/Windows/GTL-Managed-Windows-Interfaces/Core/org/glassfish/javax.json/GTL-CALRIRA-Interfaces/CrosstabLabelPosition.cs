// CALRIRA model CrosstabLabelPosition enum

namespace GTL_CALRIRA_Interfaces
{
    public enum CrosstabLabelPosition
    {
        TOP,
        BOTTOM,
        LEFT
    }
}
