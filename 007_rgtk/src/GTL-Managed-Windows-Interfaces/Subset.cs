/*
 * Subset end selector: TOP (0) or BOTTOM (1).
 */
namespace GTL_CALRIRA_Interfaces
{
    public enum Subset
    {
        TOP, BOTTOM
    }
}
