/*
 * Table label positions: top, bottom or left; there is no right member.
 */
namespace GTL_CALRIRA_Interfaces
{
    public enum TableLabelPosition
    {
        TOP, BOTTOM, LEFT
    }
}
