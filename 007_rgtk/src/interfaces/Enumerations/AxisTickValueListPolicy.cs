/*
 * Four axis tick value list policies; LIST, declared first, is the default value.
 */
namespace GTL_gtl_Interfaces
{
    public enum AxisTickValueListPolicy
    {
        LIST,
        UNION,
        INTERSECTION,
        DATA
    }
}
