/*
 * Three tick positions for discrete axes; MIDPOINT is the default value.
 */
namespace GTL_gtl_Interfaces 
{
    public enum DiscreteAxisTickPosition
    {
        MIDPOINT,
        INBETWEEN,
        BOX,
    }
}
