/*
 * Role types ANY, NUMERIC, CHARACTER and TIME; ANY is the zero default.
 */
namespace GTL_gtl_Interfaces
{
    public enum DynamicRoleType
    {
        ANY,
        NUMERIC,
        CHARACTER,
        TIME
    }
}
