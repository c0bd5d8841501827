/*
 * Result shapes: none, flattened multidimensional, or relational.
 */
namespace GTL_CALRIRA_Interfaces
{
    public enum ResultType
    {
        NONE,
        FLATTENEDMULTIDIMENSIONAL,
        RELATIONAL
    }
}
