/*
 * Navigation targets as bit flags: URL 1, CONTEXT 2, REPORT 4 and SECTION 8.
 */
namespace GTL_CALRIRA_Interfaces
{
    public enum NavigationActionType
    {
        URL = 1 << 0,
        CONTEXT = 1 << 1,
        REPORT = 1 << 2,
        SECTION = 1 << 3
    }
}
