/*
 * Five page fitting modes for page setup, numbered from NONE (0) to AUTO (4).
 */
namespace GTL_CALRIRA_Interfaces
{
    public enum PageSetupPageFit
    {
        NONE, FITTOWIDTH, WRAP, ONEPAGE, AUTO
    }
}
