/*
 * Vertical positions for flow constraints: top, middle or bottom.
 */
namespace GTL_CALRIRA_Interfaces
{
    public enum VerticalFlowConstraintPosition
    {
        TOP, MIDDLE, BOTTOM
    }
}
