/*
 * Two orientations for layout elements; VERTICAL is declared first, so its value is 0.
 */
namespace GTL_CALRIRA_Interfaces
{
    public enum LayoutElementOrientation
    {
        VERTICAL, HORIZONTAL
    }
}
