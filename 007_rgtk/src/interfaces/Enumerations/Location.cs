/*
 * Nine locations, listed from the top row to the bottom row; TOP_LEFT is the default.
 */
namespace GTL_gtl_Interfaces
{
    public enum Location
    {
        TOP_LEFT,
        TOP,
        TOP_RIGHT,
        LEFT,
        CENTER,
        RIGHT,
        BOTTOM_LEFT,
        BOTTOM,
        BOTTOM_RIGHT
    }
}
