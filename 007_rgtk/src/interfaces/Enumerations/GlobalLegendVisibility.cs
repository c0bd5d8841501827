/*
 * Global legend visibility, OFF or AUTO; OFF is zero, so it is the default.
 */
namespace GTL_gtl_Interfaces
{
    public enum GlobalLegendVisibility
    {
        OFF,
        AUTO
    }
}
