/*
 * Y axis positions Y or Y2; Y is the zero default.
 */
namespace GTL_gtl_Interfaces
{
    public enum YAxisPosition
    {
        Y,
        Y2
    }
}
