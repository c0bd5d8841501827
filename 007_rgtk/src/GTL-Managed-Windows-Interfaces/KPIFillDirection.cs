/*
 * Direction a KPI fill runs in: horizontal (0) or vertical (1).
 */
namespace GTL_CALRIRA_Interfaces
{
    public enum KPIFillDirection
    {
        HORIZONTAL, VERTICAL
    }
}
