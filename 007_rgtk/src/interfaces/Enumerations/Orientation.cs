/*
 * Orientations HORIZONTAL or VERTICAL; HORIZONTAL is the zero default value.
 */
namespace GTL_gtl_Interfaces
{
    public enum Orientation
    {
        HORIZONTAL,
        VERTICAL
    }
}
