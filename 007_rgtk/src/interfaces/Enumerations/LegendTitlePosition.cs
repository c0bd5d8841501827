/*
 * Legend title positions, LEFT or TOP; LEFT is the zero default.
 */
namespace GTL_gtl_Interfaces
{
    public enum LegendTitlePosition
    {
        LEFT,
        TOP
    }
}
