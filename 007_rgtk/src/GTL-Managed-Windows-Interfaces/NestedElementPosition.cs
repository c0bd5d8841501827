/*
 * Placement of a nested element: left, right, replace, or UNKNOWN.
 */
namespace GTL_CALRIRA_Interfaces
{
    public enum NestedElementPosition
    {
        LEFT, RIGHT, REPLACE, UNKNOWN
    }
}
