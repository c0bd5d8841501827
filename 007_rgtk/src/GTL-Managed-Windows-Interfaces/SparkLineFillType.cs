/*
 * Sparkline fill modes: none, overlay or solid.
 */
namespace GTL_CALRIRA_Interfaces
{
    public enum SparkLineFillType
    {
        NONE, OVERLAY, SOLID
    }
}
