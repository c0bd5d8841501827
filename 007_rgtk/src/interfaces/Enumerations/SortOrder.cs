/*
 * Six sort orders; AUTO is the default, and ascending and descending each come formatted or
 * unformatted.
 */
namespace GTL_gtl_Interfaces
{
    public enum SortOrder
    {
        AUTO,
        DATA,
        ASCENDING_UNFORMATTED,
        ASCENDING_FORMATTED,
        DESCENDING_UNFORMATTED,
        DESCENDING_FORMATTED
    }
}
