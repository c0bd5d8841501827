/*
 * Alignment choice for a nested element: NOALIGN, YESALIGN or UNKNOWN.
 */
namespace GTL_CALRIRA_Interfaces
{
    public enum NestedElementAlign
    {
        NOALIGN, YESALIGN, UNKNOWN
    }
}
