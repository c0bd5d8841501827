/*
 * Ten data label positions; AUTO is zero, followed by nine placements from TOP_RIGHT to
 * BOTTOM_RIGHT.
 */
namespace GTL_gtl_Interfaces
{
    public enum DataLabelPosition
    {
        AUTO,
        TOP_RIGHT,
        TOP,
        TOP_LEFT,
        LEFT,
        CENTER,
        RIGHT,
        BOTTOM_LEFT,
        BOTTOM,
        BOTTOM_RIGHT
    }
}
