/*
 * Four sides where a KPI label can sit: top, bottom, left or right.
 */
namespace GTL_CALRIRA_Interfaces
{
    public enum KPILabelPosition
    {
        TOP, BOTTOM, LEFT, RIGHT
    }
}
