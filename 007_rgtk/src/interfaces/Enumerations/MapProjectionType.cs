/*
 * Map projection types; MATCH_MAP_PROJECTION is zero, hence the default value.
 */
namespace GTL_gtl_Interfaces
{
    public enum MapProjectionType
    {
        MATCH_MAP_PROJECTION,
        DO_NOT_PROJECT
    }
}
