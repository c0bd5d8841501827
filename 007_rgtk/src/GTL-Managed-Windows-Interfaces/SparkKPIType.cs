/*
 * Six spark KPI styles, from BULLET (0) to SLIDER (5).
 */
namespace GTL_CALRIRA_Interfaces
{
    public enum SparkKPIType
    {
        BULLET, DIAL, ICON, THERMOMETER, SPEEDOMETER, SLIDER
    }
}
