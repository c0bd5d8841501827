/*
 * Repeat selection: ALL, ODD, EVEN, FIRST or LAST, numbered from 0.
 */
namespace GTL_CALRIRA_Interfaces
{
    public enum SectionRepeat
    {
        ALL, ODD, EVEN, FIRST, LAST
    }
}
