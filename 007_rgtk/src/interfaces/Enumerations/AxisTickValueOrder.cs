/*
 * Three axis tick value orders; DATA is zero, so it is the default.
 */
namespace GTL_gtl_Interfaces
{
    public enum AxisTickValueOrder
    {
        DATA,
        FORMATTED,
        UNFORMATTED
    }
}
