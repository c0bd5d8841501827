/*
 * Two continuous legend value styles; AUTO is zero and thus the default.
 */
namespace GTL_gtl_Interfaces
{
    public enum ContinuousLegendValueStyle
    {
        AUTO,
        INFLECTIONS
    }
}
