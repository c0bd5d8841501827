/*
 * Curve label locations, OUTSIDE or INSIDE; OUTSIDE is the zero default value.
 */
namespace GTL_gtl_Interfaces
{
    public enum CurveLabelLocation
    {
        OUTSIDE,
        INSIDE
    }
}
