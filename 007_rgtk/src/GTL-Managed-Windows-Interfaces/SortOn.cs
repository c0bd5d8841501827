/*
 * What a sort compares: raw, binned, formatted or custom values, or NONE.
 */
namespace GTL_CALRIRA_Interfaces
{
    public enum SortOn
    {
        NONE, RAW, BINNED, FORMATTED, CUSTOM
    }
}
