/*
 * Four legend positions; LEFT, declared first, is the default value.
 */
namespace GTL_gtl_Interfaces
{
    public enum LegendPosition
    {
        LEFT,
        RIGHT,
        TOP,
        BOTTOM
    }
}
