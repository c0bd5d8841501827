/*
 * Entry locations INSIDE or OUTSIDE; INSIDE is the zero default value.
 */
namespace GTL_gtl_Interfaces
{
    public enum EntryLocation
    {
        INSIDE,
        OUTSIDE
    }
}
