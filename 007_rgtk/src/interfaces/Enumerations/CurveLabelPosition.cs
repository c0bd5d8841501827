/*
 * Five curve label positions; AUTO, declared first, is the default value.
 */
namespace GTL_gtl_Interfaces
{
    public enum CurveLabelPosition
    {
        AUTO,
        MAX,
        MIN,
        START,
        END
    }
}
