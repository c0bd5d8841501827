/*
 * Selection modes NONE, SINGLE and MULTIPLE; NONE is the zero default.
 */
namespace GTL_gtl_Interfaces
{
    public enum SelectionMode
    {
        NONE,
        SINGLE,
        MULTIPLE
    }
}
