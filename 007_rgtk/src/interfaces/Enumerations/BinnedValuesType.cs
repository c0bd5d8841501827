/*
 * Three binned value types; MIDPOINTS, declared first, is the default value.
 */
namespace GTL_gtl_Interfaces
{
    public enum BinnedValuesType
    {
        MIDPOINTS,
        LEFTPOINTS,
        RIGHTPOINTS
    }
}
