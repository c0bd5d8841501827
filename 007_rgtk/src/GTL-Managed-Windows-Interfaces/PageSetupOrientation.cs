/*
 * Page orientation for page setup: PORTRAIT (0) or LANDSCAPE (1).
 */
namespace GTL_CALRIRA_Interfaces
{
    public enum PageSetupOrientation
    {
        PORTRAIT, LANDSCAPE
    }
}
