/*
 * X axis positions X or X2; X is the zero default.
 */
namespace GTL_gtl_Interfaces
{
    public enum XAxisPosition
    {
        X,
        X2
    }
}
