/*
 * Legend locations; OUTSIDE is declared first, so it is the default.
 */
namespace GTL_gtl_Interfaces
{
    public enum LegendLocation
    {
        OUTSIDE,
        INSIDE
    }
}
