/*
 * Three global legend weight types; UNIFORM is the zero default value.
 */
namespace GTL_gtl_Interfaces
{
    public enum GlobalLegendWeightType
    {
        UNIFORM,
        PREFERRED,
        LIST
    }
}
